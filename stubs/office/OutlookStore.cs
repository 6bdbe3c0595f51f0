// Stand-in for Outlook's object model: working in-memory classes behind the interfaces of Outlook.cs (application,
// session, folders, items with Find/FindNext, mail and contact items, recipients, attachments saved to disk, user
// properties, property accessor, explorers and inspectors). The host raises the events through the Raise* methods.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Outlook
{
    public class ApplicationClass : Application, NameSpace
    {
        public readonly ExplorersClass ExplorerList = new ExplorersClass();
        public readonly InspectorsClass InspectorList = new InspectorsClass();
        public readonly FolderClass Root;
        readonly Dictionary<OlDefaultFolders, FolderClass> m_defaults = new Dictionary<OlDefaultFolders, FolderClass>();

        /// <summary>A store named storeName with Inbox, Outbox, Sent Items and Contacts, and one explorer on the Inbox.</summary>
        public ApplicationClass(string storeName)
        {
            Root = new FolderClass(this, null, storeName, OlItemType.olMailItem);
            m_defaults[OlDefaultFolders.olFolderInbox] = Root.AddFolder("Inbox", OlItemType.olMailItem);
            m_defaults[OlDefaultFolders.olFolderOutbox] = Root.AddFolder("Outbox", OlItemType.olMailItem);
            m_defaults[OlDefaultFolders.olFolderSentMail] = Root.AddFolder("Sent Items", OlItemType.olMailItem);
            m_defaults[OlDefaultFolders.olFolderContacts] = Root.AddFolder("Contacts", OlItemType.olContactItem);
            ExplorerList.Add(new ExplorerClass(m_defaults[OlDefaultFolders.olFolderInbox]));
        }

        public NameSpace Session { get { return this; } }
        /// <summary>
        /// Always this fixed text, whereas Outlook reports the version of the running application.
        /// </summary>
        public string Version { get { return "14.0.0.0"; } }
        public Explorers Explorers { get { return ExplorerList; } }
        public Inspectors Inspectors { get { return InspectorList; } }
        public Explorer ActiveExplorer() { return ExplorerList.Active; }
        public Inspector ActiveInspector() { return InspectorList.Active; }
        public object CreateItem(OlItemType ItemType)
        {
            if (ItemType == OlItemType.olContactItem)
                return new ContactItemClass(this);
            return new MailItemClass(this);
        }
        Application NameSpace.Application { get { return this; } }
        Folders NameSpace.Folders { get { return new FoldersClass(new List<FolderClass> { Root }); } }
        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType) { return m_defaults[FolderType]; }

        /// <summary>Every folder of the store, the root first.</summary>
        public IEnumerable<FolderClass> AllFolders() { return Root.Tree(); }

        /// <summary>Opens item in a new inspector: raises NewInspector, the item's Open (an Open cancelled closes
        /// nothing, the inspector stays unshown), then the inspector's Activate.</summary>
        public InspectorClass Open(ItemClass item)
        {
            InspectorClass insp = new InspectorClass(this, item);
            InspectorList.Add(insp);
            if (item.RaiseOpen())
            {
                InspectorList.Remove(insp);
                return null;
            }
            insp.RaiseActivate();
            return insp;
        }
    }

    public class FolderClass : MAPIFolder
    {
        readonly ApplicationClass m_app;
        readonly FolderClass m_parent;
        public readonly List<FolderClass> SubFolders = new List<FolderClass>();
        public readonly ItemsClass ItemList = new ItemsClass();

        public FolderClass(ApplicationClass app, FolderClass parent, string name, OlItemType type)
        {
            m_app = app; m_parent = parent; Name = name; DefaultItemType = type;
            EntryID = Guid.NewGuid().ToString("N").ToUpperInvariant();
        }
        public string Name { get; private set; }
        public string EntryID { get; private set; }
        public string FullFolderPath { get { return (m_parent == null ? @"\\" : m_parent.FullFolderPath + @"\") + Name; } }
        public OlItemType DefaultItemType { get; private set; }
        public Folders Folders { get { return new FoldersClass(SubFolders); } }
        public Items Items { get { return ItemList; } }

        public FolderClass AddFolder(string name, OlItemType type)
        {
            FolderClass f = new FolderClass(m_app, this, name, type);
            SubFolders.Add(f);
            return f;
        }
        public ItemClass Add(ItemClass item)
        {
            if (item.Parent != null)
                item.Parent.ItemList.List.Remove(item);
            item.Parent = this;
            ItemList.List.Add(item);
            return item;
        }
        internal IEnumerable<FolderClass> Tree() { return new[] { this }.Concat(SubFolders.SelectMany(f => f.Tree())); }
    }

    public class FoldersClass : Folders
    {
        readonly List<FolderClass> m_list;
        public FoldersClass(List<FolderClass> list) { m_list = list; }
        public IEnumerator GetEnumerator() { return m_list.ToList().GetEnumerator(); }
    }

    public class ItemsClass : Items
    {
        public readonly List<ItemClass> List = new List<ItemClass>();
        static readonly Regex s_term = new Regex(@"^\s*\[(\w+)\]\s*=\s*'((?:[^']|'')*)'\s*$");
        List<ItemClass> m_found = new List<ItemClass>();

        public int Count { get { return List.Count; } }

        /// <summary>Filter: terms "[Field] = 'value'" ('' for a quote) joined by OR or AND, read left to right;
        /// strings compare ignoring case. A malformed filter throws as Outlook does.</summary>
        public object Find(string Filter)
        {
            // Only the "=" operator is understood, matched against the value's ToString text. The
            // terms are combined strictly left to right. Outlook's filters also take <>, <, >, <=,
            // >=, Not and parentheses, and compare dates and numbers by value; any of these here
            // fails the term pattern and throws the COMException below.
            string[] parts = Regex.Split(Filter, @"\s+(OR|AND)\s+", RegexOptions.IgnoreCase);
            m_found = List.Where(item =>
            {
                bool result = false;
                for (int i = 0; i < parts.Length; i += 2)
                {
                    Match m = s_term.Match(parts[i]);
                    if (!m.Success)
                        throw new COMException("Cannot parse condition: " + parts[i]);
                    object v = item.Field(m.Groups[1].Value);
                    bool hit = v != null && string.Equals(v.ToString(), m.Groups[2].Value.Replace("''", "'"), StringComparison.OrdinalIgnoreCase);
                    result = i == 0 ? hit : parts[i - 1].ToUpperInvariant() == "OR" ? result || hit : result && hit;
                }
                return result;
            }).ToList();
            return FindNext();
        }

        public object FindNext()
        {
            if (m_found.Count == 0)
                return null;
            ItemClass item = m_found[0];
            m_found.RemoveAt(0);
            return item;
        }
    }

    /// <summary>What mail and contact items share: the store's fields by name and the item events.</summary>
    public abstract class ItemClass : ItemEvents_10_Event
    {
        public readonly ApplicationClass Application;
        public FolderClass Parent;
        public readonly UserPropertiesClass UserPropertyList = new UserPropertiesClass();
        public readonly PropertyAccessorClass Properties = new PropertyAccessorClass();
        ItemEvents_10_SendEventHandler m_send;
        ItemEvents_10_BeforeCheckNamesEventHandler m_checkNames;
        ItemEvents_10_PropertyChangeEventHandler m_propertyChange;
        ItemEvents_10_OpenEventHandler m_open;
        ItemEvents_10_ForwardEventHandler m_forward;

        protected ItemClass(ApplicationClass app) { Application = app; }

        event ItemEvents_10_SendEventHandler ItemEvents_10_Event.Send { add { m_send += value; } remove { m_send -= value; } }
        event ItemEvents_10_BeforeCheckNamesEventHandler ItemEvents_10_Event.BeforeCheckNames { add { m_checkNames += value; } remove { m_checkNames -= value; } }
        event ItemEvents_10_PropertyChangeEventHandler ItemEvents_10_Event.PropertyChange { add { m_propertyChange += value; } remove { m_propertyChange -= value; } }
        event ItemEvents_10_OpenEventHandler ItemEvents_10_Event.Open { add { m_open += value; } remove { m_open -= value; } }
        event ItemEvents_10_ForwardEventHandler ItemEvents_10_Event.Forward { add { m_forward += value; } remove { m_forward -= value; } }

        /// <summary>Each Raise* returns the Cancel the handlers leave.</summary>
        public bool RaiseSend() { bool c = false; if (m_send != null) m_send(ref c); return c; }
        public bool RaiseBeforeCheckNames() { bool c = false; if (m_checkNames != null) m_checkNames(ref c); return c; }
        public bool RaiseOpen() { bool c = false; if (m_open != null) m_open(ref c); return c; }
        public bool RaiseForward(object forward) { bool c = false; if (m_forward != null) m_forward(forward, ref c); return c; }
        public void RaisePropertyChange(string name) { if (m_propertyChange != null) m_propertyChange(name); }

        PropertyInfo Property(string name)
        {
            return GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
        }

        /// <summary>The value of a field by its Outlook name, null when the item has no such field.</summary>
        public object Field(string name)
        {
            PropertyInfo p = Property(name);
            return p == null ? null : p.GetValue(this, null);
        }

        /// <summary>Sets a field from text (dates, flags and enums converted) and raises PropertyChange.</summary>
        public void SetField(string name, string value)
        {
            PropertyInfo p = Property(name);
            if (p == null || !p.CanWrite)
                throw new ArgumentException("no field " + name);
            Type t = p.PropertyType;
            p.SetValue(this, t.IsEnum ? Enum.Parse(t, value, true) : t == typeof(string) ? value : Convert.ChangeType(value, t, System.Globalization.CultureInfo.InvariantCulture), null);
            RaisePropertyChange(p.Name);
        }

        /// <summary>
        /// Modal is ignored and the call returns at once. In Outlook, Display(true) blocks until
        /// the window is closed.
        /// </summary>
        public void Display(object Modal = null) { Application.Open(this); }
    }

    public class MailItemClass : ItemClass, MailItem
    {
        public readonly RecipientsClass RecipientList;
        public readonly AttachmentsClass AttachmentList = new AttachmentsClass();
        string m_subject, m_body;

        public MailItemClass(ApplicationClass app) : base(app)
        {
            RecipientList = new RecipientsClass(app);
            MessageClass = "IPM.Note";
            SentOn = new DateTime(4501, 1, 1);
            BodyFormat = OlBodyFormat.olFormatPlain;
            Importance = OlImportance.olImportanceNormal;
        }

        // as in Outlook, an unset text is empty, not null
        public string Subject { get { return m_subject ?? ""; } set { m_subject = value; RaisePropertyChange("Subject"); } }
        public string Body { get { return m_body ?? ""; } set { m_body = value; RaisePropertyChange("Body"); } }
        public string To { get { return RecipientList.Names(1); } set { RecipientList.Set(1, value); RaisePropertyChange("To"); } }
        public string CC { get { return RecipientList.Names(2); } set { RecipientList.Set(2, value); RaisePropertyChange("CC"); } }
        public string BCC { get { return RecipientList.Names(3); } set { RecipientList.Set(3, value); RaisePropertyChange("BCC"); } }
        public string SenderName { get; set; }
        public string SenderEmailAddress { get; set; }
        public string SenderEmailType { get; set; }
        public string MessageClass { get; set; }
        public DateTime SentOn { get; set; }
        public bool Sent { get; set; }
        public bool UnRead { get; set; }
        public bool Submitted { get; set; }
        public OlBodyFormat BodyFormat { get; set; }
        public OlImportance Importance { get; set; }
        /// <summary>PR_TRANSPORT_MESSAGE_HEADERS, as the add-in reads it through the property accessor.</summary>
        public string TransportHeaders
        {
            get { return Properties.GetValue(PropertyAccessorClass.TransportHeaders) as string; }
            set { Properties.SetProperty(PropertyAccessorClass.TransportHeaders, value); }
        }
        public Recipients Recipients { get { return RecipientList; } }
        public Attachments Attachments { get { return AttachmentList; } }
        public UserProperties UserProperties { get { return UserPropertyList; } }
        public PropertyAccessor PropertyAccessor { get { return Properties; } }
        public bool Saved { get; private set; }

        /// <summary>
        /// Only sets the Saved flag. The item is not placed in any folder and nothing is written,
        /// whereas Outlook stores the item, putting a new unsent mail into Drafts.
        /// </summary>
        public void Save() { Saved = true; }

        /// <summary>Raises Send; unless cancelled the mail is submitted and moved to the Outbox, and its inspector
        /// closes. False when cancelled.</summary>
        void _MailItem.Send() { Send(); }
        /// <summary>
        /// The bool result exists only in this stub; Outlook's Send returns nothing.
        /// </summary>
        public bool Send()
        {
            if (RaiseSend())
                return false;
            // The mail stays in the Outbox with Submitted set, and Sent and SentOn are left
            // unchanged. Outlook goes on to transmit it and normally files a copy in Sent Items.
            Submitted = true;
            ((FolderClass)Application.GetDefaultFolder(OlDefaultFolders.olFolderOutbox)).Add(this);
            foreach (InspectorClass i in Application.InspectorList.Where(i => i.CurrentItem == this).ToList())
                i.CloseWindow();
            return true;
        }

        /// <summary>A new mail (class IPM.Note) with subject "FW: ...", the body and attachments copied; raises Forward
        /// on this mail with it (null when cancelled).</summary>
        public MailItem Forward()
        {
            // The body is copied as it stands, whereas Outlook puts the original's sender, date,
            // recipients and subject above the forwarded text. The new mail shares the same
            // attachment objects rather than copies of them.
            MailItemClass fw = new MailItemClass(Application);
            fw.m_subject = "FW: " + Subject;
            fw.m_body = Body;
            fw.AttachmentList.List.AddRange(AttachmentList.List);
            return RaiseForward(fw) ? null : fw;
        }
    }

    public class ContactItemClass : ItemClass, ContactItem
    {
        public ContactItemClass(ApplicationClass app) : base(app) { }

        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Suffix { get; set; }
        public string CompanyName { get; set; }
        public string Email1Address { get; set; }
        public string Email2Address { get; set; }
        public string Email3Address { get; set; }
        public string Email1DisplayName { get; set; }
        public string Email2DisplayName { get; set; }
        public string Email3DisplayName { get; set; }
        public string BusinessTelephoneNumber { get; set; }
        public string HomeTelephoneNumber { get; set; }
        public string MobileTelephoneNumber { get; set; }
        public string PagerNumber { get; set; }
        public string RadioTelephoneNumber { get; set; }
        public string BusinessFaxNumber { get; set; }
        public string HomeFaxNumber { get; set; }
        public string OtherFaxNumber { get; set; }
        public string Body { get; set; }

        static string Join(string sep, params string[] parts) { return string.Join(sep, parts.Where(p => !string.IsNullOrEmpty(p))); }
        public string FullName { get { return Join(" ", FirstName, LastName); } }
        public string FullNameAndCompany { get { return Join("\r\n", FullName, CompanyName); } }
        public string LastNameAndFirstName { get { return Join(", ", LastName, FirstName); } }
        public string LastFirstSpaceOnly { get { return Join(" ", LastName, FirstName); } }
        public string LastFirstAndSuffix { get { return Join(" ", LastNameAndFirstName, Suffix); } }
        public string LastFirstSpaceOnlyCompany { get { return Join(" ", LastFirstSpaceOnly, CompanyName); } }
    }

    public class RecipientsClass : Recipients
    {
        readonly ApplicationClass m_app;
        public readonly List<RecipientClass> List = new List<RecipientClass>();
        public RecipientsClass(ApplicationClass app) { m_app = app; }

        public int Count { get { return List.Count; } }
        public Recipient this[object Index] { get { return List[Convert.ToInt32(Index) - 1]; } }
        public Recipient Add(string Name)
        {
            RecipientClass r = new RecipientClass(m_app, Name.Trim(), 1);
            List.Add(r);
            return r;
        }
        public bool ResolveAll() { return List.Aggregate(true, (all, r) => r.Resolve() && all); }

        internal string Names(int type) { return string.Join("; ", List.Where(r => r.Type == type).Select(r => r.Name)); }
        internal void Set(int type, string text)
        {
            List.RemoveAll(r => r.Type == type);
            foreach (string entry in (text ?? "").Split(';'))
                if (entry.Trim().Length > 0)
                    List.Add(new RecipientClass(m_app, entry.Trim(), type));
        }
    }

    /// <summary>Resolves "Name[TYPE:address]", "Name &lt;address&gt;", an address with '@', or a contact's
    /// full name or e-mail address; an unresolved recipient has no address.</summary>
    public class RecipientClass : Recipient, AddressEntry
    {
        readonly ApplicationClass m_app;
        static readonly Regex s_typed = new Regex(@"^(.*?)\s*\[(\w+):(.+)\]$");
        static readonly Regex s_smtp = new Regex(@"^(.*?)\s*<(.+@.+)>$");

        public RecipientClass(ApplicationClass app, string name, int type) { m_app = app; Name = name; Type = type; }
        public string Name { get; private set; }
        public string Address { get; private set; }
        public int Type { get; set; }
        public bool Resolved { get; private set; }
        public AddressEntry AddressEntry { get { return Resolved ? this : null; } }
        string AddressEntry.Type { get { return m_entryType; } }
        string m_entryType;

        /// <summary>
        /// Resolution here uses only the text forms in the class summary and the Email1Address or
        /// FullName of contact items in this store. Outlook resolves against its address books,
        /// including any directory and every contact e-mail field.
        /// </summary>
        public bool Resolve()
        {
            if (Resolved)
                return true;
            Match m = s_typed.Match(Name), s = s_smtp.Match(Name);
            if (m.Success)
                Set(m.Groups[1].Value.Length > 0 ? m.Groups[1].Value : m.Groups[3].Value, m.Groups[2].Value.ToUpperInvariant(), m.Groups[3].Value);
            else if (s.Success)
                Set(s.Groups[1].Value.Length > 0 ? s.Groups[1].Value : s.Groups[2].Value, "SMTP", s.Groups[2].Value);
            else if (Name.Contains("@"))
                Set(Name, "SMTP", Name);
            else
            {
                ContactItemClass c = m_app.AllFolders().SelectMany(f => f.ItemList.List).OfType<ContactItemClass>().FirstOrDefault(i =>
                    string.Equals(i.FullName, Name, StringComparison.OrdinalIgnoreCase) || string.Equals(i.Email1Address, Name, StringComparison.OrdinalIgnoreCase));
                if (c != null && !string.IsNullOrEmpty(c.Email1Address))
                    Set(c.FullName, "SMTP", c.Email1Address);
            }
            return Resolved;
        }

        void Set(string name, string type, string address)
        {
            Name = name; m_entryType = type; Address = address; Resolved = true;
        }
    }

    public class AttachmentsClass : Attachments
    {
        public readonly List<AttachmentClass> List = new List<AttachmentClass>();
        public int Count { get { return List.Count; } }
        public IEnumerator GetEnumerator() { return List.ToList().GetEnumerator(); }

        /// <summary>Source is a file path; its content is taken now, as Outlook copies it into the item.</summary>
        public Attachment Add(object Source, object Type, object Position, object DisplayName)
        {
            // Type, Position and DisplayName are taken as given, but Type and Position have no
            // effect. Outlook uses Type to choose between copying, linking or embedding, and
            // Position to place the attachment in a rich-text body.
            string path = Source.ToString();
            AttachmentClass a = new AttachmentClass(Path.GetFileName(path), DisplayName as string ?? Path.GetFileName(path), File.ReadAllBytes(path));
            List.Add(a);
            return a;
        }
    }

    public class AttachmentClass : Attachment
    {
        readonly byte[] m_data;
        public AttachmentClass(string fileName, string displayName, byte[] data) { FileName = fileName; DisplayName = displayName; m_data = data; }
        public string FileName { get; private set; }
        public string DisplayName { get; private set; }
        public void SaveAsFile(string Path) { File.WriteAllBytes(Path, m_data); }
    }

    public class UserPropertiesClass : UserProperties
    {
        public readonly List<UserPropertyClass> List = new List<UserPropertyClass>();
        public UserProperty Find(string Name, object Custom)
        {
            return List.FirstOrDefault(u => string.Equals(u.Name, Name, StringComparison.OrdinalIgnoreCase));
        }
        /// <summary>
        /// Type, AddToFolderFields and DisplayFormat are ignored, so Value takes any object
        /// afterwards. Outlook creates the property with that type and can also add it as a folder
        /// field.
        /// </summary>
        public UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields, object DisplayFormat)
        {
            UserPropertyClass u = new UserPropertyClass(Name, List);
            List.Add(u);
            return u;
        }
    }

    public class UserPropertyClass : UserProperty
    {
        readonly List<UserPropertyClass> m_owner;
        public UserPropertyClass(string name, List<UserPropertyClass> owner) { Name = name; m_owner = owner; }
        public string Name { get; private set; }
        public object Value { get; set; }
        public void Delete() { m_owner.Remove(this); }
    }

    /// <summary>Properties by schema name; GetProperty of one never set throws, as Outlook does.</summary>
    public class PropertyAccessorClass : PropertyAccessor
    {
        public const string TransportHeaders = "http://schemas.microsoft.com/mapi/proptag/0x007D001E";
        public readonly Dictionary<string, object> Values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        public object GetValue(string name) { object v; return Values.TryGetValue(name, out v) ? v : null; }
        public object GetProperty(string SchemaName)
        {
            if (!Values.ContainsKey(SchemaName))
                throw new COMException("The property \"" + SchemaName + "\" is unknown or cannot be found.");
            return Values[SchemaName];
        }
        public void SetProperty(string SchemaName, object Value) { Values[SchemaName] = Value; }
        public void DeleteProperty(string SchemaName) { Values.Remove(SchemaName); }
    }

    public class SelectionClass : Selection
    {
        readonly List<object> m_list;
        public SelectionClass(IEnumerable<object> items) { m_list = items.ToList(); }
        public int Count { get { return m_list.Count; } }
        public object this[object Index] { get { return m_list[Convert.ToInt32(Index) - 1]; } }
    }

    public class ExplorerClass : Explorer
    {
        public event ExplorerEvents_10_SelectionChangeEventHandler SelectionChange;
        public ExplorerClass(MAPIFolder folder) { CurrentFolder = folder; Selection = new SelectionClass(new object[0]); }
        public Selection Selection { get; private set; }
        public MAPIFolder CurrentFolder { get; private set; }

        /// <summary>Shows folder with items selected and raises SelectionChange.</summary>
        public void Select(MAPIFolder folder, params object[] items)
        {
            CurrentFolder = folder;
            Selection = new SelectionClass(items);
            if (SelectionChange != null)
                SelectionChange();
        }
    }

    public class ExplorersClass : List<ExplorerClass>, Explorers
    {
        /// <summary>
        /// Nothing in the stub raises NewExplorer; adding to this list with List.Add is silent.
        /// Outlook raises the event whenever a new explorer window opens.
        /// </summary>
        public event ExplorersEvents_NewExplorerEventHandler NewExplorer;
        public ExplorerClass Active { get { return Count > 0 ? this[Count - 1] : null; } }
    }

    public class InspectorClass : Inspector
    {
        readonly ApplicationClass m_app;
        public event InspectorEvents_10_CloseEventHandler Close;
        public event InspectorEvents_10_ActivateEventHandler Activate;
        /// <summary>
        /// No code here raises PageChange, unlike Outlook, which raises it when the user switches
        /// pages in the inspector.
        /// </summary>
        public event InspectorEvents_10_PageChangeEventHandler PageChange;

        public InspectorClass(ApplicationClass app, object item) { m_app = app; CurrentItem = item; }
        public object CurrentItem { get; private set; }

        public void RaiseActivate()
        {
            m_app.InspectorList.Remove(this);
            m_app.InspectorList.Insert(m_app.InspectorList.Count, this);
            if (Activate != null)
                Activate();
        }

        /// <summary>Raises Close and takes the window off the application's inspectors.</summary>
        public void CloseWindow()
        {
            if (Close != null)
                Close();
            m_app.InspectorList.Remove(this);
        }
    }

    public class InspectorsClass : List<InspectorClass>, Inspectors
    {
        public event InspectorsEvents_NewInspectorEventHandler NewInspector;
        public InspectorClass Active { get { return Count > 0 ? this[Count - 1] : null; } }
        public new void Add(InspectorClass i)
        {
            base.Add(i);
            if (NewInspector != null)
                NewInspector(i);
        }
    }
}
