/*
 * Sends one mail through SmtpClient and turns every exception, from a bad address or a missing
 * attachment file to a refused connection, into a false result.
 */
using System.Net.Mail;

namespace TelvaRa
{
    //发送邮件，服务器地址、端口和发件人取自程序 App.config 的 <system.net><mailSettings>
    public class Mail
    {
        //发送邮件，attachment 为附件文件的路径（为空则不带附件）
        //服务器接收返回 true，任何失败返回 false
        public bool send_mail_with_attachments(string to, string subject, string body, string attachment)
        {
            try
            {
                using (MailMessage message = new MailMessage())
                using (SmtpClient client = new SmtpClient())
                {
                    message.To.Add(to);
                    message.Subject = subject;
                    message.Body = body;
                    // A null or empty path skips the attachment; any other path is opened by
                    // Attachment, so a missing file throws and ends in false.
                    if (!string.IsNullOrEmpty(attachment))
                        message.Attachments.Add(new Attachment(attachment));
                    client.Send(message);
                }
                // Reached only after Send returns without throwing; disposing the message also
                // releases the attachment file.
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
