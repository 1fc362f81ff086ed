/*
 * Builds mail messages from MailDetails objects and sends each one through an SMTP client logged
 * in with the two sender fields. MailDetails holds the subject, body, receivers and attachment
 * objects; SendGmail copies them into one MailMessage per MailDetails, and the list and array
 * overloads send each entry in turn.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;

/// <summary>
/// This is a deprecated class used to send Analytical Mail from Albetia Servers
/// No longer required. DOT NOT USE
/// </summary>
public class MailSender : MonoBehaviour
{
    private static System.Net.Security.RemoteCertificateValidationCallback validationCallback;

    public string senderMailAddress = "Your E-mail Address";
    public string senderMailPassword = "Your E-mail Password";

    /// <summary>
    /// Hold required Mail information
    /// </summary>
    [Serializable]
    public class MailDetails
    {
        private string mailSubject;
        private string mailMessage;

        private List<string> receivers = new List<string>();
        /// <summary>
        /// The Attachment object is created as soon as AddAttachment is called, from the given file
        /// name, and the same object is later added to the message.
        /// </summary>
        private List<Attachment> attachments = new List<Attachment>();

        public string Subject
        {
            get { return mailSubject; }
            set { mailSubject = value; }
        }

        public string Message
        {
            get { return mailMessage; }
            set { mailMessage = value; }
        }

        public List<string> Receivers
        {
            get { return receivers; }
        }

        public void AddAttachment(string fileName)
        {
            attachments.Add(new Attachment(fileName));
        }

        public void AddReceiver(string receiverMailAddress)
        {
            receivers.Add(receiverMailAddress);
        }

        public void ClearAttachments()
        {
            attachments.Clear();
        }

        public void ClearReceivers()
        {
            receivers.Clear();
        }

        public List<Attachment> Attachments
        {
            get { return attachments; }
        }
    }

    public void SendGmail(List<MailDetails> details)
    {
        // A null entry is skipped by the early return in the single overload, but a null list
        // throws when enumerated.
        foreach (MailDetails detail in details)
        {
            SendGmail(detail);
        }
    }

    public void SendGmail(MailDetails[] details)
    {
        foreach (MailDetails detail in details)
        {
            SendGmail(detail);
        }
    }

    public void SendGmail(MailDetails details)
    {
        // Mail with no receivers is dropped silently, with no error raised.
        if (details == null || (details.Receivers.Count <= 0))
        {
            return;
        }

        MailMessage mail = new MailMessage();

        mail.From = new MailAddress(senderMailAddress);

        foreach (string receiver in details.Receivers)
        {
            mail.To.Add(receiver);
        }

        mail.Subject = details.Subject;
        mail.Body = details.Message;

        foreach (Attachment attachment in details.Attachments)
        {
            mail.Attachments.Add(attachment);
        }

        SmtpClient client = new SmtpClient("smtp.gmail.com");
        client.Port = 587;
        client.Credentials = new NetworkCredential(senderMailAddress, senderMailPassword);
        client.EnableSsl = true;

        // ServicePointManager is process-wide, so this callback replaces any earlier one for every
        // later certificate check in the process; it accepts a certificate only when there are no
        // policy errors.
        ServicePointManager.ServerCertificateValidationCallback = 
            delegate (object s, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors) 
            {
                return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None; 
            };
        // Send blocks until the server answers and throws on failure; nothing here catches it, so
        // one failure stops the list overloads from sending the remaining entries.
        client.Send(mail);
    }
}
