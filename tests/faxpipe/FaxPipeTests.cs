using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using FaxPipeClient;
using Microsoft.Office.Interop.Outlook;
using Xunit;
using static BrareMex.Tests.Addin.AddinHost;

namespace BrareMex.Tests.FaxPipe
{
    /// <summary>The print-to-fax driver (its stand-in client, stubs/faxpipeclient) hands a request to the
    /// add-in started in the Outlook stand-in, over the pipe InitGlobalStuff opens.</summary>
    [Collection("addin")]
    public class FaxPipeTests
    {
        static readonly string s_dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "faxpipe-" + Guid.NewGuid().ToString("N"))).FullName;

        static string Send(string request)
        {
            Assert.NotNull(Host);
            return PipeClient.Send(request);
        }

        /// <summary>A new file in s_dir holding its own name.</summary>
        static string Attachment(string name)
        {
            string path = Path.Combine(s_dir, Guid.NewGuid().ToString("N").Substring(0, 8) + name);
            File.WriteAllText(path, path);
            return path;
        }

        static IEnumerable<object> Outbox() => ((FolderClass)Host.Application.GetDefaultFolder(OlDefaultFolders.olFolderOutbox)).ItemList.List.ToArray();
        static IEnumerable<object> Shown() => Host.Application.InspectorList.ToArray().Select(i => i.CurrentItem);

        /// <summary>The mail with subject among items, once the add-in's worker thread has put it there.</summary>
        static MailItemClass WaitFor(Func<IEnumerable<object>> items, string subject)
        {
            for (int waited = 0; waited < 20000; waited += 100, Thread.Sleep(100))
            {
                MailItemClass mail = items().OfType<MailItemClass>().FirstOrDefault(m => m.Subject == subject);
                if (mail != null)
                    return mail;
            }
            throw new TimeoutException("no mail " + subject);
        }

        /// <summary>The request with attachments, a named fax number and an SMS number: ThreadOK, the attachments
        /// copied to the tempfax folder (the originals gone), the mail sent to the fax and SMS addresses the
        /// prefixes and postfixes make, with the subject and the attachments.</summary>
        [Fact]
        public void RequestSendsMailToFaxAndSmsRecipientsWithSubjectAndAttachments()
        {
            string subject = "Invoice " + Guid.NewGuid().ToString("N"), pdf = Attachment("invoice.pdf"), tif = Attachment("page.tif");
            Assert.Equal("ThreadOK", Send($"2;{pdf};{tif};@@MAILADDRESS@@FAX:+49 30 1234-5;@@MAILNAME@@Anna Berg;@@MAILADDRESS@@SMS:0170 555;@@SUBJECT@@{subject}"));

            MailItemClass mail = WaitFor(Outbox, subject);
            Assert.True(mail.Submitted);
            Assert.Equal(new[] { "Anna Berg FAX +493012345", "0170 555 SMS 0170 555" },
                         mail.RecipientList.List.Select(r => r.Name + " " + ((AddressEntry)r).Type + " " + r.Address));
            Assert.Equal(new[] { Path.GetFileName(pdf), Path.GetFileName(tif) }, mail.AttachmentList.List.Select(a => a.FileName));
            foreach (string file in new[] { pdf, tif })
            {
                Assert.False(File.Exists(file));
                Assert.Equal(file, File.ReadAllText(Path.Combine(WorkPath, "Clientoutl", "tempfax", Path.GetFileName(file))));
            }
        }

        /// <summary>A request whose last item is a recipient, with no ';' after it, is sent to that recipient.</summary>
        [Fact]
        public void RequestEndingWithRecipientIsSent()
        {
            string subject = "Last " + Guid.NewGuid().ToString("N");
            Assert.Equal("ThreadOK", Send($"1;{Attachment("fax.pdf")};@@SUBJECT@@{subject};@@MAILADDRESS@@FAX:0301234"));
            Assert.Equal(new[] { "0301234 FAX 0301234" }, WaitFor(Outbox, subject).RecipientList.List.Select(r => r.Name + " " + ((AddressEntry)r).Type + " " + r.Address));
        }

        /// <summary>With preview set, or with a recipient that doesn't resolve, the mail is shown, not sent.</summary>
        [Fact]
        public void PreviewOrUnresolvedRecipientShowsMailUnsent()
        {
            foreach (string recipient in new[] { "@@MAILADDRESS@@FAX:0301234;@@PREVIEW@@TRUE", "@@MAILADDRESS@@Nobody Known;@@PREVIEW@@FALSE" })
            {
                string subject = "Preview " + Guid.NewGuid().ToString("N");
                Assert.Equal("ThreadOK", Send($"1;{Attachment("fax.pdf")};{recipient};@@SUBJECT@@{subject}"));

                MailItemClass mail = WaitFor(Shown, subject);
                Assert.False(mail.Submitted);
                Assert.Same(mail, Host.Application.ActiveInspector().CurrentItem);
                Run("close");
            }
        }

        [Fact]
        public void EmptyRequestAnswersNotOk()
        {
            Assert.Equal("NOT OK", Send(""));
        }
    }
}
