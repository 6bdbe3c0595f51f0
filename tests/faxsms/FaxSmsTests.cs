using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using Xunit;
using static BrareMex.Tests.Addin.AddinHost;

namespace BrareMex.Tests.FaxSms
{
    /// <summary>Fax and SMS: the add-in driven in the Outlook stand-in (tests/addin/AddinHost.cs) as a user would:
    /// number search and the fax/SMS menus, rewriting recipients and the SMS length check, the fax options dialog.
    /// Each test adds its own folders and items to the store. The add-in's settings are its defaults (fax and SMS
    /// address extensions "[FAX:...]", "[SMS:...]", SmsMaxParts 1), except where a test sets one for its run.</summary>
    [Collection("addin")]
    public class FaxSmsTests
    {
        const string Xprop = "http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-Priroza-";

        // one word, never all digits (the host reads trailing numbers as item numbers)
        static string Unique(string name) => name + "-" + Guid.NewGuid().ToString("N").Substring(0, 6);

        static FolderClass Folder(FolderClass parent, string name, OlItemType type)
        {
            Assert.NotNull(Host);
            return parent.AddFolder(Unique(name), type);
        }

        static ContactItemClass Contact(FolderClass folder, string first, string last)
        {
            var c = new ContactItemClass(Host.Application) { FirstName = first, LastName = last, Email1Address = first.ToLower() + "@" + last.ToLower() + ".example" };
            folder.Add(c);
            return c;
        }

        static FolderClass ContactsFolder => (FolderClass)Host.Application.GetDefaultFolder(OlDefaultFolders.olFolderContacts);

        /// <summary>Runs command; while it runs, answers the modal form of the type named that the add-in shows on the
        /// host's UI thread by running drive on it there. Returns what the command printed, and the form's caption
        /// (null when none was shown).</summary>
        static string RunAnswering(string command, string formType, Action<Form> drive, out string caption)
        {
            var done = new ManualResetEventSlim();
            Task<string> watcher = Task.Run(() =>
            {
                for (; !done.IsSet; Thread.Sleep(50))
                {
                    Form form;
                    try { form = System.Windows.Forms.Application.OpenForms.Cast<Form>().LastOrDefault(f => f.GetType().Name == formType && f.Visible); }
                    catch (InvalidOperationException) { continue; } // the list changed meanwhile
                    if (form != null)
                        return OnUi(() =>
                        {
                            try { drive(form); }
                            finally { if (form.DialogResult == DialogResult.None) form.DialogResult = DialogResult.Cancel; } // never left open
                            return form.Text;
                        });
                }
                return null;
            });
            string output = Run(command);
            done.Set();
            caption = watcher.Result;
            return output;
        }

        static Action<Form> Press(DialogResult result) => f => f.DialogResult = result;

        static T Find<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();

        /// <summary>Sets one of the add-in's settings as the settings dialog would (the add-in reads them once); returns
        /// the old value.</summary>
        static object Setting(string name, object value)
        {
            object settings = Type.GetType("BrareMex.Client.OutlookAddin.OMClientAddin_Globals, BrareMex.Client.OutlookAddin", true)
                .GetField("g_Settings", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            PropertyInfo p = settings.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic);
            object old = p.GetValue(settings, null);
            p.SetValue(settings, value, null);
            return old;
        }

        /// <summary>The explorer's Find numbers button on a received mail searches the contacts folders the
        /// settings list (here one below Contacts) for its sender (found by name and by address, listed once); the
        /// contact's mobile, pager and radio numbers fill the SMS menus, its fax numbers the fax menus (ribbon and
        /// context menu); an entry opens a new mail to the number with the fax prefix and postfix. With auto find on,
        /// selecting a mail searches at once.</summary>
        [Fact]
        public void ExplorerFindNumbersFillsFaxAndSmsMenusAndEntryOpensNewFax()
        {
            FolderClass team = Folder(ContactsFolder, "Team", OlItemType.olContactItem);
            ContactItemClass eva = Contact(team, "Eva", "Lind");
            eva.MobileTelephoneNumber = "+49 171 5550001";
            eva.PagerNumber = "0160 5550002";
            eva.RadioTelephoneNumber = "+49 171 5550001";
            eva.BusinessFaxNumber = "+49 40 5550003";
            eva.OtherFaxNumber = "040 5550004";
            Contact(Folder(ContactsFolder, "Old", OlItemType.olContactItem), "Eva", "Lind").HomeFaxNumber = "030 999";
            FolderClass inbox = Folder(Host.Application.Root, "Mail", OlItemType.olMailItem);
            inbox.Add(new MailItemClass(Host.Application) { Sent = true, SenderName = "Eva Lind", SenderEmailAddress = eva.Email1Address, Subject = "Order" });

            object folders = Setting("FindEmailContactFolders", new StringCollection { team.FullFolderPath });
            try
            {
                Run("select " + inbox.Name + " 1");
                Assert.Contains("id=\"btnFindNumbers\"", Run("menu Mail_mnuFaxClient"));
                Run("click btnFindNumbers");
                string fax = RunUntil("menu Mail_mnuFaxClient", "Other: 040");
                Assert.EndsWith("<menuSeparator id=\"mnuFindButtonSeparator\" />" +
                                "<button id=\"btnFax0\" tag=\"+49 40 5550003\" label=\"Eva Lind - Business: +49 40 5550003\" onAction=\"FaxButtonClicked\"/>" +
                                "<button id=\"btnFax1\" tag=\"040 5550004\" label=\"Eva Lind - Other: 040 5550004\" onAction=\"FaxButtonClicked\"/></menu>\n", fax.Replace("\r", ""));
                Assert.EndsWith("<menu xmlns=\"http://schemas.microsoft.com/office/2009/07/customui\">" +
                                "<button id=\"btnSms0\" tag=\"+49 171 5550001\" label=\"Eva Lind - Mobile: +49 171 5550001\" onAction=\"SmsButtonClicked\"/>" +
                                "<button id=\"btnSms1\" tag=\"0160 5550002\" label=\"Eva Lind - Pager: 0160 5550002\" onAction=\"SmsButtonClicked\"/></menu>\n",
                                Run("menu CtxMail_ctxmnuSmsClient").Replace("\r", ""));
                Run("menu Mail_mnuFaxClient");
                Assert.Contains("window: Microsoft.Outlook.Mail.Compose", Run("click btnFax1"));
                Assert.Contains("Recipient: [FAX:040 5550004] <> type 1 unresolved", Run("show"));
                Run("close");

                // with auto find on, selecting a mail searches for its sender at once
                Contact(team, "Tom", "Rau").BusinessFaxNumber = "+49 40 5550009";
                inbox.Add(new MailItemClass(Host.Application) { Sent = true, SenderName = "Tom Rau", SenderEmailAddress = "tom@rau.example", Subject = "Offer" });
                Setting("NoAutoFindEmailExplorer", false);
                Run("select " + inbox.Name + " 2");
                RunUntil("menu Mail_mnuFaxClient", "Tom Rau - Business: +49 40 5550009");
            }
            finally
            {
                Setting("FindEmailContactFolders", folders);
                Setting("NoAutoFindEmailExplorer", true);
            }
        }

        /// <summary>A new user whose folder list was saved empty (the settings dialog saves "" for no folders) gets the
        /// sender's numbers from every contacts folder: Outlook (stand-in) in a process of its own, started on the
        /// store tests/addin/store with that registry, the inspector's Find numbers button on a mail.</summary>
        [Fact]
        public void FolderListSavedEmptySearchesEveryContactsFolder()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Unique("faxsms"))).FullName;
            Func<string, string, System.Diagnostics.Process> start = (program, args) =>
            {
                var psi = new System.Diagnostics.ProcessStartInfo(program, args) { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
                psi.EnvironmentVariables["HOME"] = psi.EnvironmentVariables["XDG_DATA_HOME"] = dir;
                psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(dir, "registry");
                return System.Diagnostics.Process.Start(psi);
            };
            start("csharp", "-e \"Microsoft.Win32.Registry.SetValue(@\\\"" + AddinKey + "\\\", \\\"FindEmailContactFolders\\\", \\\"\\\");\"").WaitForExit();
            string store = Path.Combine(Path.GetDirectoryName(typeof(FaxSmsTests).Assembly.Location), "..", "..", "..", "addin", "store");
            using (System.Diagnostics.Process host = start("mono", "\"" + typeof(OutlookHost.OutlookHost).Assembly.Location + "\" \"" + store + "\""))
            {
                Func<string, string> run = command =>
                {
                    host.StandardInput.WriteLine(command + "\n?");
                    var text = new System.Text.StringBuilder();
                    for (string line; (line = host.StandardOutput.ReadLine()) != null && !line.StartsWith("commands: ");)
                        text.AppendLine(line);
                    return text.ToString();
                };
                run("open Inbox 1");
                run("menu mnuSmsClient");
                run("click btnFindNumbers");
                string menu = "";
                for (int i = 0; i < 100 && !menu.Contains("tag="); i++, Thread.Sleep(100))
                    menu = run("menu mnuSmsClient").Replace(" tag=\"btnFindNumbers\"", "");
                host.StandardInput.WriteLine("quit");
                Assert.Contains("label=\"Anna Berg - Mobile: +49 170 1111111\"", menu);
                Assert.True(host.WaitForExit(20000));
            }
        }

        /// <summary>Entering recipients in a new mail with a subject rewrites typed numbers into SMS and fax
        /// addresses (PropertyChange "To"); sending a text longer than one SMS part asks, and No cancels the
        /// send.</summary>
        [Fact]
        public void NewMailRecipientsBecomeSmsAndFaxAddressesAndLongSmsSendIsCancelledOnNo()
        {
            Run("new", "set Subject Meeting", "set To 0171 1234567; Otto Kern: 089 5550011");
            string shown = Run("show");
            Assert.Contains("Recipient: 0171 1234567 <01711234567> type 1 resolved SMS", shown);
            Assert.Contains("Recipient: Otto Kern <0895550011> type 1 resolved FAX", shown);

            Run("set Body " + new string('x', 160));
            Assert.Contains("send cancelled", RunAnswering("send", "MessageBoxForm", Press(DialogResult.No), out string box));
            Assert.Equal("Max. SMS Parts reached", box);
            Assert.Contains("window: Microsoft.Outlook.Explorer", Run("close"));
        }

        /// <summary>Rewriting on Check names (BeforeCheckNames) in To and CC: "name: number" keeps the name, a number
        /// starting like a mobile one becomes SMS and any other fax, a typed address and an e-mail address stay as
        /// they are.</summary>
        [Fact]
        public void CheckNamesRewritesByRule()
        {
            Run("new", "set To Otto Kern: 089 5550011; 0160 1234567; [SMS:0171 999]; x@example.org", "set CC 030 1234567");
            Assert.Contains("all names resolved", Run("check"));
            string shown = Run("show");
            Assert.Contains("Recipient: Otto Kern <0895550011> type 1 resolved FAX", shown);
            Assert.Contains("Recipient: 0160 1234567 <01601234567> type 1 resolved SMS", shown);
            Assert.Contains("Recipient: 0171 999 <0171 999> type 1 resolved SMS", shown);
            Assert.Contains("Recipient: x@example.org <x@example.org> type 1 resolved SMTP", shown);
            Assert.Contains("Recipient: 030 1234567 <0301234567> type 2 resolved FAX", shown);
            Run("close");
        }

        /// <summary>With the fax and SMS postfixes empty (prefixes only), a fax recipient is no SMS one: a long fax is
        /// sent without the SMS question.</summary>
        [Fact]
        public void EmptyPostfixesLongFaxIsSentUnasked()
        {
            object[] old = { Setting("AddrExtFaxPostfix", ""), Setting("AddrExtSmsPostfix", "") };
            try
            {
                Run("new", "set To Otto Kern[FAX:0895550011]", "check", "set Body " + new string('z', 200));
                Assert.Contains("sent to the Outbox", RunAnswering("send", "MessageBoxForm", Press(DialogResult.No), out string box));
                Assert.Null(box);
            }
            finally
            {
                Setting("AddrExtFaxPostfix", old[0]);
                Setting("AddrExtSmsPostfix", old[1]);
            }
        }

        /// <summary>The SMS length check counts subject (plus 2) and body: exactly one part is sent without asking;
        /// one character more (a mail without subject) asks, and Yes sends.</summary>
        [Fact]
        public void SmsAtTheLimitIsSentAndOverItIsSentOnYes()
        {
            foreach (string subject in new[] { "Hi", "" })
            {
                Run("new", subject == "" ? "show" : "set Subject " + subject, "set Body " + new string('y', subject == "" ? 161 : 156), "set To 0171 7654321");
                Assert.Contains("sent to the Outbox", RunAnswering("send", "MessageBoxForm", Press(DialogResult.Yes), out string box));
                Assert.Equal(subject == "" ? "Max. SMS Parts reached" : null, box);
            }
        }

        /// <summary>Fax options in a fax draft opens with the mail's stored options; "&lt;get from server&gt;"
        /// fills the cover pages and letterheads from the messaging server (stand-in); OK writes the user properties
        /// and the X-Priroza properties and saves the mail.</summary>
        [Fact]
        public void FaxOptionsShowStoredOptionsFetchDocumentsAndSaveChoices()
        {
            string data = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Unique("fmsrv"))).FullName;
            foreach (string f in new[] { "coverpages/Confidential.txt", "coverpages/Standard.txt", "letterheads/Company.txt", "config/voiceclient.ini" })
                File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(data, Path.GetDirectoryName(f))).FullName, Path.GetFileName(f)), "[Main]\nInfoComp=Info\n"); // the set names the INFO component
            FolderClass drafts = Folder(Host.Application.Root, "Drafts", OlItemType.olMailItem);
            MailItemClass mail = new MailItemClass(Host.Application) { Subject = "Invoice", To = "Otto Kern [FAX:0895550011]" };
            mail.UserPropertyList.Add("FCoverpageName", OlUserPropertyType.olText, false, null).Value = "Confidential";
            mail.UserPropertyList.Add("FResolution", OlUserPropertyType.olYesNo, false, null).Value = true;
            drafts.Add(mail);

            using (fmsrv.Fmsrv server = fmsrv.Fmsrv.Start(data, 0))
            {
                object[] old = { Setting("FmsrvServer", "127.0.0.1"), Setting("FmsrvPort", server.CtrlPort.ToString()), Setting("FmsrvInfoComp", "Info") };
                try
                {
                    Assert.Contains("window: Microsoft.Outlook.Mail.Compose mail: Invoice", Run("open " + drafts.Name + " 1"));
                    string stored = null, covers = null, letterheads = null;
                    Action<Form> choose = f =>
                    {
                        ComboBox cover = Find<ComboBox>(f, "cboCover");
                        stored = cover.Text + " " + Find<RadioButton>(f, "optResFine").Checked + " " + Find<CheckBox>(f, "chkNoPrintout").Checked;
                        cover.SelectedItem = "<get from server>";
                        covers = string.Join(",", cover.Items.Cast<string>());
                        letterheads = string.Join(",", Find<ComboBox>(f, "cboLetterBody").Items.Cast<string>());
                        cover.SelectedItem = "Standard";
                        Find<ComboBox>(f, "cboLetterBody").SelectedItem = "Company";
                        Find<CheckBox>(f, "chkNoPrintout").Checked = true;
                        f.DialogResult = DialogResult.OK;
                    };
                    RunAnswering("click btnFaxOptions", "frmFaxOptions", choose, out string dialog);
                    Assert.Equal("Fax options", dialog);
                    Assert.Equal("Confidential True False", stored);
                    Assert.Equal("Confidential,Standard", covers);
                    Assert.Equal("Company", letterheads);
                }
                finally
                {
                    Setting("FmsrvServer", old[0]);
                    Setting("FmsrvPort", old[1]);
                    Setting("FmsrvInfoComp", old[2]);
                }
            }
            string shown = Run("show");
            Assert.Contains("Saved: True", shown);
            foreach (string line in new[] { "UserProperty.FCoverpageName: Standard", "UserProperty.FResolution: True", "UserProperty.FLetterCoverpage: Company",
                                            "UserProperty.FPrinterCopyOff: True", "Property " + Xprop + "FCoverpageName: Standard",
                                            "Property " + Xprop + "FLetterCoverpage: Company", "Property " + Xprop + "FPrinterCopyOff: True",
                                            "Property " + Xprop + "FResolution: True", "Property " + Xprop + "FECMOff: False" })
                Assert.Contains(line, shown);
            Run("close");
        }
    }
}
