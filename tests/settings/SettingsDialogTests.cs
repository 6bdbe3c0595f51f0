/*
 * Drives the add-in's settings dialog through reflection on its non-public members, against a
 * messaging server started on per-test data. The settings cache is saved and restored around each
 * test. The constructor writes the config and user files and the voice project folders, points the
 * settings at the server and clears the cached form. Open clicks the settings button on a
 * background task and polls until the form is visible. Tests then change controls on the UI
 * thread, press OK or Cancel, and check the user file, the registry and a freshly built settings
 * object. Dispose cancels any dialog still open before tearing down.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using BrareMex.Client.OutlookAddin;
using BrareMex.Tests.Addin;
using BrareMex.Tests.Snfs;
using Microsoft.Win32;
using Xunit;

namespace BrareMex.Tests.Settings
{
    /// <summary>
    /// The explorer's settings button in the Outlook stand-in opens frmAddinSettings against the messaging
    /// server stand-in (stubs/fmsrv) on data made per test. Each test opens the dialog as the first opening of a
    /// session (a new form) and gives the add-in's settings cache back afterwards.
    /// </summary>
    [Collection("addin")]
    public class SettingsDialogTests : IDisposable
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        /// <summary>
        /// The globals and resources types are looked up by name in the add-in's assembly, and
        /// every access below goes through reflection with Any.
        /// </summary>
        static readonly Type Globals = typeof(frmAddinSettings).Assembly.GetType("BrareMex.Client.OutlookAddin.OMClientAddin_Globals");
        static object Settings => Globals.GetField("g_Settings", Any).GetValue(null);
        static readonly System.Resources.ResourceManager Resources = (System.Resources.ResourceManager)typeof(frmAddinSettings).Assembly
            .GetType("BrareMex.Client.OutlookAddin.OMClientAddin_Resources").GetProperty("ResourceManager", Any).GetValue(null);
        /// <summary>
        /// Tries a field of that name first and falls back to a property, so controls held in
        /// fields and settings exposed as properties both work.
        /// </summary>
        static object Get(object o, string name) => o.GetType().GetField(name, Any) is FieldInfo f ? f.GetValue(o) : o.GetType().GetProperty(name, Any).GetValue(o);
        static void Set(string name, object value) => Settings.GetType().GetProperty(name, Any).SetValue(Settings, value);
        /// <summary>
        /// The settings object's value cache, copied in the constructor and put back in Dispose so
        /// that values changed here do not reach other tests.
        /// </summary>
        static Dictionary<string, object> Cache => (Dictionary<string, object>)Get(Settings, "m_dicSettings");

        readonly Dictionary<string, object> saved;
        /// <summary>
        /// Eight hex characters that make this test's folder, project and language names unique.
        /// </summary>
        readonly string id = Guid.NewGuid().ToString("N").Substring(0, 8);
        readonly string data, user, voice;
        readonly fmsrv.Fmsrv server;
        frmAddinSettings form;
        Task<string> click;

        public SettingsDialogTests()
        {
            // the settings button is the explorer's: close item windows another test may have left open
            for (int i = 0; i < 9 && !AddinHost.Run("close").Contains("no inspector open"); i++) { }
            // A copy of the entries, so later changes to the cache leave it as it was.
            saved = new Dictionary<string, object>(Cache);
            data = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "settings-" + id)).FullName;
            Directory.CreateDirectory(Path.Combine(data, "config"));
            // Two configuration set sections, Office and xVoice, which the first test expects in
            // the set list in this order.
            File.WriteAllText(Path.Combine(data, "config", "voiceclient.ini"), "[Office]\nInfoComp=INFO\n[xVoice]\nInfoComp=INFO\nVoiceComp=VOICE\nVoiceGW=VGW\n");
            user = Path.Combine(Directory.CreateDirectory(Path.Combine(data, "users")).FullName, "user.ini");
            // Login repeats the add-in's current UserName, and the other lines give the voicebox,
            // PIN, project, language, calendar reporting and MWI values that the tests read back.
            File.WriteAllText(user, $"Login={Get(Settings, "UserName")}\nVoicebox=700\nUser_Pin=1234\nUser_Script=S{id}\nUser_Audio=deu{id}\nUser_EnableCalendarReporting=Y\nUser_MWI=1\n");
            voice = Path.Combine(SnfsClientTests.Exports(), "<SNFS_EXPORT_ALIAS>", "data", "voice");
            // Creates projects S{id} and H{id} and languages deu{id} and eng{id}. eng{id} has no
            // Name line, yet the first test expects eng{id} in the language list.
            foreach (var (dir, ini) in new[] { ("S" + id, "Name=Standard " + id + "\nType=Project"), ("H" + id, "Name=Hotline " + id + "\nType=Project\nLoadable=1"),
                ("Audio/deu" + id, "Name=Deutsch " + id + "\nType=Audio"), ("Audio/eng" + id, "Type=Audio") })
                File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(voice, dir)).FullName, "event.ini"), ini);
            // The settings point at the CtrlPort the started server reports, with the
            // configuration set and the info component emptied.
            server = fmsrv.Fmsrv.Start(data, 0);
            Set("FmsrvServer", "127.0.0.1");
            Set("FmsrvPort", server.CtrlPort.ToString());
            Set("FmsrvCfgSet", "");
            Set("FmsrvInfoComp", "");
            // Clearing the cached form makes the next opening build a new one, which Open then
            // finds in this same field.
            Globals.GetField("g_frmAddinSettings", Any).SetValue(null, null);
        }

        public void Dispose()
        {
            // An open dialog keeps the click task running, so it is cancelled first. Waiting on
            // the task then lets the host finish the click before the server and files are
            // removed.
            if (form != null && !click.IsCompleted)
                Ui(() => C<Button>("btnCancel").PerformClick());
            click?.Wait(30000);
            if (form?.IsHandleCreated == true)
                Ui(form.Dispose);
            server.Dispose();
            Directory.Delete(data, true);
            // Clears before refilling, so keys added during the test are dropped as well.
            Cache.Clear();
            foreach (var kv in saved)
                Cache[kv.Key] = kv.Value;
            // The voice folders lie under the shared exports folder, not under data, so they are
            // removed one by one.
            foreach (string dir in new[] { "S", "H", "Audio/deu", "Audio/eng" })
                Directory.Delete(Path.Combine(voice, dir + id), true);
        }

        /// <summary>
        /// Shorthands for AddinHost.OnUi, used to read and change controls on the add-in's UI
        /// thread.
        /// </summary>
        T Ui<T>(Func<T> f) => AddinHost.OnUi(f);
        void Ui(Action a) => AddinHost.OnUi(a);
        /// <summary>
        /// Reads a control from the form field of that name, e.g. C&lt;Button&gt;("btnOK").
        /// </summary>
        T C<T>(string name) => (T)Get(form, name);

        /// <summary>Clicks the explorer's settings button; returns once the modal dialog shows.</summary>
        void Open()
        {
            // The click runs on a task because it returns only once the modal dialog closes, and
            // its text output becomes click.Result.
            click = Task.Run(() => AddinHost.Run("click Mail_btnSettingsClientAddin"));
            // the form's Load ends with filling the page list, after the server's data are in
            for (int i = 0; i < 600 && !(form != null && Get(form, "m_lvwiGeneral") != null && Ui(() => form.Visible)); i++)
            {
                // A finished click means the dialog closed or never showed, so its output becomes
                // the failure message; 600 rounds of 50 ms allow about 30 seconds.
                Assert.False(click.IsCompleted, click.IsCompleted ? click.Result : "");
                Thread.Sleep(50);
                form = (frmAddinSettings)Globals.GetField("g_frmAddinSettings", Any).GetValue(null);
            }
            Assert.True(Ui(() => form.Visible));
        }

        /// <summary>Clicks the button; returns the caption and text of the message box it shows, which is closed.</summary>
        (string, string) MessageOf(string button)
        {
            // PostUi queues the click without waiting, since the message box it shows is modal and
            // would block a waiting call.
            AddinHost.PostUi(() => C<Button>(button).PerformClick());
            Form box = null;
            for (int i = 0; i < 600 && box == null; i++, Thread.Sleep(50))
                box = Ui(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm"));
            Assert.NotNull(box);
            // Reads the text from the box's msgbox_text field; closing the box lets the button's
            // handler go on.
            var shown = Ui(() => (box.Text, (string)Get(box, "msgbox_text")));
            Ui(box.Close);
            return shown;
        }

        /// <summary>
        /// Returns null when the add-in key lacks the value.
        /// </summary>
        static object Registered(string name) => Registry.GetValue(AddinHost.AddinKey, name, null);

        [Fact]
        public void SettingsButtonShowsUserAndServerDataAndOkSavesPinAndMwiModeToServerAndRegistry()
        {
            Open();
            Assert.Equal(new object[] { "Office", "xVoice" }, Ui(() => C<ComboBox>("cboFmsrvCfgSet").Items.Cast<object>().ToArray()));
            Assert.Equal("xVoice", Ui(() => C<ComboBox>("cboFmsrvCfgSet").SelectedItem));
            Assert.Equal(("700", "1234"), Ui(() => (C<TextBox>("txtVoxNumber").Text, C<TextBox>("txtVoxPin").Text)));
            Assert.Contains("Hotline " + id, Ui(() => C<ComboBox>("cboVoxProject").Items.Cast<string>().ToArray()));
            Assert.Equal(("Standard " + id, "Deutsch " + id), Ui(() => ((string)C<ComboBox>("cboVoxProject").SelectedItem, (string)C<ComboBox>("cboVoxLang").SelectedItem)));
            Assert.Contains("eng" + id, Ui(() => C<ComboBox>("cboVoxLang").Items.Cast<string>().ToArray()));
            // SelectedIndex 2 stands for User_MWI=1. The saved value is one less than the index,
            // so index 4 below is saved as 3, and index 3 in a later test is saved as 2.
            Assert.Equal(2, Ui(() => C<ComboBox>("cboVoxMwiMode").SelectedIndex));

            // another set chosen and back: the project and language stay the user's
            Ui(() => { C<ComboBox>("cboFmsrvCfgSet").SelectedIndex = 0; C<ComboBox>("cboFmsrvCfgSet").SelectedIndex = 1; });
            Assert.Equal(("Standard " + id, "Deutsch " + id), Ui(() => ((string)C<ComboBox>("cboVoxProject").SelectedItem, (string)C<ComboBox>("cboVoxLang").SelectedItem)));

            Ui(() => { C<TextBox>("txtVoxPin").Text = "4711"; C<ComboBox>("cboVoxMwiMode").SelectedIndex = 4; C<Button>("btnOK").PerformClick(); });
            // Result waits for the click to end after OK and holds the host's output.
            Assert.Contains("invalidate btnPlayVoice", click.Result);
            Assert.Contains("User_Pin=4711", File.ReadAllLines(user));
            // The project was not changed, so User_Script keeps S{id}.
            Assert.Contains("User_Script=S" + id, File.ReadAllLines(user));
            Assert.Contains("User_MWI=3", File.ReadAllLines(user));
            // Registered is applied to each name in turn, and the values must match in this order.
            Assert.Equal(new object[] { "4711", "3", "xVoice", "127.0.0.1" }, new[] { "VoxPin", "VoxMwiMode", "FmsrvCfgSet", "FmsrvServer" }.Select(Registered));
        }

        [Fact]
        public void CancelKeepsServerDataAndRegistry()
        {
            // Read before opening, to compare after Cancel.
            object pin = Registered("VoxPin");
            Open();
            Ui(() => { C<TextBox>("txtVoxPin").Text = "9999"; C<ComboBox>("cboVoxMwiMode").SelectedIndex = 3; C<Button>("btnCancel").PerformClick(); });
            click.Wait(30000);
            Assert.Contains("User_Pin=1234", File.ReadAllLines(user));
            Assert.Contains("User_MWI=1", File.ReadAllLines(user));
            Assert.Equal(pin, Registered("VoxPin"));
        }

        /// <summary>The MWI mode alone is a voice change, and it has a registry value of its own.</summary>
        [Fact]
        public void MwiModeAloneReachesServerAndRoundTripsUnderItsOwnKey()
        {
            Open();
            Ui(() => { C<ComboBox>("cboVoxMwiMode").SelectedIndex = 3; C<Button>("btnOK").PerformClick(); });
            click.Wait(30000);
            Assert.Contains("User_MWI=2", File.ReadAllLines(user));
            // Y matches User_EnableCalendarReporting in user.ini.
            Assert.Equal(("2", "Y"), ((string)Registered("VoxMwiMode"), (string)Registered("VoxEnableCalendarReporting")));
            // A new settings object, built through its non-public constructor, must show the same
            // two values.
            object fresh = Activator.CreateInstance(Settings.GetType(), true);
            Assert.Equal(("2", "Y"), ((string)Get(fresh, "VoxMwiMode"), (string)Get(fresh, "VoxEnableCalendarReporting")));
        }

        /// <summary>A 64-bit process whose user has no AddrExt and FaxClient keys reads the machine's, under Wow6432Node.</summary>
        [Fact]
        public void MachineAddressExtensionAndFaxClientKeysAreReadInA64BitProcess()
        {
            // Fails the test unless the process is 64-bit.
            Assert.Equal(8, IntPtr.Size);
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Priroza\AddrExt", "FaxPrefix", "<FAX ");
            // MuxerMailMode 2 must read as FaxPreviewBeforeSend true.
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Priroza\FaxClient", "MuxerMailMode", "2");
            try
            {
                object fresh = Activator.CreateInstance(Settings.GetType(), true);
                Assert.Equal(("<FAX ", true), ((string)Get(fresh, "AddrExtFaxPrefix"), (bool)Get(fresh, "FaxPreviewBeforeSend")));
            }
            finally
            {
                // Removes the tree holding both keys the test wrote, even when an assertion fails.
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Wow6432Node\Priroza");
            }
        }

        [Fact]
        public void RefreshTellsOfAnEmptyServerNameAndOfAServerOutOfReach()
        {
            // With the server name emptied, Refresh answers with the NoServerName caption and
            // text.
            Set("FmsrvServer", "");
            Open();
            // the server box and Refresh are on the page "General", chosen in the list on the left
            Ui(() => ((ListViewItem)Get(form, "m_lvwiGeneral")).Selected = true);
            Assert.Equal((Resources.GetString("Settings.NoServerName.Cpt"), Resources.GetString("Settings.NoServerName.Msg")), MessageOf("btnRefreshFmsrvCfgSet"));

            // Binding to port 0 and then stopping gives a free loopback port with nothing
            // listening on it, so the refresh reaches no server.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            string port = ((IPEndPoint)l.LocalEndpoint).Port.ToString();
            l.Stop();
            Ui(() => { C<TextBox>("txtFmsrvName").Text = "127.0.0.1"; C<TextBox>("txtFmsrvPort").Text = port; });
            Assert.Equal((Resources.GetString("Settings.NoUserData.Cpt"), Resources.GetString("Settings.NoUserData.Msg")), MessageOf("btnRefreshFmsrvCfgSet"));
            // A refresh that reaches no server leaves the set list empty.
            Assert.Equal(0, Ui(() => C<ComboBox>("cboFmsrvCfgSet").Items.Count));

            // a server without configuration sets: nothing to select
            File.WriteAllText(Path.Combine(data, "config", "voiceclient.ini"), "");
            Ui(() => { C<TextBox>("txtFmsrvPort").Text = server.CtrlPort.ToString(); C<Button>("btnRefreshFmsrvCfgSet").PerformClick(); });
            // With no set sections on the server it reaches, nothing is selected.
            Assert.Equal(-1, Ui(() => C<ComboBox>("cboFmsrvCfgSet").SelectedIndex));
        }
    }
}
