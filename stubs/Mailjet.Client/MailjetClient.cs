// Stand-in for Mailjet.Api (Mailjet.Client; mail service, not served by any registry here). The
// host sends no mail: each message goes into its own folder under "outbox" in the app's data folder,
// with message.json (from, to, subject, html part, attachment names) and the attachments decoded
// from base64 beside it.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Mailjet.Client.TransactionalEmails;
using Mailjet.Client.TransactionalEmails.Response;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace Mailjet.Client
{
    public class MailjetClient
    {
        readonly string mApiKey;
        readonly string mApiSecret;

        public MailjetClient(string apiKey, string apiSecret)
        {
            mApiKey = apiKey;
            mApiSecret = apiSecret;
        }

        public Task<TransactionalEmailResponse> SendTransactionalEmailAsync(TransactionalEmail transactionalEmail)
        {
            var folder = Path.Combine(FileSystem.AppDataDirectory, "outbox", $"{DateTime.Now:yyyyMMdd_HHmmss_fff}_{Guid.NewGuid():N}");
            Directory.CreateDirectory(folder);

            foreach (var attachment in transactionalEmail.Attachments)
                File.WriteAllBytes(Path.Combine(folder, Path.GetFileName(attachment.Filename)), Convert.FromBase64String(attachment.Base64Content));

            var message = new
            {
                From = transactionalEmail.From?.Email,
                To = transactionalEmail.To.Select(t => t.Email).ToArray(),
                transactionalEmail.Subject,
                transactionalEmail.HTMLPart,
                Attachments = transactionalEmail.Attachments.Select(a => new { a.Filename, a.ContentType }).ToArray(),
            };
            File.WriteAllText(Path.Combine(folder, "message.json"), JsonConvert.SerializeObject(message, Formatting.Indented));

            return Task.FromResult(new TransactionalEmailResponse
            {
                Messages = new[] { new MessageResult { Status = "success", Location = folder } },
            });
        }
    }
}
