/*
 * Checks that Email.SendExceptionMail delivers a report to the SMTP server and account of the
 * application configuration. A loopback listener on port 2526 plays the server: ReceiveOneMessage
 * runs on a worker task, answers each command and records what the client sent. Meanwhile the test
 * sends the mail, then checks the recipient, the login, the subject and the decoded body. The
 * listener is started before the send so the client's connection is queued rather than refused.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Common.Net;
using Xunit;

namespace Common.Tests
{
    public class EmailTests
    {
        /// <summary>
        /// Answers SMTP for one message on the port of App.config and gives what the client sent.
        /// </summary>
        private static string ReceiveOneMessage(TcpListener listener)
        {
            // Blocks until the mail client connects, then serves that one connection only.
            using (TcpClient client = listener.AcceptTcpClient())
            using (StreamReader reader = new StreamReader(client.GetStream()))
            using (StreamWriter writer = new StreamWriter(client.GetStream()) { NewLine = "\r\n", AutoFlush = true })
            {
                StringBuilder received = new StringBuilder();
                // The 220 greeting comes first because an SMTP client waits for it before sending
                // EHLO.
                writer.WriteLine("220 localhost");
                string line;
                // The loop ends on QUIT or when the client closes the stream; the QUIT line itself
                // is not recorded.
                while ((line = reader.ReadLine()) != null && !line.StartsWith("QUIT"))
                {
                    received.AppendLine(line);
                    if (line.StartsWith("EHLO"))
                    {
                        // In a multi-line EHLO reply every line but the last starts with "250-".
                        // Advertising AUTH PLAIN makes the client log in with its configured
                        // account.
                        writer.WriteLine("250-localhost");
                        writer.WriteLine("250 AUTH PLAIN");
                        continue;
                    }
                    if (!line.StartsWith("DATA"))
                    {
                        // AUTH is answered with 235; MAIL FROM, RCPT TO and any other command get
                        // 250.
                        writer.WriteLine(line.StartsWith("AUTH") ? "235 OK" : "250 OK");
                        continue;
                    }
                    // After 354 the headers, blank line and body are recorded up to the lone "."
                    // terminator, which is not recorded.
                    writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                    while ((line = reader.ReadLine()) != null && line != ".")
                    {
                        received.AppendLine(line);
                    }
                    writer.WriteLine("250 OK");
                }
                writer.WriteLine("221 Bye");
                return received.ToString();
            }
        }

        [Fact]
        public async Task ExceptionMailReachesTheConfiguredServer()
        {
            // The port has to match the one in the test configuration, because SendExceptionMail
            // takes its server from there.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 2526);
            listener.Start();
            // Running on a worker keeps AcceptTcpClient from blocking the send below.
            Task<string> server = Task.Run(() => ReceiveOneMessage(listener));

            Email.SendExceptionMail("user@mail.example", new InvalidOperationException("shape file lost"));

            // The 10-second delay keeps the test from hanging if no client ever connects; WhenAny
            // returns whichever task finishes first.
            bool received = await Task.WhenAny(server, Task.Delay(10000)) == server;
            listener.Stop();
            Assert.True(received, "the mail server got no message");
            // AppendLine uses Environment.NewLine, so both CRLF and LF are split on to get the
            // same lines on any platform.
            string[] lines = (await server).Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
            Assert.Contains(lines, l => l.StartsWith("RCPT TO:") && l.Contains("support@mail.example"));
            // The account of the application configuration, not one built into the library.
            Assert.Contains("AUTH PLAIN " + Convert.ToBase64String(Encoding.UTF8.GetBytes("\0noreply@mail.example\0test password")), lines);
            Assert.Contains("user@mail.example", lines.First(l => l.StartsWith("Subject:")));
            // The body follows the first blank line, in base64.
            string body = Encoding.UTF8.GetString(Convert.FromBase64String(string.Concat(lines.SkipWhile(l => l != "").Skip(1))));
            // The body carries both the exception message and the host's OS string.
            Assert.Contains("shape file lost", body);
            Assert.Contains(Consts.GetOSVersion(), body);
        }
    }
}
