/*
 * Sends a bug report by mail with the inherited Body and Attachment, and shows whether it
 * succeeded. Progress-bar and message updates are marshalled to the UI thread through Invoke. Init
 * renames and re-centres the dialog title.
 */
using System.Windows.Forms;
using System.Drawing;

namespace 图片文字取模工具
{
    class ReportBug :ReportAdvise
    {
        public override void SendReport()
        {
            bool SendOk = false;

            ProgressBarChange pbc=new ProgressBarChange(SetProgressBarStyle);
            // The marquee style shows activity while the mail call blocks.
            this.Invoke(pbc, ProgressBarStyle.Marquee);
            SendOk = telvara.send_mail_with_attachments("bugreport@mail.example", "软件\"取模工具\"的BUG", Body, Attachment);
            this.Invoke(pbc, ProgressBarStyle.Continuous);
            if (SendOk)
            {
                MessageChange mc = new MessageChange(SetMessage);
                this.Invoke(mc, "发送成功!");
           }
            else
            {
                MessageChange mc = new MessageChange(SetMessage);
                this.Invoke(mc, "发送失败!");
            }
            //人工移除背景显示
            toolStripProgressBar1.Visible=false;
        }

        public override void Init()
        {
            base.Init();
            label2.Text = "报告BUG";
            // Centres label2 horizontally. For example, a width of 400 and a label 100 wide give x
            // = 150.
            label2.Location = new Point((Size.Width - label2.Size.Width) / 2, label2.Location.Y);
            this.Text = "报告BUG";
        }
    }
}
