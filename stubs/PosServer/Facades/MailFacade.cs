// Part of the stand-in for the POS back-end (which can't be had here): the mail server behind
// the phone request SendMailSaleReceipt (the e-mailed receipt). A mail is written to the console
// (its HTML body as text) and kept in PosStore.Mails.
using System.Net;
using System.Text.RegularExpressions;
using PosServer.Data;
using PosServer.Wire;

namespace PosServer.Facades
{
    public static class MailFacade
    {
        public static void Register(Dispatcher dispatcher)
        {
            dispatcher.Add(PhoneRequests.Facade, "SendMailSaleReceipt", SendMail);
        }

        /// <summary>
        /// Payload {"Email","Subject","Body"}. Reply: the text true when the mail was sent, false
        /// when there is no address or subject.
        /// </summary>
        private static object SendMail(PosRequest request)
        {
            var mail = new Mail
            {
                To = Cell.String(request.Json, "Email") ?? string.Empty,
                Subject = Cell.String(request.Json, "Subject") ?? string.Empty,
                Body = Cell.String(request.Json, "Body") ?? string.Empty,
            };
            if (!mail.To.Contains('@') || string.IsNullOrWhiteSpace(mail.Subject))
            {
                return "false";
            }
            var text = WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(mail.Body, "<br ?/?>|</(p|tr|div)>", "\n"), "<[^>]*>", " "));
            text = Regex.Replace(Regex.Replace(text, "[ \t\u2003]+", " "), @"\s*\n\s*", "\n").Trim();
            Console.WriteLine($"[Mail to {mail.To}] {mail.Subject}{Environment.NewLine}{text}");
            lock (request.Data.Sync)
            {
                request.Data.Mails.Add(mail);
            }
            return "true";
        }
    }
}
