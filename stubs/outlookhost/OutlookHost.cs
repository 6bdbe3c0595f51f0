// Stand-in for Outlook and VSTO as the add-in's host: creates the application with its mail store, loads the add-in
// class as VSTO does (Startup, ribbon object, GetCustomUI per ribbon id, onLoad; Shutdown at the end) and lets a user
// act as in Outlook through typed commands (README.md, "Outlook stand-in"). Everything touching the add-in runs on
// one UI thread with a message loop, as in Outlook.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Outlook;

namespace OutlookHost
{
    public class OutlookHost : IServiceProvider, IRibbonUI
    {
        public static readonly string[] RibbonIds = { "Microsoft.Outlook.Explorer", "Microsoft.Outlook.Mail.Read",
            "Microsoft.Outlook.Response.Read", "Microsoft.Outlook.Mail.Compose", "Microsoft.Outlook.Contact" };

        public readonly ApplicationClass Application;
        readonly TextWriter m_out;
        readonly object m_lock = new object();
        StringBuilder m_capture;
        SynchronizationContext m_ui;
        Thread m_uiThread;
        OutlookAddInBase m_addin;
        IRibbonExtensibility m_ribbon;
        readonly Dictionary<string, XElement> m_customUI = new Dictionary<string, XElement>();
        XElement m_menu;

        public OutlookHost(string storeFolder, TextWriter output)
        {
            Application = MailStore.Load(storeFolder);
            m_out = output;
        }

        [STAThread]
        static int Main(string[] args)
        {
            OutlookHost host = new OutlookHost(args.Length > 0 ? args[0] : null, Console.Out);
            host.Start();
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                host.Execute(line);
            host.Stop();
            return 0;
        }

        /// <summary>Starts the UI thread and loads the add-in on it; returns what was printed.</summary>
        public string Start()
        {
            ManualResetEvent ready = new ManualResetEvent(false);
            m_uiThread = new Thread(() =>
            {
                m_ui = new WindowsFormsSynchronizationContext();
                SynchronizationContext.SetSynchronizationContext(m_ui);
                System.Windows.Forms.Application.ThreadException += (s, e) => Print("exception: " + e.Exception);
                ready.Set();
                System.Windows.Forms.Application.Run();
            });
            m_uiThread.SetApartmentState(ApartmentState.STA);
            m_uiThread.IsBackground = true;
            m_uiThread.Start();
            ready.WaitOne();
            return Run(LoadAddin);
        }

        /// <summary>Raises Shutdown and ends the UI thread.</summary>
        public string Stop()
        {
            string text = Run(() => { m_addin.OnShutdown(); Print("shut down"); });
            m_ui.Post(_ => System.Windows.Forms.Application.ExitThread(), null);
            m_uiThread.Join(5000);
            return text;
        }

        /// <summary>Runs one typed command on the UI thread; returns what it printed.</summary>
        public string Execute(string command)
        {
            string[] w = command.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            return w.Length == 0 ? "" : Run(() => Command(w[0], w.Length > 1 ? w[1] : ""));
        }

        string Run(System.Action action)
        {
            string text = null;
            m_ui.Send(_ =>
            {
                lock (m_lock) m_capture = new StringBuilder();
                try { action(); }
                catch (System.Exception e) { Print("error: " + (e is TargetInvocationException ? e.InnerException : e)); }
                lock (m_lock) { text = m_capture.ToString(); m_capture = null; }
            }, null);
            return text;
        }

        void Print(string text)
        {
            lock (m_lock)
            {
                m_out.WriteLine(text);
                m_out.Flush();
                if (m_capture != null)
                    m_capture.AppendLine(text);
            }
        }

        void LoadAddin()
        {
            Type type = Assembly.Load("BrareMex.Client.OutlookAddin").GetType("BrareMex.Client.OutlookAddin.OMClientAddin", true);
            m_addin = (OutlookAddInBase)Activator.CreateInstance(type, new Factory(), this);
            m_addin.OnStartup();
            m_ribbon = m_addin.GetRibbonExtensibility();
            foreach (string id in RibbonIds)
            {
                // Every ribbon id gets its GetCustomUI call and its onLoad callback here, all at
                // start; Outlook asks for a ribbon's XML only when a window of that type is first
                // opened.
                string xml = m_ribbon.GetCustomUI(id);
                Print("ribbon " + id + ":\n" + xml);
                if (string.IsNullOrEmpty(xml))
                    continue;
                m_customUI[id] = XElement.Parse(xml);
                string onLoad = (string)m_customUI[id].Attribute("onLoad");
                if (onLoad != null)
                    Callback(onLoad, this);
            }
            Print("started");
        }

        public object GetService(Type serviceType) { return serviceType == typeof(Microsoft.Office.Interop.Outlook.Application) ? Application : null; }

        /// <summary>
        /// Only prints the id. Office would drop the control's cached values and call its get
        /// callbacks again the next time it is shown. This host calls the callbacks anew on every
        /// label, visible, controls or menu command, whether or not the control was invalidated.
        /// </summary>
        public void InvalidateControl(string ControlID) { Print("invalidate " + ControlID); }

        object Callback(string name, object arg)
        {
            MethodInfo m = m_ribbon.GetType().GetMethod(name);
            if (m == null)
                throw new MissingMethodException(m_ribbon.GetType().Name, name);
            return m.Invoke(m_ribbon, new[] { arg });
        }

        /// <summary>The current window: the active inspector, else the explorer.</summary>
        object Window { get { return (object)Application.ActiveInspector() ?? Application.ActiveExplorer(); } }

        string RibbonId(object window)
        {
            InspectorClass insp = window as InspectorClass;
            if (insp == null)
                return RibbonIds[0];
            if (insp.CurrentItem is ContactItem)
                return RibbonIds[4];
            return ((MailItem)insp.CurrentItem).Sent ? RibbonIds[1] : RibbonIds[3];
        }

        ItemClass CurrentItem
        {
            get
            {
                InspectorClass insp = Application.ActiveInspector() as InspectorClass;
                Selection sel = Application.ActiveExplorer().Selection;
                return (ItemClass)(insp != null ? insp.CurrentItem : sel.Count > 0 ? sel[1] : null) ?? throw new InvalidOperationException("no item open or selected");
            }
        }

        MailItemClass CurrentMail { get { return CurrentItem as MailItemClass ?? throw new InvalidOperationException("not a mail"); } }

        FolderClass Folder(string name)
        {
            return Application.AllFolders().FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase) || f.FullFolderPath == name)
                ?? throw new ArgumentException("no folder " + name);
        }

        /// <summary>"folder n n ..." (folder names may hold blanks; n counts from 1) into the folder and its items.</summary>
        FolderClass FolderItems(string args, out object[] items)
        {
            List<string> w = args.Split(' ').ToList();
            int count = w.AsEnumerable().Reverse().TakeWhile(s => s.All(char.IsDigit) && s.Length > 0).Count();
            FolderClass folder = Folder(string.Join(" ", w.Take(w.Count - count)));
            items = w.Skip(w.Count - count).Select(n => (object)folder.ItemList.List[int.Parse(n) - 1]).ToArray();
            return folder;
        }

        static string Summary(ItemClass item)
        {
            MailItemClass mail = item as MailItemClass;
            return mail != null ? "mail: " + mail.Subject + " (from " + mail.SenderName + ")" : "contact: " + ((ContactItem)item).FullName;
        }

        XElement Control(string id)
        {
            IEnumerable<XElement> all = m_customUI[RibbonId(Window)].Descendants();
            if (m_menu != null)
                all = all.Concat(m_menu.DescendantsAndSelf());
            return all.LastOrDefault(e => (string)e.Attribute("id") == id) ?? throw new ArgumentException("no control " + id + " in this window");
        }

        object Get(XElement control, string callback, string attribute)
        {
            string name = (string)control.Attribute(callback);
            if (name == null)
                return (string)control.Attribute(attribute);
            return Callback(name, new RibbonControl((string)control.Attribute("id"), (string)control.Attribute("tag"), Window));
        }

        string Label(XElement c) { return (string)Get(c, "getLabel", "label"); }
        bool Visible(XElement c) { object v = Get(c, "getVisible", "visible"); return v == null || Convert.ToBoolean(v); }

        void Command(string verb, string args)
        {
            object before = Window;
            object[] items;
            switch (verb)
            {
                case "folders":
                    foreach (FolderClass f in Application.AllFolders())
                        Print(f.FullFolderPath + " (" + f.ItemList.Count + (f.DefaultItemType == OlItemType.olContactItem ? " contacts)" : " mails)"));
                    break;
                case "list":
                    FolderClass folder = Folder(args);
                    for (int i = 0; i < folder.ItemList.Count; i++)
                        Print((i + 1) + " " + Summary(folder.ItemList.List[i]));
                    break;
                case "select":
                    folder = FolderItems(args, out items);
                    ((ExplorerClass)Application.ActiveExplorer()).Select(folder, items);
                    Print("selected " + items.Length + " in " + folder.FullFolderPath);
                    break;
                case "open":
                    if (args.Length > 0)
                        FolderItems(args, out items);
                    else
                        items = new object[] { CurrentItem };
                    ((ItemClass)items[0]).Display();
                    break;
                case "new":
                    ((ItemClass)Application.CreateItem(OlItemType.olMailItem)).Display();
                    break;
                case "set":
                    string[] fv = args.Split(new[] { ' ' }, 2);
                    CurrentItem.SetField(fv[0], fv.Length > 1 ? fv[1] : "");
                    break;
                case "check":
                    if (CurrentMail.RaiseBeforeCheckNames())
                        Print("check names cancelled");
                    else
                        Print(CurrentMail.Recipients.ResolveAll() ? "all names resolved" : "some names unresolved");
                    break;
                case "send":
                    Print(CurrentMail.Send() ? "sent to the Outbox" : "send cancelled");
                    break;
                case "forward":
                    MailItem forward = CurrentMail.Forward();
                    if (forward == null)
                        Print("forward cancelled");
                    else
                        forward.Display();
                    break;
                case "show":
                    Show(CurrentItem);
                    break;
                case "close":
                    ((InspectorClass)Application.ActiveInspector() ?? throw new InvalidOperationException("no inspector open")).CloseWindow();
                    break;
                case "controls":
                    m_menu = null;
                    foreach (XElement c in m_customUI[RibbonId(Window)].Descendants().Where(e => e.Attribute("id") != null))
                        Print(c.Name.LocalName + " " + c.Attribute("id").Value + ": label \"" + Label(c) + "\", " + (Visible(c) ? "visible" : "hidden"));
                    break;
                case "label":
                    Print(Label(Control(args)));
                    break;
                case "visible":
                    Print(Visible(Control(args)) ? "visible" : "hidden");
                    break;
                case "click":
                    XElement b = Control(args);
                    Callback((string)b.Attribute("onAction"), new RibbonControl(args, (string)b.Attribute("tag"), Window));
                    break;
                case "menu":
                    string xml = (string)Get(Control(args), "getContent", "none");
                    Print(xml);
                    m_menu = string.IsNullOrEmpty(xml) ? null : XElement.Parse(xml);
                    break;
                default:
                    Print("commands: folders, list F, select F N.., open [F N], new, set FIELD VALUE, check, send, forward, show, close, controls, label ID, visible ID, click ID, menu ID, quit");
                    break;
            }
            if (Window != before)
                Print("window: " + RibbonId(Window) + (Window is Inspector ? " " + Summary((ItemClass)((Inspector)Window).CurrentItem) : ""));
        }

        void Show(ItemClass item)
        {
            foreach (PropertyInfo p in item.GetType().GetProperties().Where(p => p.PropertyType.IsValueType || p.PropertyType == typeof(string)).OrderBy(p => p.Name))
            {
                object v = p.GetValue(item, null);
                if (v != null && v.ToString().Length > 0)
                    Print(p.Name + ": " + v.ToString().Replace("\r\n", "\\n"));
            }
            MailItemClass mail = item as MailItemClass;
            if (mail != null)
            {
                foreach (RecipientClass r in mail.RecipientList.List)
                    Print("Recipient: " + r.Name + " <" + r.Address + "> type " + r.Type + (r.Resolved ? " resolved " + ((AddressEntry)r).Type : " unresolved"));
                foreach (AttachmentClass a in mail.AttachmentList.List)
                    Print("Attachment: " + a.FileName);
            }
            foreach (UserPropertyClass u in item.UserPropertyList.List)
                Print("UserProperty." + u.Name + ": " + u.Value);
            foreach (KeyValuePair<string, object> v in item.Properties.Values)
                Print("Property " + v.Key + ": " + v.Value);
        }

        class RibbonControl : IRibbonControl
        {
            public RibbonControl(string id, string tag, object context) { Id = id; Tag = tag; Context = context; }
            public string Id { get; private set; }
            public string Tag { get; private set; }
            public object Context { get; private set; }
        }
    }
}
