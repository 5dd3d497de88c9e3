// Stand-in for Mailjet.Api (Mailjet.Client; mail service, not served by any registry here): the
// transactional e-mail, its builder, contacts, attachments and the send response.
using System.Collections.Generic;

namespace Mailjet.Client.TransactionalEmails
{
    public class SendContact
    {
        public SendContact(string email, string name = null)
        {
            Email = email;
            Name = name;
        }

        public string Email { get; set; }

        public string Name { get; set; }
    }

    public class Attachment
    {
        public Attachment(string filename, string contentType, string base64Content)
        {
            Filename = filename;
            ContentType = contentType;
            Base64Content = base64Content;
        }

        public string Filename { get; set; }

        public string ContentType { get; set; }

        public string Base64Content { get; set; }
    }

    public class TransactionalEmail
    {
        public SendContact From { get; set; }

        public List<SendContact> To { get; set; } = new List<SendContact>();

        public string Subject { get; set; }

        public string HTMLPart { get; set; }

        public List<Attachment> Attachments { get; set; } = new List<Attachment>();
    }

    public class TransactionalEmailBuilder
    {
        TransactionalEmail mEmail = new TransactionalEmail();

        public TransactionalEmailBuilder WithFrom(SendContact from)
        {
            mEmail.From = from;
            return this;
        }

        public TransactionalEmailBuilder WithTo(SendContact to)
        {
            mEmail.To.Add(to);
            return this;
        }

        public TransactionalEmailBuilder WithSubject(string subject)
        {
            mEmail.Subject = subject;
            return this;
        }

        public TransactionalEmailBuilder WithHtmlPart(string html)
        {
            mEmail.HTMLPart = html;
            return this;
        }

        public TransactionalEmailBuilder WithAttachment(Attachment attachment)
        {
            mEmail.Attachments.Add(attachment);
            return this;
        }

        /// <summary>Hands out the e-mail built so far and starts a new one.</summary>
        public TransactionalEmail Build()
        {
            var email = mEmail;
            mEmail = new TransactionalEmail();
            return email;
        }
    }
}

namespace Mailjet.Client.TransactionalEmails.Response
{
    public class TransactionalEmailResponse
    {
        public MessageResult[] Messages { get; set; }
    }

    public class MessageResult
    {
        public string Status { get; set; }

        public List<SendEmailError> Errors { get; set; } = new List<SendEmailError>();

        /// <summary>The folder in the outbox that holds this message.</summary>
        public string Location { get; set; }
    }

    public class SendEmailError
    {
        public string ErrorMessage { get; set; }
    }
}
