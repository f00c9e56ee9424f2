/*
 * Runs ReportBug.SendReport end to end against a one-mail SMTP server that the test starts on
 * loopback port 2525. It decodes the captured message to check the subject, recipient, body and
 * attachment, then sends again with no server to check the failure text.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;
using 图片文字取模工具;

public class ReportBugTests
{
    //本机 127.0.0.1:2525 上只收一封邮件的 SMTP 服务器，返回收到的邮件原文
    static string ReceiveOneMail(TcpListener listener)
    {
        // Accepts exactly one connection and serves it until QUIT arrives or the client closes.
        using (TcpClient client = listener.AcceptTcpClient())
        {
            NetworkStream stream = client.GetStream();
            StreamReader reader = new StreamReader(stream);
            StreamWriter writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\r\n" };
            StringBuilder mail = new StringBuilder();
            // The greeting is written first because an SMTP client waits for it before sending its
            // first command.
            writer.WriteLine("220 test");
            for (string line; (line = reader.ReadLine()) != null && !line.StartsWith("QUIT");)
            {
                // After DATA the message lines are collected up to the lone dot that ends them.
                if (line.StartsWith("DATA"))
                {
                    writer.WriteLine("354 go on");
                    while ((line = reader.ReadLine()) != ".")
                        mail.AppendLine(line);
                }
                // Every other command and the end of the message data both receive this same 250
                // reply.
                writer.WriteLine("250 ok");
            }
            // QUIT gets 221 before the connection is disposed.
            writer.WriteLine("221 bye");
            return mail.ToString();
        }
    }

    [Fact]
    public void SendReport_DeliversMailWithAttachment_AndReportsFailureWithoutServer()
    {
        string attachment = Path.GetTempFileName();
        File.WriteAllText(attachment, "attached-log-line");
        ReportBug form = new ReportBug();
        form.textBoxBody.Text = "the-bug-text";
        form.textBoxAttachment.Text = attachment;
        IntPtr handle = form.Handle;//Invoke 需要窗口句柄

        TcpListener listener = new TcpListener(IPAddress.Loopback, 2525);
        listener.Start();
        string mail = null;
        // SendReport runs on the test thread, so the server has to listen on another one; Join
        // then waits until the whole mail has been read.
        Thread server = new Thread(() => mail = ReceiveOneMail(listener));
        server.Start();
        form.SendReport();
        server.Join();
        listener.Stop();
        Assert.Equal("发送成功!", form.toolStripStatusLabel1.Text);
        //主题按 RFC 2047 的 Q 编码，附件按 base64
        string subject = Regex.Match(mail, @"Subject: =\?utf-8\?Q\?(.*)\?=", RegexOptions.IgnoreCase).Groups[1].Value;
        subject = Regex.Replace(subject, "=([0-9A-F]{2})", m => ((char)Convert.ToByte(m.Groups[1].Value, 16)).ToString());
        Assert.Equal("软件\"取模工具\"的BUG", Encoding.UTF8.GetString(Encoding.GetEncoding(28591).GetBytes(subject)));
        Assert.Contains("To: bugreport@mail.example", mail);
        Assert.Contains("the-bug-text", mail);
        Assert.Contains(Convert.ToBase64String(Encoding.ASCII.GetBytes("attached-log-line")), mail);

        // The listener has been stopped, so this send finds nothing on the port and the form must
        // show the failure text.
        form.SendReport();
        Assert.Equal("发送失败!", form.toolStripStatusLabel1.Text);
    }
}
