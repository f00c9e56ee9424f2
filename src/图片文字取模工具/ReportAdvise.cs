/*
 * Builds a fixed-layout report form in code: a title, a multiline body box, an attachment path
 * box, a send button and a status strip with a hidden progress bar. The constructor lays out the
 * controls and then calls the virtual Init, so subclasses set their texts by overriding it. A
 * click runs the abstract SendReport on a new thread.
 */
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using TelvaRa;

namespace 图片文字取模工具
{
    //报告窗口的基类：标题、正文、附件路径、发送按钮和状态栏，由子类决定发送什么
    abstract class ReportAdvise : Form
    {
        /// <summary>
        /// These delegate signatures match SetProgressBarStyle and SetMessage, so the sending
        /// thread can wrap those methods for Invoke.
        /// </summary>
        public delegate void ProgressBarChange(ProgressBarStyle style);
        public delegate void MessageChange(string message);

        /// <summary>
        /// These fields are internal so subclasses can fill and read the controls and send through
        /// the shared Mail directly.
        /// </summary>
        internal Mail telvara = new Mail();
        internal Label label2 = new Label();//标题
        internal TextBox textBoxBody = new TextBox();
        internal TextBox textBoxAttachment = new TextBox();
        internal ToolStripProgressBar toolStripProgressBar1 = new ToolStripProgressBar();
        internal ToolStripStatusLabel toolStripStatusLabel1 = new ToolStripStatusLabel();
        Label label1 = new Label();
        Label label3 = new Label();
        Button buttonSend = new Button();

        public ReportAdvise()
        {
            ClientSize = new Size(420, 340);
            label2.AutoSize = true;
            // Keeps the form's font family and only enlarges the title text.
            label2.Font = new Font(Font.FontFamily, 14);
            label2.Location = new Point(10, 10);
            label1.SetBounds(10, 50, 400, 20);
            textBoxBody.Multiline = true;
            textBoxBody.ScrollBars = ScrollBars.Vertical;
            textBoxBody.SetBounds(10, 70, 400, 160);
            label3.SetBounds(10, 240, 400, 20);
            textBoxAttachment.SetBounds(10, 260, 320, 25);
            buttonSend.SetBounds(340, 258, 70, 27);
            // The thread is started and not joined, so the click handler returns at once and the
            // form stays responsive while the mail is sent.
            buttonSend.Click += delegate { new Thread(SendReport).Start(); };//SendReport 通过 Invoke 回到界面线程
            // Stays hidden until SetProgressBarStyle is called.
            toolStripProgressBar1.Visible = false;
            StatusStrip statusStrip1 = new StatusStrip();
            statusStrip1.Items.AddRange(new ToolStripItem[] { toolStripProgressBar1, toolStripStatusLabel1 });
            Controls.AddRange(new Control[] { label2, label1, textBoxBody, label3, textBoxAttachment, buttonSend, statusStrip1 });
            // Init runs from the base constructor before any subclass constructor body, so an
            // override must not rely on values that a subclass constructor assigns.
            Init();
        }

        //报告的正文
        public string Body
        {
            get { return textBoxBody.Text; }
        }

        //附件文件的路径，为空则没有附件
        public string Attachment
        {
            get { return textBoxAttachment.Text; }
        }

        //设置进度条的样式并显示进度条
        public void SetProgressBarStyle(ProgressBarStyle style)
        {
            // This touches controls directly, so the sending thread must reach it through Invoke.
            toolStripProgressBar1.Style = style;
            toolStripProgressBar1.Visible = true;
        }

        //在状态栏显示消息
        public void SetMessage(string message)
        {
            toolStripStatusLabel1.Text = message;
        }

        //设置窗口的文字，窗口创建时调用
        public virtual void Init()
        {
            label2.Text = "报告";
            label1.Text = "内容:";
            label3.Text = "附件(文件路径，可为空):";
            buttonSend.Text = "发送";
            this.Text = "报告";
        }

        //发送报告，在工作线程中运行
        public abstract void SendReport();
    }
}
