/*
 * Builds a plain-text exception report and mails it to a fixed support address. SendExceptionMail
 * gathers the executing assembly's version, the result of Consts.GetOSVersion, the exception text,
 * its message, its stack trace and the local time. It passes that body to SendEmail, which builds
 * a UTF-8 MailMessage, attaches a file when a path is given, and sends the message through
 * SmtpClient. Any failure while reporting is discarded.
 */
using System;
using System.IO;
using System.Text;
using System.Net.Mail;
using System.Net.Mime;
using System.Reflection;

namespace Common.Net
{
    public class Email
    {
        private static readonly string SMTP_SERVER_HOST = "smtp.mail.example";
        private static readonly string EXCEPTION_EMAIL_TO = "support@mail.example";
        private static readonly string SMTP_SERVER_USER_EMAIL = "noreply@mail.example";

        public static void SendExceptionMail(string userEmail, Exception ex)
        {
            // The send is inside this try as well. An SMTP failure, or a null ex that makes
            // ex.ToString throw, therefore never reaches a caller that is already handling an
            // error.
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("【アプリケーション】").Append(Assembly.GetExecutingAssembly().GetName().Version)
                  .Append("\n");
                // The separator lines end without a newline, so each one runs straight into the
                // heading that follows it.
                sb.Append("---------------------------------------------------------------------------");
                sb.Append("【OSバージョン】").Append(Consts.GetOSVersion())
                  .Append("\n");
                sb.Append("---------------------------------------------------------------------------");
                sb.Append(ex.ToString())
                  .Append("\n");
                sb.Append("【例外概要】")
                  .Append(ex.Message);
                sb.Append("【エラー詳細情報】")
                  .Append(ex.StackTrace)
                  .Append("\n");
                sb.Append(DateTime.Now);

                //メール送信
                SendEmail(EXCEPTION_EMAIL_TO, "【例外通知】" + userEmail, sb.ToString(), null);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        //メール送信処理
        private static void SendEmail(string to, string subject, string body, string attachment)
        {
            Encoding utf8 = Encoding.UTF8;

            MailMessage mail = new MailMessage();

            mail.From = (new MailAddress(SMTP_SERVER_USER_EMAIL.Trim()));
            // A malformed address makes MailAddress or To.Add throw FormatException, and a null to
            // fails on Trim. Either way nothing is sent.
            mail.To.Add(to.Trim());
            mail.Subject = subject;
            mail.SubjectEncoding = utf8;
            mail.Body = body;
            mail.IsBodyHtml = false;
            mail.BodyEncoding = utf8;

            // Attachment instance
            if (attachment != null)
            {
                // Attachment opens the file by its path, so a missing file throws here, before any
                // SMTP work.
                Attachment attm = new Attachment(attachment);

                // file name
                attm.Name = Path.GetFileName(attachment);
                // filename encoding type
                attm.NameEncoding = utf8;
                attm.TransferEncoding = TransferEncoding.Base64;

                // 添付ファイルを使った後に、写真が添付ファイルとして送付される対応（「attachment; filename=xxx.jpg」のoptionを指定することにより通常の添付ファイルと同等になる）
                attm.ContentDisposition.Inline = true;
                attm.ContentDisposition.DispositionType = DispositionTypeNames.Attachment;

                mail.Attachments.Add(attm);
            }

            // SMTP instance
            SmtpClient client = new SmtpClient();
            // No port, SSL or credentials are set here: the client takes them, with the host, from
            // application configuration (system.net/mailSettings/smtp/network), and sends no
            // credentials when none are configured.
            client.Host = string.IsNullOrEmpty(client.Host) ? SMTP_SERVER_HOST : client.Host;

            // SEND!!
            client.Send(mail);
        }
    }
}
