// Stand-in for Microsoft.Office.Interop.Outlook: the interfaces and enums the add-in calls (as in the real
// interop, items are interfaces that the add-in casts objects to). Working classes are in OutlookStore.cs.
using System.Collections;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType { olMailItem = 0, olContactItem = 2 }
    public enum OlDefaultFolders { olFolderOutbox = 4, olFolderSentMail = 5, olFolderInbox = 6, olFolderContacts = 10 }
    public enum OlBodyFormat { olFormatUnspecified = 0, olFormatPlain = 1, olFormatHTML = 2, olFormatRichText = 3 }
    public enum OlImportance { olImportanceLow = 0, olImportanceNormal = 1, olImportanceHigh = 2 }
    public enum OlUserPropertyType { olText = 1, olYesNo = 6 }
    public enum OlAttachmentType { olByValue = 1 }

    public delegate void ItemEvents_10_SendEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_BeforeCheckNamesEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_PropertyChangeEventHandler(string Name);
    public delegate void ItemEvents_10_OpenEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_ForwardEventHandler(object Forward, ref bool Cancel);
    public delegate void InspectorEvents_10_CloseEventHandler();
    public delegate void InspectorEvents_10_ActivateEventHandler();
    public delegate void InspectorEvents_10_PageChangeEventHandler(ref string ActivePageName);
    public delegate void InspectorsEvents_NewInspectorEventHandler(Inspector Inspector);
    public delegate void ExplorersEvents_NewExplorerEventHandler(Explorer Explorer);
    public delegate void ExplorerEvents_10_SelectionChangeEventHandler();

    public interface Application
    {
        NameSpace Session { get; }
        string Version { get; }
        Explorers Explorers { get; }
        Inspectors Inspectors { get; }
        Explorer ActiveExplorer();
        Inspector ActiveInspector();
        object CreateItem(OlItemType ItemType);
    }

    public interface NameSpace
    {
        Application Application { get; }
        Folders Folders { get; }
        MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType);
    }

    public interface MAPIFolder
    {
        string Name { get; }
        string EntryID { get; }
        string FullFolderPath { get; }
        OlItemType DefaultItemType { get; }
        Folders Folders { get; }
        Items Items { get; }
    }

    /// <summary>
    /// Only enumeration is offered here. Outlook's Folders also has Count, an Item indexer and Add,
    /// which callers of this interface cannot use.
    /// </summary>
    public interface Folders : IEnumerable { }

    /// <summary>
    /// Only Find and FindNext are offered here. Outlook's Items also has Count, an indexer,
    /// Restrict, Sort, Add and more.
    /// </summary>
    public interface Items
    {
        object Find(string Filter);
        object FindNext();
    }

    public interface ItemEvents_10_Event
    {
        event ItemEvents_10_SendEventHandler Send;
        event ItemEvents_10_BeforeCheckNamesEventHandler BeforeCheckNames;
        event ItemEvents_10_PropertyChangeEventHandler PropertyChange;
        event ItemEvents_10_OpenEventHandler Open;
        event ItemEvents_10_ForwardEventHandler Forward;
    }

    public interface _MailItem
    {
        string Subject { get; set; }
        string Body { get; set; }
        string To { get; set; }
        string CC { get; set; }
        string BCC { get; set; }
        string SenderName { get; }
        string SenderEmailAddress { get; }
        string SenderEmailType { get; }
        string MessageClass { get; set; }
        System.DateTime SentOn { get; }
        bool Sent { get; }
        bool UnRead { get; set; }
        bool Submitted { get; }
        OlBodyFormat BodyFormat { get; set; }
        OlImportance Importance { get; set; }
        Recipients Recipients { get; }
        Attachments Attachments { get; }
        UserProperties UserProperties { get; }
        PropertyAccessor PropertyAccessor { get; }
        void Save();
        void Send();
        void Display(object Modal = null);
    }

    public interface MailItem : _MailItem, ItemEvents_10_Event { }

    public interface ContactItem : ItemEvents_10_Event
    {
        string FullName { get; }
        string FullNameAndCompany { get; }
        string LastNameAndFirstName { get; }
        string LastFirstSpaceOnly { get; }
        string LastFirstAndSuffix { get; }
        string LastFirstSpaceOnlyCompany { get; }
        string MobileTelephoneNumber { get; }
        string PagerNumber { get; }
        string RadioTelephoneNumber { get; }
        string BusinessFaxNumber { get; }
        string HomeFaxNumber { get; }
        string OtherFaxNumber { get; }
    }

    public interface ExchangeUser { string Name { get; } string MobileTelephoneNumber { get; } }

    public interface Recipients
    {
        int Count { get; }
        Recipient this[object Index] { get; }
        Recipient Add(string Name);
        bool ResolveAll();
    }

    public interface Recipient
    {
        string Name { get; }
        string Address { get; }
        int Type { get; set; }
        bool Resolved { get; }
        AddressEntry AddressEntry { get; }
    }

    public interface AddressEntry { string Name { get; } string Address { get; } string Type { get; } }

    public interface Attachments : IEnumerable
    {
        int Count { get; }
        Attachment Add(object Source, object Type, object Position, object DisplayName);
    }

    public interface Attachment { string FileName { get; } string DisplayName { get; } void SaveAsFile(string Path); }

    public interface UserProperties
    {
        UserProperty Find(string Name, object Custom);
        UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields, object DisplayFormat);
    }

    public interface UserProperty { object Value { get; set; } void Delete(); }

    public interface PropertyAccessor { object GetProperty(string SchemaName); void SetProperty(string SchemaName, object Value); void DeleteProperty(string SchemaName); }

    public interface Selection { int Count { get; } object this[object Index] { get; } }

    public interface ExplorerEvents_10_Event { event ExplorerEvents_10_SelectionChangeEventHandler SelectionChange; }
    public interface Explorer : ExplorerEvents_10_Event { Selection Selection { get; } MAPIFolder CurrentFolder { get; } }
    public interface ExplorersEvents_Event { event ExplorersEvents_NewExplorerEventHandler NewExplorer; }
    /// <summary>
    /// No members beyond the NewExplorer event. Outlook's Explorers also has Count, Item and Add
    /// for opening a new explorer window.
    /// </summary>
    public interface Explorers : ExplorersEvents_Event { }

    public interface InspectorEvents_10_Event
    {
        event InspectorEvents_10_CloseEventHandler Close;
        event InspectorEvents_10_ActivateEventHandler Activate;
        event InspectorEvents_10_PageChangeEventHandler PageChange;
    }
    public interface Inspector : InspectorEvents_10_Event { object CurrentItem { get; } }
    public interface InspectorsEvents_Event { event InspectorsEvents_NewInspectorEventHandler NewInspector; }
    /// <summary>
    /// No members beyond the NewInspector event. Outlook's Inspectors also has Count, Item and Add.
    /// </summary>
    public interface Inspectors : InspectorsEvents_Event { }
}
