/*
 * Keeps the Outlook add-in's settings in one lazily loaded, process-wide instance backed by the
 * Windows registry. Most typed properties go through a private two-argument indexer. It runs Load
 * on the first read, caches each value in a dictionary and falls back to a per-property default.
 * The one-argument indexer writes into that cache and raises change events once loading has
 * finished. Load pulls server, voice, fax and address-extension values from shared client keys
 * (HKCU before HKLM), then the column and folder lists from the add-in key. Save raises
 * SettingsSaving, whose handler mirrors some values into the shared keys, and then writes the
 * whole cache as strings to the HKCU add-in key.
 */
using System;
using System.Linq;
using System.Configuration;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Diagnostics;
using Microsoft.Win32;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.Specialized;
using NSpring.Logging;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace BrareMex.Client.OutlookAddin
{

    #region Settings

    /// <summary>
    /// i have changed this class to cope with the fact that .xml.config files are
    /// not supported in office 2013
    /// the registry keys are built this way
    /// 'HKCU\Software\foam*client\outlook\addin' - Key  for the current user - if it does not exist use local machine
    /// 'HKLM\Software\foam*client\outlook\addin' - Key  for the addin software choice
    ///                                          -> it is shared for all versions of office installed
    ///                                          -> foam *client 2010/2013 use the common key
    /// 'HKLM\Software\foam*client\program'       - Key  shared by all products -> foam*client 2010/2013/fomsrv/...
    ///                                          this key is filled on installation of the software and updates
    /// 
    /// the above description for the Software\\ is for normal 32bit windows and 32bit office
    /// for other systems (e.g. 64bit windows/office, wow64 ) replace 'Software\' with 'Software\Wow6432Node\' and 
    /// 'HKEY_LOCAL_MACHINE\Software\' with 'HKEY_LOCAL_MACHINE\Software\Wow6432Node\'
    /// </summary>
    internal sealed class Settings
    {
        // HKCL paths
        // partial location of the foam software choice for outlook (addin)
        // this registry key is shared by all versions of office installed - foam*client 2010/2013
        private const string sHkcuKeyClientOutlAddin = "Software\\Priroza\\fomclient\\outlook\\addin"; 
        // this key is filled with content by the outlook addin if it does not exist, 
        // but all versions of the addin will read it and overtake the settings from it
        // partial location of the foam software choice for outlook (addin)
        // this registry key is shared by all versions of office installed
        private const string sHklmKeyClientOutlAddin = "Software\\Priroza\\fomclient\\outlook\\addin"; 
        // partial location of the foam software choice for outlook (addin) for 64bit-wow software
        private const string sHklmKeyWow64ClientOutlAddin = "Software\\Wow6432Node\\Priroza\\fomclient\\outlook\\addin"; 
        // partial location of the fomclient software path in h-keys
        // this key is filled by the installer on systems with fomclient, fomsrv and foam*client 2010/2013
        // this registry key is shared by all versions of office installed (2010/2013) + fomclient
        // but is filled only on systems with fomclient (or fomsrv) installed
        private const string sHkcuKeyClientProgram = @"HKEY_CURRENT_USER\Software\Priroza\fomclient\program"; 
        // partial location of the fomclient software path in h-keys
        // this key is filled by the installer on systems with fomclient installed
        private const string sHkcuKeyClient = @"HKEY_CURRENT_USER\Software\Priroza\fomclient"; 
        // location of the address extension key
        private const string sHkcuAddrExt = @"Software\Priroza\AddrExt"; 
        // location of the sms/fax incoming key - just for reading some addrext settings
        private const string sHkcuFaxclient = @"Software\Priroza\FaxClient"; 



        // Singleton member variable to store the only Instance for this programm
        private static Settings defaultInstance = new Settings();
        /// <summary>
        /// Cache flag for Is64Bit, set on the first read so the pointer size is measured only once
        /// per process. bIs64Bit stays false when the measured size is neither 4 nor 8.
        /// </summary>
        private static bool bIs64Initialized = false;
        private static bool bIs64Bit = false;


        private string m_sUserName;
        /// <summary>
        /// Set only when a username value was found in one of the client keys. While it stays
        /// false, every UserName read recomputes the name from the environment and the registry.
        /// </summary>
        private bool m_bAllreadyGotUserName = false;
        /// <summary>
        /// m_bLoaded marks a finished Load and gates the change events in the setter. m_bLoading
        /// stops the getter indexer from calling Load again while Load reads properties through it.
        /// A failed Load or Save clears m_bLoaded, so the next property read triggers a fresh Load.
        /// </summary>
        private bool m_bLoaded;
        private bool m_bLoading;

        /// <summary>
        /// Cache of every setting read or written, keyed by the property name, which is also the
        /// registry value name. A null entry means the HKCU add-in key lacked the value, so the
        /// getter answers with the caller's default; Save deletes such values and writes all the
        /// others. Entries are never removed, so the cache only grows.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, object> m_dicSettings = new System.Collections.Generic.Dictionary<string, object>();

        

        /// <summary>
        /// Global key for the foamclient program settings.
        /// the full path to the key is 'HKLM\Software\foam*client\program' - Key
        /// </summary>
        private string sHklmKeyClientProgram = @"HKEY_LOCAL_MACHINE\Software\Priroza\fomclient\program";

       /// <summary>
       /// Specialization for Global keypath for foamclient settings.
       /// the full path to the key is 'HKLM\Software\foam*client' 
       /// </summary>
        private string sHklmKeyClient = @"HKEY_LOCAL_MACHINE\Software\Priroza\fomclient";

        /// <summary>
        /// Path relative to HKLM, opened with LocalMachine.OpenSubKey. ReadFaxSettings and the
        /// saving handler replace it with the Wow6432Node form when Is64Bit is true, and the
        /// replacement stays for the rest of the instance's life.
        /// </summary>
        private string sHklmAddrExt = @"Software\Priroza\AddrExt";
        
        /// <summary>
        /// Location of the sms/fax incoming key - just for reading some addrext settings
        /// </summary>
        private string sHklmFaxclient = @"Software\Priroza\FaxClient";


        /// <summary>
        /// Returns the single instance built by the static field initializer. Nothing is read from
        /// the registry until the first property read through the getter indexer, which then runs
        /// Load.
        /// </summary>
        internal static Settings Default
        {
            get
            {

                return defaultInstance;
            }
        }


        /// <summary>
        /// Getters follow one pattern: the two-argument indexer returns the cached or registry
        /// value, or the default given here, and System.Convert turns it into the property type.
        /// Save stores everything as strings, so, for example, a stored "12" comes back through
        /// Convert.ToInt32 as 12. Setters only update the cache through the one-argument indexer;
        /// nothing reaches the registry until Save.
        /// </summary>
        internal string OutlookCaption
        {
            get
            {
                return System.Convert.ToString(this["OutlookCaption", "BrareMex Client"]);
            }
            set
            {
                this["OutlookCaption"] = value;
            }
        }
        /// <summary>
        /// For bool settings, LoadSimple has already mapped a stored "1" or "0" to true or false,
        /// because Convert.ToBoolean accepts only "True" and "False" text. Any other stored text
        /// yields the default passed here.
        /// </summary>
        internal bool ExplorerTbPositionWasSaved
        {
            get
            {
                return System.Convert.ToBoolean(this["ExplorerTbPositionWasSaved", false]);
            }
            set
            {
                this["ExplorerTbPositionWasSaved"] = value;
            }
        }
        /// <summary>
        /// Int settings usually arrive as strings such as "12" and are parsed here. Text that is
        /// not a number makes Convert.ToInt32 throw out of the getter.
        /// </summary>
        internal int ExplorerTbRowIndex
        {
            get
            {
                return System.Convert.ToInt32(this["ExplorerTbRowIndex", 0]);
            }
            set
            {
                this["ExplorerTbRowIndex"] = value;
            }
        }
        internal int ExplorerTbWidth
        {
            get
            {
                return System.Convert.ToInt32(this["ExplorerTbWidth", 0]);
            }
            set
            {
                this["ExplorerTbWidth"] = value;
            }
        }
        internal int ExplorerTbLeft
        {
            get
            {
                return System.Convert.ToInt32(this["ExplorerTbLeft", 0]);
            }
            set
            {
                this["ExplorerTbLeft"] = value;
            }
        }
        /// <summary>
        /// The Explorer and Inspector toolbar geometry values are not touched by Load. They are
        /// read lazily from the add-in key on first access and written back by Save like any other
        /// cached entry.
        /// </summary>
        internal int ExplorerTbTop
        {
            get
            {
                return System.Convert.ToInt32(this["ExplorerTbTop", 0]);
            }
            set
            {
                this["ExplorerTbTop"] = value;
            }
        }
        internal int ExplorerTbHeight
        {
            get
            {
                return System.Convert.ToInt32(this["ExplorerTbHeight", 0]);
            }
            set
            {
                this["ExplorerTbHeight"] = value;
            }
        }
        internal bool ExplorerTbVisible
        {
            get
            {
                return System.Convert.ToBoolean(this["ExplorerTbVisible", true]);
            }
            set
            {
                this["ExplorerTbVisible"] = value;
            }
        }
        internal bool FaxOptionsVisible
        {
            get
            {
                return System.Convert.ToBoolean(this["FaxOptionsVisible", true]);
            }
            set
            {
                this["FaxOptionsVisible"] = value;
            }
        }
        internal bool VoiceVisible
        {
            get
            {
                return System.Convert.ToBoolean(this["VoiceVisible", true]);
            }
            set
            {
                this["VoiceVisible"] = value;
            }
        }
        internal bool FaxAddrExtVisible
        {
            get
            {
                return System.Convert.ToBoolean(this["FaxAddrExtVisible", true]);
            }
            set
            {
                this["FaxAddrExtVisible"] = value;
            }
        }
        internal bool SmsAddrExtVisible
        {
            get
            {
                return System.Convert.ToBoolean(this["SmsAddrExtVisible", true]);
            }
            set
            {
                this["SmsAddrExtVisible"] = value;
            }
        }
        internal bool GeneralSettingsVisible
        {
            get
            {
                return System.Convert.ToBoolean(this["GeneralSettingsVisible", true]);
            }
            set
            {
                this["GeneralSettingsVisible"] = value;
            }
        }
        internal bool SettingsVisible
        {
            get
            {
                return System.Convert.ToBoolean(this["SettingsVisible", true]);
            }
            set
            {
                this["SettingsVisible"] = value;
            }
        }
        /// <summary>
        /// Accepts both the enumeration member name and the digit forms "0" to "6". Save writes the
        /// member name, because an MsoBarPosition is stored through ToString. Any other text falls
        /// through the switch and leaves msoBarTop.
        /// </summary>
        internal Microsoft.Office.Core.MsoBarPosition ExplorerTbPosition
        {
            get
            {
                Microsoft.Office.Core.MsoBarPosition position = Microsoft.Office.Core.MsoBarPosition.msoBarTop;
                // Example: a stored "3" or "msoBarBottom" selects msoBarBottom, while "msoBarTop "
                // with a trailing space matches no case and also ends as msoBarTop. Before Save,
                // the cache may hold the enum value itself, and its ToString yields the member
                // name, so the same cases match.
                switch (this["ExplorerTbPosition", "msoBarTop"].ToString())
                {
                    case "0":
                    case "msoBarLeft":
                        position = Microsoft.Office.Core.MsoBarPosition.msoBarLeft;
                        break;
                    case "1":
                    case "msoBarTop":
                        position = Microsoft.Office.Core.MsoBarPosition.msoBarTop;
                        break;
                    case "2":
                    case "msoBarRight":
                        position = Microsoft.Office.Core.MsoBarPosition.msoBarRight;
                        break;
                    case "3":
                    case "msoBarBottom":
                        position = Microsoft.Office.Core.MsoBarPosition.msoBarBottom;
                        break;
                    case "4":
                    case "msoBarFloating":
                        position = Microsoft.Office.Core.MsoBarPosition.msoBarFloating;
                        break;
                    case "5":
                    case "msoBarPopup":
                        position = Microsoft.Office.Core.MsoBarPosition.msoBarPopup;
                        break;
                    case "6":
                    case "msoBarMenuBar":
                        position = Microsoft.Office.Core.MsoBarPosition.msoBarMenuBar;
                        break;
                } // switch (this["ExplorerTbPosition", "msoBarTop"].ToString())
                return position;
            }
            set
            {
                this["ExplorerTbPosition"] = value;
            }
        } // internal Microsoft.Office.Core.MsoBarPosition ExplorerTbPosition { ... 
        internal bool InspectorTbPositionWasSaved
        {
            get
            {
                return System.Convert.ToBoolean(this["InspectorTbPositionWasSaved", false]);
            }
            set
            {
                this["InspectorTbPositionWasSaved"] = value;
            }
        }
        internal int InspectorTbRowIndex
        {
            get
            {
                return System.Convert.ToInt32(this["InspectorTbRowIndex", 0]);
            }
            set
            {
                this["InspectorTbRowIndex"] = value;
            }
        }
        internal int InspectorTbWidth
        {
            get
            {
                return System.Convert.ToInt32(this["InspectorTbWidth", 0]);
            }
            set
            {
                this["InspectorTbWidth"] = value;
            }
        }
        internal int InspectorTbLeft
        {
            get
            {
                return System.Convert.ToInt32(this["InspectorTbLeft", 0]);
            }
            set
            {
                this["InspectorTbLeft"] = value;
            }
        }
        internal int InspectorTbTop
        {
            get
            {
                return System.Convert.ToInt32(this["InspectorTbTop", 0]);
            }
            set
            {
                this["InspectorTbTop"] = value;
            }
        }
        internal int InspectorTbHeight
        {
            get
            {
                return System.Convert.ToInt32(this["InspectorTbHeight", 0]);
            }
            set
            {
                this["InspectorTbHeight"] = value;
            }
        }

        /// <summary>
        /// Unlike ExplorerTbPosition, this uses Enum.Parse. It accepts a member name or any numeric
        /// string, including numbers outside the defined members, and it throws ArgumentException
        /// for unknown text instead of falling back to msoBarTop.
        /// </summary>
        internal Microsoft.Office.Core.MsoBarPosition InspectorTbPosition
        {
            get
            {
                return (Microsoft.Office.Core.MsoBarPosition)System.Enum.Parse(typeof(Microsoft.Office.Core.MsoBarPosition), this["InspectorTbPosition", "msoBarTop"].ToString());
            }
            set
            {
                this["InspectorTbPosition"] = value;
            }
        }
        internal bool SavePositions
        {
            get
            {
                return System.Convert.ToBoolean(this["SavePositions", true]);
            }
            set
            {
                this["SavePositions"] = value;
            }
        }
        internal int SettingsTop
        {
            get
            {
                return System.Convert.ToInt32(this["SettingsTop", 200]);
            }
            set
            {
                this["SettingsTop"] = value;
            }
        }
        internal bool HideBuiltInDialButtons
        {
            get
            {
                return System.Convert.ToBoolean(this["HideBuiltInDialButtons", false]);
            }
            set
            {
                this["HideBuiltInDialButtons"] = value;
            }
        }
        internal int SettingsLeft
        {
            get
            {
                return System.Convert.ToInt32(this["SettingsLeft", 200]);
            }
            set
            {
                this["SettingsLeft"] = value;
            }
        }
        /// <summary>
        /// Whatever the add-in key holds for this value is overwritten by every Load. Load takes
        /// numgrabmaxlen from the shared program key (HKCU first, then HKLM) or falls back to 20.
        /// The saving handler writes the value back to the HKCU program key.
        /// </summary>
        internal int NumbersMaxLen
        {
            get
            {
                return System.Convert.ToInt32(this["NumbersMaxLen", 20]);
            }
            set
            {
                this["NumbersMaxLen"] = value;
            }
        }
        /// <summary>
        /// Same handling as NumbersMaxLen: Load replaces it with numgrabminlen from the program key
        /// or with 6. The saving handler copies it back to the HKCU program key as a string.
        /// </summary>
        internal int NumbersMinLen
        {
            get
            {
                return System.Convert.ToInt32(this["NumbersMinLen", 6]);
            }
            set
            {
                this["NumbersMinLen"] = value;
            }
        }
        internal int OpenJournalMode
        {
            get
            {
                return System.Convert.ToInt32(this["OpenJournalMode", 0]);
            }
            set
            {
                this["OpenJournalMode"] = value;
            }
        }
        /// <summary>
        /// Together with OpenContacts, this decides whether the saving handler writes
        /// notifyincomingoutlook as "1" to the HKCU program key.
        /// </summary>
        internal bool CreateJournalEntries
        {
            get
            {
                return System.Convert.ToBoolean(this["CreateJournalEntries", true]);
            }
            set
            {
                this["CreateJournalEntries"] = value;
            }
        }
        internal string VoicePrefix
        {
            get
            {
                return System.Convert.ToString(this["VoicePrefix", ""]);
            }
            set
            {
                this["VoicePrefix"] = value;
            }
        }
        internal int VoicePrefixCut
        {
            get
            {
                return System.Convert.ToInt32(this["VoicePrefixCut", 0]);
            }
            set
            {
                this["VoicePrefixCut"] = value;
            }
        }
        internal bool OpenJournalEntry
        {
            get
            {
                return System.Convert.ToBoolean(this["OpenJournalEntry", false]);
            }
            set
            {
                this["OpenJournalEntry"] = value;
            }
        }
        internal bool OpenContacts
        {
            get
            {
                return System.Convert.ToBoolean(this["OpenContacts", false]);
            }
            set
            {
                this["OpenContacts"] = value;
            }
        }
        internal int OpenContactsMode
        {
            get
            {
                return System.Convert.ToInt32(this["OpenContactsMode", 0]);
            }
            set
            {
                this["OpenContactsMode"] = value;
            }
        }
        internal bool FindEmailInContactEnabled
        {
            get
            {
                return System.Convert.ToBoolean(this["FindEmailInContactEnabled", true]);
            }
            set
            {
                this["FindEmailInContactEnabled"] = value;
            }
        }
        /// <summary>
        /// Collection getters build their default list first and pass it to the indexer. A
        /// StringCollection in the cache, which is what Load and the setter store, is returned as
        /// it is. A comma-separated string, which is what LoadSimple returns from the registry, is
        /// split and appended after the built-in entries rather than replacing them.
        /// </summary>
        internal System.Collections.Specialized.StringCollection FindEmailInContactColumns
        {
            get
            {
                System.Collections.Specialized.StringCollection scoll = new System.Collections.Specialized.StringCollection();

                scoll.Add("Email1Address");
                scoll.Add("Email2Address");
                scoll.Add("Email3Address");
                scoll.Add("Email1DisplayName");
                scoll.Add("Email2DisplayName");
                scoll.Add("Email3DisplayName");
                scoll.Add("FullName");
                scoll.Add("FirstName");
                scoll.Add("LastName");
                scoll.Add("LastNameAndFirstName");
                scoll.Add("NickName");

                scoll.Add("User1");
                scoll.Add("User2");
                scoll.Add("User3");
                scoll.Add("User4");

                // If the HKCU add-in key exists without this value, the cache holds null and this
                // freshly built list comes back. If the value came through an HKLM GetValue
                // default, that list object itself is cached, and later reads return that one
                // instance.
                object otcoll = this["FindEmailInContactColumns", scoll];
                if (otcoll is System.Collections.Specialized.StringCollection)
                {
                    return (otcoll as System.Collections.Specialized.StringCollection);
                }
                else if (otcoll is string)
                {
                    // Example: a stored "User5,,User6" adds User5 and User6 after the fifteen
                    // defaults, giving seventeen entries. RemoveEmptyEntries drops the empty piece
                    // between the two commas.
                    scoll.AddRange((otcoll as string).Split(new char[] {','}, System.StringSplitOptions.RemoveEmptyEntries));
                    return scoll;
                }
                // Reached for any other cached type. The indexer returns the same object again,
                // and the cast succeeds only for a StringCollection.
                return (System.Collections.Specialized.StringCollection)this["FindEmailInContactColumns", scoll];
            }
            set
            {
                this["FindEmailInContactColumns"] = value;
            }
        }
        internal bool FindEmailInAddrBookEnabled
        {
            get
            {
                return System.Convert.ToBoolean(this["FindEmailInAddrBookEnabled", true]);
            }
            set
            {
                this["FindEmailInAddrBookEnabled"] = value;
            }
        }
        /// <summary>
        /// Same pattern as FindEmailInContactColumns, with seven address-book defaults. When an
        /// add-in key exists, Load replaces the cache with either the stored list or
        /// FindEmailInAddrBookDefaultColumns, which names the same seven fields.
        /// </summary>
        internal System.Collections.Specialized.StringCollection FindEmailInAddrBookColumns
        {
            get
            {
                System.Collections.Specialized.StringCollection scoll = new System.Collections.Specialized.StringCollection();

                scoll.Add("Address");
                scoll.Add("PrimarySmtpAddress");
                scoll.Add("MobileTelephoneNumber");
                scoll.Add("BusinessTelephoneNumber");
                scoll.Add("Name");
                scoll.Add("FirstName");
                scoll.Add("LastName");

                object otcoll = this["FindEmailInAddrBookColumns", scoll];
                if (otcoll is System.Collections.Specialized.StringCollection)
                {
                    return (otcoll as System.Collections.Specialized.StringCollection);
                }
                else if (otcoll is string)
                {
                    scoll.AddRange((otcoll as string).Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries));
                    return scoll;
                }
                return (System.Collections.Specialized.StringCollection)this["FindEmailInAddrBookColumns", scoll];
            }
            set
            {
                this["FindEmailInAddrBookColumns"] = value;
            }
        }
        internal bool FindNumberInAddrBookEnabled
        {
            get
            {
                return System.Convert.ToBoolean(this["FindNumberInAddrBookEnabled", true]);
            }
            set
            {
                this["FindNumberInAddrBookEnabled"] = value;
            }
        }
        internal System.Collections.Specialized.StringCollection FindNumberInAddrBookColumns
        {
            get
            {
                System.Collections.Specialized.StringCollection scoll = new System.Collections.Specialized.StringCollection();

                scoll.Add("MobileTelephoneNumber");
                scoll.Add("BusinessTelephoneNumber");

                object otcoll = this["FindNumberInAddrBookColumns", scoll];
                if (otcoll is System.Collections.Specialized.StringCollection)
                {
                    return (otcoll as System.Collections.Specialized.StringCollection);
                }
                else if (otcoll is string)
                {
                    scoll.AddRange((otcoll as string).Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries));
                    return scoll;
                }
                return (System.Collections.Specialized.StringCollection)this["FindNumberInAddrBookColumns", scoll];
            }
            set
            {
                this["FindNumberInAddrBookColumns"] = value;
            }
        }
        /// <summary>
        /// Builds a fresh list on every read and bypasses the cache. Load uses it when the add-in
        /// key has no FindEmailInAddrBookColumns value. Callers may modify the returned collection
        /// without touching stored settings.
        /// </summary>
        internal System.Collections.Specialized.StringCollection FindEmailInAddrBookDefaultColumns
        {
            get
            {
                System.Collections.Specialized.StringCollection scoll = new System.Collections.Specialized.StringCollection();

                scoll.Add("Address");
                scoll.Add("PrimarySmtpAddress");
                scoll.Add("MobileTelephoneNumber");
                scoll.Add("BusinessTelephoneNumber");
                scoll.Add("Name");
                scoll.Add("FirstName");
                scoll.Add("LastName");
                return scoll;
            }
        }
        /// <summary>
        /// Two-entry default for FindNumberInAddrBookColumns, built anew on each read like the
        /// other default-column lists.
        /// </summary>
        internal System.Collections.Specialized.StringCollection FindNumberInAddrBookDefaultColumns
        {
            get
            {
                System.Collections.Specialized.StringCollection scoll = new System.Collections.Specialized.StringCollection();

                scoll.Add("MobileTelephoneNumber");
                scoll.Add("BusinessTelephoneNumber");
                return scoll;
            }
        }
        internal bool UseSimpleNumberComparison
        {
            get
            {
                return System.Convert.ToBoolean(this["UseSimpleNumberComparison", true]);
            }
            set
            {
                this["UseSimpleNumberComparison"] = value;
            }
        }
        /// <summary>
        /// Has no built-in folders. An absent value yields an empty collection, and a stored string
        /// is split with empty pieces dropped, so "" also yields an empty collection.
        /// </summary>
        internal System.Collections.Specialized.StringCollection FindEmailContactFolders
        {
            get
            {
                System.Collections.Specialized.StringCollection scoll = new System.Collections.Specialized.StringCollection();
                object otcoll = this["FindEmailContactFolders", scoll];
                if (otcoll is System.Collections.Specialized.StringCollection)
                {
                    return (otcoll as System.Collections.Specialized.StringCollection);
                }
                else if (otcoll is string)
                {
                    scoll.AddRange((otcoll as string).Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries));
                    return scoll;
                }
                return (System.Collections.Specialized.StringCollection)this["FindEmailContactFolders", scoll];
            }
            set
            {
                this["FindEmailContactFolders"] = value;
            }
        }

        internal System.Collections.Specialized.StringCollection FindNumberContactFolders
        {
            get
            {
                System.Collections.Specialized.StringCollection scoll = new System.Collections.Specialized.StringCollection();
                object otcoll = this["FindNumberContactFolders", scoll];
                if (otcoll is System.Collections.Specialized.StringCollection)
                {
                    return (otcoll as System.Collections.Specialized.StringCollection);
                }
                else if (otcoll is string)
                {
                    scoll.AddRange((otcoll as string).Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries));
                    return scoll;
                }
                return (System.Collections.Specialized.StringCollection)this["FindNumberContactFolders", scoll];
            }
            set
            {
                this["FindNumberContactFolders"] = value;
            }
        }
        /// <summary>
        /// Load does not touch this list. It is read lazily through the indexer, and as long as the
        /// cache holds the raw registry string, that string is split again on every read.
        /// </summary>
        internal System.Collections.Specialized.StringCollection NumberCacheContactFolders
        {
            get
            {
                System.Collections.Specialized.StringCollection scoll = new System.Collections.Specialized.StringCollection();
                object otcoll = this["NumberCacheContactFolders", scoll];
                if (otcoll is System.Collections.Specialized.StringCollection)
                {
                    return (otcoll as System.Collections.Specialized.StringCollection);
                }
                else if (otcoll is string)
                {
                    scoll.AddRange((otcoll as string).Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries));
                    return scoll;
                }
                return (System.Collections.Specialized.StringCollection)this["NumberCacheContactFolders", scoll];
            }
            set
            {
                this["NumberCacheContactFolders"] = value;
            }
        }
        /// <summary>
        /// ReadVoxSettings fills this from the client key's voicebox value. Like the other Vox and
        /// Fmsrv strings, it defaults to an empty string when neither the add-in key nor the client
        /// keys hold it.
        /// </summary>
        internal string VoxNumber
        {
            get
            {
                return System.Convert.ToString(this["VoxNumber", ""]);
            }
            set
            {
                this["VoxNumber"] = value;
            }
        }
        internal string VoxToMyPhone
        {
            get
            {
                return System.Convert.ToString(this["VoxToMyPhone", ""]);
            }
            set
            {
                this["VoxToMyPhone"] = value;
            }
        }
        /// <summary>
        /// ReadVoxSettings assigns an empty collection and then calls Add on the result of this
        /// getter. That works because a cached StringCollection is returned itself, so the
        /// additions land in the stored list.
        /// </summary>
        internal System.Collections.Specialized.StringCollection VoxAllowed
        {
            get
            {
                System.Collections.Specialized.StringCollection scoll = new System.Collections.Specialized.StringCollection();
                object otcoll = this["VoxAllowed", scoll];
                if (otcoll is System.Collections.Specialized.StringCollection)
                {
                    return (otcoll as System.Collections.Specialized.StringCollection);
                }
                else if (otcoll is string)
                {
                    scoll.AddRange((otcoll as string).Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries));
                    return scoll;
                }
                return (System.Collections.Specialized.StringCollection)this["VoxAllowed", scoll];
            }

            set
            {
                this["VoxAllowed"] = value;
            }
        }
        internal string VoxLanguage
        {
            get
            {
                return System.Convert.ToString(this["VoxLanguage", ""]);
            }
            set
            {
                this["VoxLanguage"] = value;
            }
        }
        internal string VoxProject
        {
            get
            {
                return System.Convert.ToString(this["VoxProject", ""]);
            }
            set
            {
                this["VoxProject"] = value;
            }
        }
        internal string VoxPin
        {
            get
            {
                return System.Convert.ToString(this["VoxPin", ""]);
            }
            set
            {
                this["VoxPin"] = value;
            }
        }
        internal string VoxEnableCalendarReporting
        {
            get
            {
                return System.Convert.ToString(this["VoxEnableCalendarReporting", ""]);
            }
            set
            {
                this["VoxEnableCalendarReporting"] = value;
            }
        }
        internal string VoxMwiMode
        {
            get
            {
                return System.Convert.ToString(this["VoxMwiMode", ""]);
            }
            set
            {
                this["VoxMwiMode"] = value;
            }
        }
        internal string VoxToMyPhoneMsn
        {
            get
            {
                return System.Convert.ToString(this["VoxToMyPhoneMsn", ""]);
            }
            set
            {
                this["VoxToMyPhoneMsn"] = value;
            }
        }
        internal string VoxMwi
        {
            get
            {
                return System.Convert.ToString(this["VoxMwi", ""]);
            }
            set
            {
                this["VoxMwi"] = value;
            }
        }
        /// <summary>
        /// Load and both Read methods read this through the indexer to decide whether fmsname must
        /// be fetched. A non-empty value saved in the add-in key therefore takes precedence over
        /// the client keys.
        /// </summary>
        internal string FmsrvServer
        {
            get
            {
                return System.Convert.ToString(this["FmsrvServer", ""]);
            }
            set
            {
                this["FmsrvServer"] = value;
            }
        }
        /// <summary>
        /// Defaults to the string "3216". Because that default is non-empty, Load and the Read
        /// methods only look up fmsport when the add-in key holds an empty string for it.
        /// </summary>
        internal string FmsrvPort
        {
            get
            {
                return System.Convert.ToString(this["FmsrvPort", "3216"]);
            }
            set
            {
                this["FmsrvPort"] = value;
            }
        }
        internal string FmsrvCfgSet
        {
            get
            {
                return System.Convert.ToString(this["FmsrvCfgSet", ""]);
            }
            set
            {
                this["FmsrvCfgSet"] = value;
            }
        }
        internal string FmsrvInfoComp
        {
            get
            {
                return System.Convert.ToString(this["FmsrvInfoComp", ""]);
            }
            set
            {
                this["FmsrvInfoComp"] = value;
            }
        }
        internal string FmsrvVoiceGwComp
        {
            get
            {
                return System.Convert.ToString(this["FmsrvVoiceGwComp", ""]);
            }
            set
            {
                this["FmsrvVoiceGwComp"] = value;
            }
        }
        internal string FmsrvVoiceComp
        {
            get
            {
                return System.Convert.ToString(this["FmsrvVoiceComp", ""]);
            }
            set
            {
                this["FmsrvVoiceComp"] = value;
            }
        }
        internal string VoxPhoneNumber
        {
            get
            {
                return System.Convert.ToString(this["VoxPhoneNumber", ""]);
            }
            set
            {
                this["VoxPhoneNumber"] = value;
            }
        }
        internal string FaxNumber
        {
            get
            {
                return System.Convert.ToString(this["FaxNumber", ""]);
            }
            set
            {
                this["FaxNumber"] = value;
            }
        }
        internal bool FaxPreviewBeforeSend
        {
            get
            {
                return System.Convert.ToBoolean(this["FaxPreviewBeforeSend", false]);
            }
            set
            {
                this["FaxPreviewBeforeSend"] = value;
            }
        }
        internal string SmsNumber
        {
            get
            {
                return System.Convert.ToString(this["SmsNumber", ""]);
            }
            set
            {
                this["SmsNumber"] = value;
            }
        }
        /// <summary>
        /// The default is the string "1", which Convert.ToInt32 parses to 1. ReadVoxSettings stores
        /// an int here and falls back to 1 when smsmaxparts is not a number.
        /// </summary>
        internal int SmsMaxParts
        {
            get
            {
                return System.Convert.ToInt32(this["SmsMaxParts", "1"]);
            }
            set
            {
                this["SmsMaxParts"] = value;
            }
        }
        internal string UserId
        {
            get
            {
                return System.Convert.ToString(this["UserId", ""]);
            }
            set
            {
                this["UserId"] = value;
            }
        }
        internal string VoxLogCall
        {
            get
            {
                return System.Convert.ToString(this["VoxLogCall", ""]);
            }
            set
            {
                this["VoxLogCall"] = value;
            }
        }
        internal string VoxCallerNumberReporting
        {
            get
            {
                return System.Convert.ToString(this["VoxCallerNumberReporting", ""]);
            }
            set
            {
                this["VoxCallerNumberReporting"] = value;
            }
        }
        /// <summary>
        /// ReadFaxSettings loads the four prefix and postfix strings from the address extension
        /// key. The saving handler writes them back there under the value names FaxPrefix,
        /// FaxPostfix, SmsPrefix and SmsPostfix.
        /// </summary>
        internal string AddrExtFaxPrefix
        {
            get
            {
                return System.Convert.ToString(this["AddrExtFaxPrefix", "[FAX:"]);
            }
            set
            {
                this["AddrExtFaxPrefix"] = value;
            }
        }
        internal string AddrExtFaxPostfix
        {
            get
            {
                return System.Convert.ToString(this["AddrExtFaxPostfix", "]"]);
            }
            set
            {
                this["AddrExtFaxPostfix"] = value;
            }
        }
        internal string AddrExtSmsPrefix
        {
            get
            {
                return System.Convert.ToString(this["AddrExtSmsPrefix", "[SMS:"]);
            }
            set
            {
                this["AddrExtSmsPrefix"] = value;
            }
        }
        internal string AddrExtSmsPostfix
        {
            get
            {
                return System.Convert.ToString(this["AddrExtSmsPostfix", "]"]);
            }
            set
            {
                this["AddrExtSmsPostfix"] = value;
            }
        }


        /// <summary>
        /// Unlike the other list getters, a string value replaces the built-in list rather than
        /// extending it, and empty pieces are kept. For example, "015,,016" gives three entries,
        /// the middle one empty.
        /// </summary>
        internal System.Collections.Specialized.StringCollection AddrExtSmsStarts
        {
            get
            {
                System.Collections.Specialized.StringCollection scoll = new System.Collections.Specialized.StringCollection();
                scoll.Add("+4915");
                scoll.Add("+4916");
                scoll.Add("+4917");
                scoll.Add("004917");
                scoll.Add("004915");
                scoll.Add("004916");
                scoll.Add("004917");
                scoll.Add("015");
                scoll.Add("016");
                scoll.Add("017");
                object ovalue = this["AddrExtSmsStarts", scoll];
                if (ovalue is string)
                {
                    System.Collections.Specialized.StringCollection sc = new System.Collections.Specialized.StringCollection();
                    foreach (string item in ovalue.ToString().Split(new char[] { ',' }))
                    {
                        sc.Add(item);
                    }
                    scoll = sc;
                }
                else if (ovalue is System.Collections.Specialized.StringCollection)
                {
                    return (System.Collections.Specialized.StringCollection)ovalue;
                }
                return scoll;
            }
            set
            {
                this["AddrExtSmsStarts"] = value;
            }
        }
        /// <summary>
        /// ReadFaxSettings sets this flag and AddrExtSmsEnabled from the same AddrExtAktiv value.
        /// The saving handler writes AddrExtAktiv from AddrExtSmsEnabled alone.
        /// </summary>
        internal bool AddrExtFaxEnabled
        {
            get
            {
                return System.Convert.ToBoolean(this["AddrExtFaxEnabled", true]);
            }
            set
            {
                this["AddrExtFaxEnabled"] = value;
            }
        }
        internal bool AddrExtSmsEnabled
        {
            get
            {
                return System.Convert.ToBoolean(this["AddrExtSmsEnabled", true]);
            }
            set
            {
                this["AddrExtSmsEnabled"] = value;
            }
        }
        internal bool AddrExtInTheCloud
        {
            get
            {
                return System.Convert.ToBoolean(this["AddrExtInTheCloud", true]);
            }
            set
            {
                this["AddrExtInTheCloud"] = value;
            }
        }
        public bool AddrExtEXAddr2Name
        {
            get
            {
                return System.Convert.ToBoolean(this["AddrExtEXAddr2Name", true]);
            }
            set
            {
                this["AddrExtEXAddr2Name"] = value;
            }
        }
        internal bool FindNumberInContactEnabled
        {
            get
            {
                return System.Convert.ToBoolean(this["FindNumberInContactEnabled", true]);
            }
            set
            {
                this["FindNumberInContactEnabled"] = value;
            }
        }
        /// <summary>
        /// Fifteen telephone fields by default. When an add-in key exists, Load replaces the cache
        /// with the stored list or with FindNumberInContactDefaultColumns, which names the same
        /// fifteen fields.
        /// </summary>
        internal System.Collections.Specialized.StringCollection FindNumberInContactColumns
        {
            get
            {
                System.Collections.Specialized.StringCollection scoll = new System.Collections.Specialized.StringCollection();

                scoll.Add("PrimaryTelephoneNumber");
                scoll.Add("BusinessTelephoneNumber");
                scoll.Add("Business2TelephoneNumber");
                scoll.Add("MobileTelephoneNumber");
                scoll.Add("HomeTelephoneNumber");
                scoll.Add("CompanyMainTelephoneNumber");
                scoll.Add("AssistantTelephoneNumber");
                scoll.Add("CallbackTelephoneNumber");
                scoll.Add("CarTelephoneNumber");
                scoll.Add("ISDNNumber");
                scoll.Add("Home2TelephoneNumber");
                scoll.Add("OtherTelephoneNumber");
                scoll.Add("PagerNumber");
                scoll.Add("RadioTelephoneNumber");
                scoll.Add("TTYTDDTelephoneNumber");

                object otcoll = this["FindNumberInContactColumns", scoll];
                if (otcoll is System.Collections.Specialized.StringCollection)
                {
                    return (otcoll as System.Collections.Specialized.StringCollection);
                }
                else if (otcoll is string)
                {
                    scoll.AddRange((otcoll as string).Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries));
                    return scoll;
                }
                return (System.Collections.Specialized.StringCollection)this["FindNumberInContactColumns", scoll];
            }
            set
            {
                this["FindNumberInContactColumns"] = value;
            }
        }
        /// <summary>
        /// Wider than the inline fallback of FindEmailInContactColumns: the same eleven name and
        /// e-mail fields, plus the fifteen telephone fields and User1 to User4, thirty entries in
        /// all. Load assigns it when the add-in key lacks FindEmailInContactColumns, so after a
        /// Load the effective default differs from the getter's own fifteen entries.
        /// </summary>
        internal System.Collections.Specialized.StringCollection FindEmailInContactDefaultColumns
        {
            get
            {
                System.Collections.Specialized.StringCollection scoll = new System.Collections.Specialized.StringCollection();

                scoll.Add("Email1Address");
                scoll.Add("Email2Address");
                scoll.Add("Email3Address");
                scoll.Add("Email1DisplayName");
                scoll.Add("Email2DisplayName");
                scoll.Add("Email3DisplayName");
                scoll.Add("FullName");
                scoll.Add("FirstName");
                scoll.Add("LastName");
                scoll.Add("LastNameAndFirstName");
                scoll.Add("NickName");

                scoll.Add("PrimaryTelephoneNumber");
                scoll.Add("BusinessTelephoneNumber");
                scoll.Add("Business2TelephoneNumber");
                scoll.Add("MobileTelephoneNumber");
                scoll.Add("HomeTelephoneNumber");
                scoll.Add("CompanyMainTelephoneNumber");
                scoll.Add("AssistantTelephoneNumber");
                scoll.Add("CallbackTelephoneNumber");
                scoll.Add("CarTelephoneNumber");
                scoll.Add("ISDNNumber");
                scoll.Add("Home2TelephoneNumber");
                scoll.Add("OtherTelephoneNumber");
                scoll.Add("PagerNumber");
                scoll.Add("RadioTelephoneNumber");
                scoll.Add("TTYTDDTelephoneNumber");

                scoll.Add("User1");
                scoll.Add("User2");
                scoll.Add("User3");
                scoll.Add("User4");

                
                return scoll;
            }
        }
        internal System.Collections.Specialized.StringCollection FindNumberInContactDefaultColumns
        {
            get
            {
                System.Collections.Specialized.StringCollection scoll = new System.Collections.Specialized.StringCollection();

                scoll.Add("PrimaryTelephoneNumber");
                scoll.Add("BusinessTelephoneNumber");
                scoll.Add("Business2TelephoneNumber");
                scoll.Add("MobileTelephoneNumber");
                scoll.Add("HomeTelephoneNumber");
                scoll.Add("CompanyMainTelephoneNumber");
                scoll.Add("AssistantTelephoneNumber");
                scoll.Add("CallbackTelephoneNumber");
                scoll.Add("CarTelephoneNumber");
                scoll.Add("ISDNNumber");
                scoll.Add("Home2TelephoneNumber");
                scoll.Add("OtherTelephoneNumber");
                scoll.Add("PagerNumber");
                scoll.Add("RadioTelephoneNumber");
                scoll.Add("TTYTDDTelephoneNumber");

                return scoll;
            }
        }
        internal bool NoAutoFindEmailExplorer
        {
            get
            {
                return System.Convert.ToBoolean(this["NoAutoFindEmailExplorer", true]);
            }
            set
            {
                this["NoAutoFindEmailExplorer"] = value;
            }
        }
        internal bool NoAutoFindEmailInspector
        {
            get
            {
                return System.Convert.ToBoolean(this["NoAutoFindEmailInspector", true]);
            }
            set
            {
                this["NoAutoFindEmailInspector"] = value;
            }
        }
        internal string LogLevel
        {
            get
            {
                return System.Convert.ToString(this["LogLevel", "Debug"]);
            }
            set
            {
                this["LogLevel"] = value;
            }
        }
        internal int ReturnNameFormat
        {
            get
            {
                return System.Convert.ToInt32(this["ReturnNameFormat", 0]);
            }
            set
            {
                this["ReturnNameFormat"] = value;
            }
        }
        /// <summary>
        /// Read path for every indexer-backed property. The first read, with neither a finished nor
        /// a running Load, triggers Load. After that, a cached key answers directly, and a missing
        /// key is filled once from LoadSimple and cached, so each name goes to LoadSimple at most
        /// once per instance. A cached null maps to the caller's default.
        /// </summary>
        private object this[string settingname, object defaultvalue]
        {
            get
            {
                // This is the recursion guard. Load reads FmsrvServer and other properties through
                // this indexer, and without the m_bLoading check each of those reads would start
                // another Load.
                if (!m_bLoaded && !m_bLoading)
                {
                    this.Load();
                }
                if (m_dicSettings.ContainsKey(settingname))
                {
                    if (m_dicSettings[settingname] == null)
                    {
                        return defaultvalue;
                    }
                    else
                    {
                        return m_dicSettings[settingname];
                    }
                }
                else
                {
                    // The result is cached even when it is null or is the default object itself. A
                    // missing registry value is therefore not looked up again on later reads.
                    m_dicSettings[settingname] = this.LoadSimple(settingname, defaultvalue);
                    if (m_dicSettings[settingname] == null)
                    {
                        return defaultvalue;
                    }
                    else
                    {
                        return m_dicSettings[settingname];
                    }
                }

            }
        }
        /// <summary>
        /// Write path for every indexer-backed property; it stores the value in the cache only. The
        /// constructor subscribes handlers to both events, so the null checks pass and m_bLoaded
        /// alone decides whether they fire. Assignments made during the first Load stay silent,
        /// while those made by Reload on an already loaded instance raise the events.
        /// SettingChanging fires before the cache changes and PropertyChanged after.
        /// </summary>
        private object this[string settingname]
        {
            set
            {
                // Raise the SettingsChanging event.
                SettingChangingEventArgs e1 = new SettingChangingEventArgs(settingname, this.GetType().ToString(), settingname, value, false);
                if (SettingChanging != null && m_bLoaded)
                {
                    SettingChanging(this, e1);
                }
                m_dicSettings[settingname] = value;

                if (PropertyChanged != null && m_bLoaded)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(settingname));
                }
            }
        }

        /// <summary>
        /// Measures the IntPtr size once and caches it: 4 bytes gives false and 8 gives true. This
        /// reflects the bitness of the running process, and the reading methods use it to switch
        /// their HKLM paths to the Wow6432Node form.
        /// </summary>
        internal static bool Is64Bit {
            get
            {
                if (!bIs64Initialized)
                {
                    bIs64Initialized = true;
                    if (System.Runtime.InteropServices.Marshal.SizeOf(typeof(System.IntPtr)) == 4)
                    {
                        bIs64Bit = false;
                    }
                    else 
                    if (System.Runtime.InteropServices.Marshal.SizeOf(typeof(System.IntPtr)) == 8)
                    {
                        bIs64Bit = true;
                    }
                }
                return bIs64Bit;
            }
        }

        internal string UserName
        {
            get
            {
                if (!m_bAllreadyGotUserName)
                {
                    object oValue = null;
                    try
                    {
                        m_sUserName = System.Environment.UserDomainName + "\\" + System.Environment.UserName;
                        // A cfgpw value present in HKCU decides on its own. If it is "0", oValue
                        // is non-null, so both HKLM lookups are skipped and remote configuration
                        // stays off.
                        oValue = Microsoft.Win32.Registry.GetValue(Settings.sHkcuKeyClientProgram,"cfgpw",null);
                        bool bremoteconfig = false;
                        if (oValue != null)
                        {
                            if (oValue.ToString() == "1")
                            {
                                bremoteconfig = true;
                            }

                        }
                        else
                        {
                            oValue = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Priroza\fomclient\program","cfgpw",null);
                        }
                        if (oValue != null)
                        {
                            if (oValue.ToString() == "1")
                            {
                                bremoteconfig = true;
                            }

                        }
                        else
                        {
                            if (Settings.Is64Bit)
                            {
                                oValue = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Priroza\fomclient\program","cfgpw",null);
                            }
                        }
                        // Example: HKCU cfgpw and HKLM cfgpw are both absent, and a 64-bit process
                        // finds "1" under Wow6432Node. The first two checks fall through, the Wow
                        // lookup fills oValue, and this check turns remote configuration on.
                        if (oValue != null && oValue.ToString() == "1")
                        {
                            bremoteconfig = true;
                        }
                        if (bremoteconfig)
                        {
                            oValue = Microsoft.Win32.Registry.GetValue(Settings.sHkcuKeyClient,"username",null);
                            if (oValue != null)
                            {
                                m_bAllreadyGotUserName = true;
                                if (!string.IsNullOrEmpty(oValue.ToString()))
                                {
                                    m_sUserName = oValue.ToString();
                                }
                            }
                            else
                            {
                                oValue = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Priroza\fomclient","username",null);
                            }
                            if (oValue != null)
                            {
                                m_bAllreadyGotUserName = true;
                                if (!string.IsNullOrEmpty(oValue.ToString()))
                                {
                                    m_sUserName = oValue.ToString();
                                }
                            }
                            else
                            {
                                if (Settings.Is64Bit)
                                {
                                    oValue = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Priroza\fomclient","username",null);
                                }
                            }
                            if (oValue != null)
                            {
                                m_bAllreadyGotUserName = true;
                                if (!string.IsNullOrEmpty(oValue.ToString()))
                                {
                                    m_sUserName = oValue.ToString();
                                }
                            }
                        }
                    }
                    catch
                    {
                        // Any failure clears the flag so the next read tries again. m_sUserName
                        // keeps whatever was assigned before the exception.
                        m_bAllreadyGotUserName = false;
                    }
                }
                return m_sUserName;
            }
        }
        #region Changing, Saving, Loaded, PropertyChanged

        /// <summary>
        /// The class raises all four events itself: SettingChanging and PropertyChanged from the
        /// setter indexer, SettingsSaving from Save, and SettingsLoaded from Load. The argument
        /// types come from System.Configuration and System.ComponentModel.
        /// </summary>
        internal delegate void SettingChangingDelegate(object sender, SettingChangingEventArgs e);
        internal event SettingChangingDelegate SettingChanging;

        internal delegate void SettingsSavingDelegate(object sender, CancelEventArgs e);
        internal event SettingsSavingDelegate SettingsSaving;

        /// <summary>
        /// Load raises this event with null arguments, so handlers must not dereference e.
        /// </summary>
        internal delegate void SettingsLoadedDelegate(object sender, SettingsLoadedEventArgs e);
        internal event SettingsLoadedDelegate SettingsLoaded;
        internal delegate void PropertyChangedDelegate(object sender, PropertyChangedEventArgs e);
        internal event PropertyChangedDelegate PropertyChanged;

        #endregion        Changing, Saving, Loaded, PropertyChanged

        #region constructor

        /// <summary>
        /// Subscribes the private handlers, which makes each event non-null from the start. The
        /// changing and property-changed handlers are empty. The loaded handler calls
        /// foaming.GetUserInfo, and the saving handler mirrors settings into the shared keys.
        /// </summary>
        internal Settings()
        {
            this.SettingChanging += new SettingChangingDelegate(this.SettingChangingEventHandler);

            this.SettingsSaving += new SettingsSavingDelegate(this.SettingsSavingEventHandler);

            this.SettingsLoaded += new SettingsLoadedDelegate(this.SettingsLoadedEventHandler);
            this.PropertyChanged += new PropertyChangedDelegate(this.PropertyChangedEventHandler);
            
        }
        #endregion constructor
        #region functions

        /// <summary>
        /// Runs Load again over the existing cache. The cache is never cleared, so add-in key
        /// values that are already cached are not re-read; only the values Load assigns explicitly
        /// are refreshed, and their setters now raise change events.
        /// </summary>
        internal void Reload()
        {
            this.Load();
        }
        /// <summary>
        /// returns registry values stored in the current user
        /// if current user is empty it returns the registry values from local machine key
        /// 
        /// the sRegKeyName is one of the Registry-Keys (read RC-client Help offline for description
        /// of the keys
        /// </summary>
        ///<param name="sRegKeyName">wanted key</param>
        ///<param name="defaultvalue">default value to return if none is found</param>
        ///<returns>the wanted key of the path defined in the HKCL path or defaultvalue</returns>
        private object LoadSimple(string sRegKeyName, object defaultvalue)
        {
            // The add-in key is tried in HKCU, then HKLM, then HKLM Wow6432Node, and only the
            // first key that exists is consulted. Once HKCU has the key, which Save creates, a
            // value missing there yields null and so the caller's default, never an HKLM value. An
            // empty name returns the default without touching the registry.
            if (string.IsNullOrEmpty(sRegKeyName))
            {
                return defaultvalue;
            }
            object oValue = null;
            try
            {
                RegistryKey rkNew = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(sHkcuKeyClientOutlAddin);
                if (rkNew != null)
                {
                    oValue = rkNew.GetValue(sRegKeyName);
                    rkNew.Close();
                    // Bool settings are stored as "1" or "0" and are turned into real booleans
                    // here, so that Convert.ToBoolean in the property can handle them. Any other
                    // text, including "true", yields the default.
                    if (defaultvalue is bool && oValue != null)
                    {
                        if (oValue.ToString().CompareTo("0") == 0)
                            return false;
                        else if (oValue.ToString().CompareTo("1") == 0)
                            return true;
                        else
                            return defaultvalue;
                    }
                    // Non-bool values come back raw, usually as strings, or as null when the value
                    // is absent. The indexer caches that null and answers with the default.
                    return oValue;
                }
                else
                {
                    if (rkNew == null || oValue == null)
                    {
                        rkNew = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(sHklmKeyClientOutlAddin);
                    }
                    if (rkNew != null)
                    {
                        oValue = rkNew.GetValue(sRegKeyName, defaultvalue);// last param is default value returned if key is not present
                        rkNew.Close();
                        // Because the default argument is passed to GetValue, an absent value
                        // returns the default object itself, and that object is what gets cached.
                        // For a bool default its text is "True" or "False", which matches neither
                        // "0" nor "1", so the default is returned again.
                        if (defaultvalue is bool)
                        {
                            if (oValue.ToString().CompareTo("0") == 0)
                                return false;
                            else if (oValue.ToString().CompareTo("1") == 0)
                                return true;
                            else
                                return defaultvalue;
                        }
                        return oValue;
                    }
                    else
                    {
                        if (rkNew == null || oValue == null)
                        {
                            // Reached only when neither the HKCU nor the plain HKLM add-in key
                            // exists. This path is tried whatever Is64Bit reports.
                            rkNew = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(sHklmKeyWow64ClientOutlAddin);
                        }
                        if (rkNew != null)
                        {
                            oValue = rkNew.GetValue(sRegKeyName, defaultvalue);// last param is default value returned if key is not present
                            rkNew.Close();
                            if (defaultvalue is bool)
                            {
                                if (oValue.ToString().CompareTo("0") == 0)
                                    return false;
                                else if (oValue.ToString().CompareTo("1") == 0)
                                    return true;
                                else
                                    return defaultvalue;
                            }
                            return oValue;
                        }
                        else
                        {
                            if (rkNew == null || oValue == null)
                            {
                                return defaultvalue;
                            }
                        }
                    }
                } // else if (rkNew != null)
            } // try
            catch (Exception exc)
            {
                // The failure is logged when a log is set up, and the default is returned below;
                // the indexer then caches that default.
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, "LoadSimple(" + sRegKeyName 
                                                                     + "):\n" + exc.Message + "\n" 
                                                                     + exc.InnerException + "\n" 
                                                                     + exc.StackTrace + "\n" 
                                                                     + exc.Source );
                } // if ( OMClientAddin_Globals.g_log != null )
            } // catch
            return defaultvalue;
        } // private object LoadSimple(string sRegKeyName, object defaultvalue)
        /// <summary>
        /// Fills the cache from several sources in a fixed order. First come the server name, port
        /// and configuration set from the client key, then the number-length limits from the
        /// program key. Next run ReadFaxSettings and ReadVoxSettings, and last the column and
        /// folder lists from the add-in key. All writes go through the setter indexer while
        /// m_bLoading is set. An exception that escapes the inner try blocks leaves m_bLoaded
        /// false, so the next read retries.
        /// </summary>
        internal void Load()
        {

            if (OMClientAddin_Globals.g_log != null)
            {
                OMClientAddin_Globals.g_log.Log(Level.Info, "Load Settings - Start");
            }
            object oValue = null;
            // Must be set before the first property read below; otherwise FmsrvServer's getter
            // would call Load again.
            m_bLoading = true;
            try
            {
                #region Load FmsrvSettings

                try
                {
                    // FmsrvServer reads through the indexer, so a value in the add-in key wins,
                    // and the client keys are consulted only when it is missing or empty. An empty
                    // fmsname in HKCU falls back to HKLM just as a missing one does.
                    if (string.IsNullOrEmpty(this.FmsrvServer))
                    {
                        oValue = Microsoft.Win32.Registry.GetValue(Settings.sHkcuKeyClient, "fmsname", null);
                        if (oValue == null)
                        {
                            // On the first Load of a 64-bit process, sHklmKeyClient still holds
                            // the non-Wow path here. ReadVoxSettings switches it later, and its
                            // own copy of this block then tries the Wow6432Node path if the value
                            // is still empty.
                            oValue = Microsoft.Win32.Registry.GetValue(this.sHklmKeyClient, "fmsname", null);
                        }
                        else if (string.IsNullOrEmpty(oValue.ToString()))
                        {
                            oValue = Microsoft.Win32.Registry.GetValue(this.sHklmKeyClient, "fmsname", null);
                        }
                        if (oValue != null)
                        {
                            this.FmsrvServer = oValue.ToString();
                        }
                    } // if (string.IsNullOrEmpty(this.FmsrvServer))
                    if (string.IsNullOrEmpty(this.FmsrvPort))
                    {
                        // GetValue returns "3216" when the client key exists without fmsport, and
                        // null only when the key itself is missing. The HKLM lookup therefore runs
                        // when HKCU lacks the whole client key or stores an empty string.
                        oValue = Microsoft.Win32.Registry.GetValue(Settings.sHkcuKeyClient, "fmsport", "3216");
                        if (oValue == null)
                        {
                            oValue = Microsoft.Win32.Registry.GetValue(this.sHklmKeyClient, "fmsport", "3216");
                        }
                        else if (string.IsNullOrEmpty(oValue.ToString()))
                        {
                            oValue = Microsoft.Win32.Registry.GetValue(this.sHklmKeyClient, "fmsport", "3216");
                        }
                        if (oValue != null)
                        {
                            this.FmsrvPort = oValue.ToString();
                        }
                    } 
                    if (string.IsNullOrEmpty(this.FmsrvCfgSet))
                    {
                        oValue = Microsoft.Win32.Registry.GetValue(Settings.sHkcuKeyClient, "configurationset", null);
                        if (oValue == null)
                        {
                            oValue = Microsoft.Win32.Registry.GetValue(this.sHklmKeyClient, "configurationset", null);
                        }
                        else if (string.IsNullOrEmpty(oValue.ToString()))
                        {
                            oValue = Microsoft.Win32.Registry.GetValue(this.sHklmKeyClient, "configurationset", null);
                        }
                        if (oValue != null)
                        {
                            this.FmsrvCfgSet = oValue.ToString();
                        }
                    } 
                } // try
                catch (Exception exc1)
                {
                    if (OMClientAddin_Globals.g_log != null)
                    {
                        OMClientAddin_Globals.g_log.Log(Level.Exception, "Read Fmsrv settings:\n" + exc1.Message + "\n" + exc1.InnerException + "\n" + exc1.StackTrace + "\n" + exc1.Source);
                    }
                }
                #endregion Load FmsrvSettings
                // Switched before the length limits are read, so the HKLM fallback below uses the
                // Wow6432Node path on a 64-bit process. The field keeps the new value afterwards,
                // while the HKCU program path stays fixed.
                if (Settings.Is64Bit)
                {
                    sHklmKeyClientProgram = @"HKEY_LOCAL_MACHINE\Software\Wow6432Node\Priroza\fomclient\program";
                }
                object oMaxLen = null;
                try
                {
                    oMaxLen = Microsoft.Win32.Registry.GetValue(Settings.sHkcuKeyClientProgram, "numgrabmaxlen", null);
                    if (oMaxLen == null)
                    {
                        oMaxLen = Microsoft.Win32.Registry.GetValue(this.sHklmKeyClientProgram, "numgrabmaxlen", null);
                    }
                } // try
                catch
                {

                } // catch
                if (oMaxLen == null)
                {
                    this.NumbersMaxLen = 20;
                }
                else
                {
                    // Convert.ToInt32 parses string values such as "15" and takes DWORD values as
                    // they are. Text that is not a number throws here, outside the small try
                    // blocks, and the outer catch marks the Load as failed.
                    this.NumbersMaxLen = System.Convert.ToInt32(oMaxLen);
                }
                object oMinLen = null;
                try
                {
                    oMinLen = Microsoft.Win32.Registry.GetValue(Settings.sHkcuKeyClientProgram, "numgrabminlen", null);
                    if (oMinLen == null)
                    {
                        oMinLen = Microsoft.Win32.Registry.GetValue(this.sHklmKeyClientProgram, "numgrabminlen", null);
                    }
                } // try
                catch
                {

                } // catch
                if (oMinLen == null)
                {
                    this.NumbersMinLen = 6;
                }
                else
                {
                    this.NumbersMinLen = System.Convert.ToInt32(oMinLen);
                }
                
                // Load ignores the return values of both methods. ReadFaxSettings runs first,
                // before ReadVoxSettings switches sHklmKeyClient to the Wow6432Node path.
                ReadFaxSettings();
                ReadVoxSettings();

                // Unlike LoadSimple, this lookup tries no Wow6432Node fallback for the add-in key.
                RegistryKey rkNew = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(sHkcuKeyClientOutlAddin);
                if (rkNew == null)
                {
                    rkNew = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(sHklmKeyClientOutlAddin);
                }
                if (rkNew == null)
                {
                    // With no addin key in either hive, Load ends here, loaded all the same. The
                    // column lists then keep the defaults built inside their getters.
                    m_bLoaded = true;
                    if (this.SettingsLoaded != null)
                    {
                        this.SettingsLoaded(this, null);
                    }
                    m_bLoading = false;
                    return;
                }
                // The lists are read raw from the key rather than through LoadSimple, and each is
                // stored as a StringCollection. The collection getters then return it as it is, so
                // the stored list replaces the built-in defaults. For example, "FullName,NickName"
                // leaves exactly two columns, while an empty string leaves one empty entry because
                // this split keeps empty pieces.
                oValue = rkNew.GetValue("FindNumberInContactColumns");
                if (oValue == null)
                {
                    this.FindNumberInContactColumns = FindNumberInContactDefaultColumns;
                }
                else
                {
                    System.Collections.Specialized.StringCollection scNew = new System.Collections.Specialized.StringCollection();
                    string[] sItems = oValue.ToString().Split(new char[] {','});
                    foreach (var item in sItems)
                    {
                        scNew.Add(item);
                    }
                    this.FindNumberInContactColumns = scNew;
                }
                oValue = rkNew.GetValue("FindNumberInAddrBookColumns");
                if (oValue == null)
                {
                    this.FindNumberInAddrBookColumns = FindNumberInAddrBookDefaultColumns;
                }
                else
                {
                    System.Collections.Specialized.StringCollection scNew = new System.Collections.Specialized.StringCollection();
                    string[] sItems = oValue.ToString().Split(new char[] {','});
                    foreach (var item in sItems)
                    {
                        scNew.Add(item);
                    }
                    this.FindNumberInAddrBookColumns = scNew;
                }
                oValue = rkNew.GetValue("FindEmailInAddrBookColumns");
                if (oValue == null)
                {
                    this.FindEmailInAddrBookColumns = FindEmailInAddrBookDefaultColumns;
                }
                else
                {
                    System.Collections.Specialized.StringCollection scNew = new System.Collections.Specialized.StringCollection();
                    string[] sItems = oValue.ToString().Split(new char[] {','});
                    foreach (var item in sItems)
                    {
                        scNew.Add(item);
                    }
                    this.FindEmailInAddrBookColumns = scNew;
                }
                oValue = rkNew.GetValue("FindEmailInContactColumns");
                if (oValue == null)
                {
                    // Uses FindEmailInContactDefaultColumns, whose thirty entries include the
                    // telephone fields that the getter's inline fallback leaves out.
                    this.FindEmailInContactColumns = this.FindEmailInContactDefaultColumns;
                }
                else
                {
                    System.Collections.Specialized.StringCollection scNew = new System.Collections.Specialized.StringCollection();
                    string[] sItems = oValue.ToString().Split(new char[] {','});
                    foreach (var item in sItems)
                    {
                        scNew.Add(item);
                    }
                    this.FindEmailInContactColumns = scNew;
                }
                oValue = rkNew.GetValue("FindNumberContactFolders");
                if (oValue == null)
                {
                    // An absent folder list becomes an empty collection, which the getter returns
                    // as it is. A stored string here keeps empty pieces, whereas the
                    // FindEmailContactFolders split below drops them.
                    this.FindNumberContactFolders = new System.Collections.Specialized.StringCollection();
                }
                else
                {
                    System.Collections.Specialized.StringCollection scNew = new System.Collections.Specialized.StringCollection();
                    string[] sItems = oValue.ToString().Split(new char[] {','});
                    foreach (var item in sItems)
                    {
                        scNew.Add(item);
                    }
                    this.FindNumberContactFolders = scNew;
                }
                oValue = rkNew.GetValue("FindEmailContactFolders");
                if (oValue == null)
                {
                    this.FindEmailContactFolders = new System.Collections.Specialized.StringCollection();
                }
                else
                {
                    System.Collections.Specialized.StringCollection scNew = new System.Collections.Specialized.StringCollection();
                    // An empty list is saved as "", which names no folder (no filter).
                    string[] sItems = oValue.ToString().Split(new char[] {','}, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var item in sItems)
                    {
                        scNew.Add(item);
                    }
                    this.FindEmailContactFolders = scNew;
                }
                rkNew.Close();

                // Set before SettingsLoaded, so any property read made through the indexer during
                // the handler finds the load finished and does not start another.
                m_bLoaded = true;
                if (this.SettingsLoaded != null)
                {
                    this.SettingsLoaded(this, null);
                }
            }
            catch (Exception exc)
            {
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, "Load settings:\n" + exc.Message + "\n" + exc.InnerException + "\n" + exc.StackTrace + "\n" + exc.Source);
                }
                // Leaves the instance unloaded, so the next property read calls Load again. Values
                // already written to the cache stay there.
                m_bLoaded = false;
            }
            m_bLoading = false;
            if (OMClientAddin_Globals.g_log != null)
            {
                OMClientAddin_Globals.g_log.Log(Level.Info, "Load Settings - End");
            }
        }
        /// <summary>
        /// Raises SettingsSaving first, so the handler's writes to the shared keys happen before
        /// the add-in key is touched. It then writes every cached entry to the HKCU add-in key,
        /// creating the key if needed. The cache holds every setting read so far, including
        /// defaults that LoadSimple returned, so those are saved as well. Once this key exists,
        /// LoadSimple no longer falls back to HKLM.
        /// </summary>
        internal void Save()
        {
            if (OMClientAddin_Globals.g_log != null)
            {
                OMClientAddin_Globals.g_log.Log(Level.Info, "Save Settings - Start");
            }
            if (SettingsSaving != null)
            {
                SettingsSaving(this, new CancelEventArgs(false));
            }
            try
            {
                // CreateSubKey opens the key for writing or creates it. A null result ends Save
                // without the closing log line.
                RegistryKey rkNew = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(sHkcuKeyClientOutlAddin);
                if (rkNew == null)
                    return;

                foreach (KeyValuePair<string, object> kvp in m_dicSettings)
                {
                    if (!string.IsNullOrEmpty(kvp.Key))
                    {
                        // A null entry, which the cache holds for values missing from the HKCU
                        // add-in key, is removed from the registry. DeleteValue throws when the
                        // value is already absent, so that exception is swallowed.
                        if (kvp.Value == null)
                        {
                            try
                            {
                                rkNew.DeleteValue(kvp.Key);
                            }
                            catch
                            {
                            }
                            // we do not save settings with null values
                            continue;
                        }
                        // Every setting is stored as a string value. Text is stored as it is,
                        // bools as "1" or "0" so LoadSimple can map them back, ints in decimal,
                        // and any other object, such as an MsoBarPosition, through ToString, which
                        // gives the member name.
                        if (kvp.Value is string)
                            rkNew.SetValue(kvp.Key, (string)kvp.Value);
                        else if (kvp.Value is bool)
                            rkNew.SetValue(kvp.Key, (bool)kvp.Value ? "1" : "0");
                        else if (kvp.Value is int)
                            rkNew.SetValue(kvp.Key, ((int)kvp.Value).ToString());
                        else if (kvp.Value is System.Collections.Specialized.StringCollection)
                        {
                            // Lists are joined with commas, matching the splits in Load and in the
                            // getters. For example, Email1Address and FullName become
                            // "Email1Address,FullName". An entry that itself contains a comma
                            // comes back as two entries.
                            string[] sItems = new string[(kvp.Value as StringCollection).Count];
                            (kvp.Value as StringCollection).CopyTo(sItems, 0);
                            string sval = string.Join(",", sItems);
                            rkNew.SetValue(kvp.Key, sval);
                        }
                        else
                        {
                            rkNew.SetValue(kvp.Key, kvp.Value.ToString());
                        }
                    }
                }
                rkNew.Close();
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Info, "Save Settings - End");
                }
            }
            catch (Exception exc)
            {
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, "Load settings:\n" + exc.Message + "\n" + exc.InnerException + "\n" + exc.StackTrace + "\n" + exc.Source);
                }
                // A failure while writing clears m_bLoaded, so the next property read runs Load
                // again over the current cache.
                m_bLoaded = false;
            }
        }
        
        /// <summary>
        /// Empty handlers like this one and SettingChangingEventHandler are subscribed by the
        /// constructor. They keep their events non-null, so the setter's raises depend only on
        /// m_bLoaded.
        /// </summary>
        private void PropertyChangedEventHandler(object sender, PropertyChangedEventArgs e)
        {
        }
        /// <summary>
        /// Runs after every successful Load, including the early return when no add-in key exists,
        /// and calls foaming.GetUserInfo. Failures there are logged and do not change m_bLoaded.
        /// </summary>
        private void SettingsLoadedEventHandler(object sender, SettingsLoadedEventArgs e)
        {
            try
            {
                foaming.GetUserInfo();
            }
            catch (Exception exc)
            {
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, "Read Usersettings from Server:\n" + exc.Message + "\n" + exc.InnerException + "\n" + exc.StackTrace + "\n" + exc.Source);
                }            
            }
        }
        private void SettingChangingEventHandler(object sender, SettingChangingEventArgs e)
        {
        }
        /// <summary>
        /// Copies settings into the shared program, client and address extension keys before Save
        /// writes the add-in key. Registry.SetValue with a full hive path creates the program and
        /// client keys if they are missing. The address extension key is only opened, first in HKCU
        /// and then in HKLM. Any exception stops the remaining writes here but not Save.
        /// </summary>
        private void SettingsSavingEventHandler(object sender, CancelEventArgs e)
        {
            try
            {
                // Writes the limits as strings, so 20 becomes "20", which Load parses back with
                // Convert.ToInt32.
                Microsoft.Win32.Registry.SetValue(Settings.sHkcuKeyClientProgram, "numgrabmaxlen", this.NumbersMaxLen, RegistryValueKind.String);
                Microsoft.Win32.Registry.SetValue(Settings.sHkcuKeyClientProgram, "numgrabminlen", this.NumbersMinLen, RegistryValueKind.String);
                // Only ever writes "1". When both flags are false, the existing
                // notifyincomingoutlook value is left unchanged.
                if (this.CreateJournalEntries
                    || this.OpenContacts)
                {
                    Microsoft.Win32.Registry.SetValue(Settings.sHkcuKeyClientProgram, "notifyincomingoutlook", "1", RegistryValueKind.String);
                }
                // An empty number is not written, so clearing VoxToMyPhone leaves the old
                // tomyphonenumber in the client key.
                if (!string.IsNullOrEmpty(this.VoxToMyPhone))
                {
                    Microsoft.Win32.Registry.SetValue(Settings.sHkcuKeyClient, "tomyphonenumber", this.VoxToMyPhone, RegistryValueKind.String);
                }
                // Opened writable. The HKLM fallback needs write access to that hive, and a
                // refusal throws into the silent catch below.
                RegistryKey rkAddrExt = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Settings.sHkcuAddrExt, true);
                if (rkAddrExt == null)
                {
                    if (Settings.Is64Bit)
                    {
                        sHklmAddrExt = @"SOFTWARE\Wow6432Node\Priroza\AddrExt";
                    }
                    rkAddrExt = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(this.sHklmAddrExt, true);
                }
                if (rkAddrExt != null)
                {
                    // AddrExtAktiv is written as a DWORD 1 or 0 from AddrExtSmsEnabled alone.
                    // ReadFaxSettings reads it back into both the SMS and the fax flag.
                    rkAddrExt.SetValue("AddrExtAktiv", this.AddrExtSmsEnabled ? 1 : 0, RegistryValueKind.DWord);
                    rkAddrExt.SetValue("FaxPostfix", this.AddrExtFaxPostfix, RegistryValueKind.String);
                    rkAddrExt.SetValue("FaxPrefix", this.AddrExtFaxPrefix, RegistryValueKind.String);
                    string ssmsvalues = "";
                    // Builds the comma list by hand, adding a comma only once the string is
                    // non-empty. For example, "+4915" and "016" give "+4915,016", and leading
                    // empty entries add nothing.
                    foreach (string item in this.AddrExtSmsStarts)
                    {
                        if (!string.IsNullOrEmpty(ssmsvalues))
                        {
                            ssmsvalues += ",";
                        }
                        ssmsvalues += item;
                    }
                    rkAddrExt.SetValue("SMSNumbers", ssmsvalues, RegistryValueKind.String);
                    rkAddrExt.SetValue("SmsPostfix", this.AddrExtSmsPostfix, RegistryValueKind.String);
                    rkAddrExt.SetValue("SmsPrefix", this.AddrExtSmsPrefix, RegistryValueKind.String);
                    rkAddrExt.Close();
                }
            } // try
            catch
            {
            } // catch

        }
        #endregion functions
        #region methods
        /// <summary>
        /// Copies server, voice, fax and SMS values from the client key into the cache. For each
        /// value it tries HKCU first and the HKLM client key second, and keeps the cached value
        /// when neither holds one. Returns false when a registry read throws, and otherwise whether
        /// VoxPhoneNumber ended up non-empty.
        /// </summary>
        internal bool ReadVoxSettings()
        {
            if (OMClientAddin_Globals.g_log != null)
            {
                OMClientAddin_Globals.g_log.Log(Level.Verbose, "Read Voxsettings: start");
            }
            // Switches sHklmKeyClient for good on a 64-bit process. From here on, the fallbacks in
            // Load and ReadFaxSettings also use the Wow6432Node path.
            if (Settings.Is64Bit)
            {
                sHklmKeyClient = @"HKEY_LOCAL_MACHINE\Software\Wow6432Node\Priroza\fomclient";
            }
            object oValue = null;
            try
            {
                #region Load FmsrvSettings

                // Same lookup as in Load. After a Load it usually finds the properties already set
                // and does nothing, but it still fills them when this method runs on its own or
                // when the earlier lookup used the non-Wow path.
                try
                {
                    if (string.IsNullOrEmpty(this.FmsrvServer))
                    {
                        oValue = Microsoft.Win32.Registry.GetValue(Settings.sHkcuKeyClient, "fmsname", null);
                        if (oValue == null)
                        {
                            oValue = Microsoft.Win32.Registry.GetValue(this.sHklmKeyClient, "fmsname", null);
                        }
                        else if (string.IsNullOrEmpty(oValue.ToString()))
                        {
                            oValue = Microsoft.Win32.Registry.GetValue(this.sHklmKeyClient, "fmsname", null);
                        }
                        if (oValue != null)
                        {
                            this.FmsrvServer = oValue.ToString();
                        }
                    } // if (string.IsNullOrEmpty(this.FmsrvServer))
                    if (string.IsNullOrEmpty(this.FmsrvPort))
                    {
                        oValue = Microsoft.Win32.Registry.GetValue(Settings.sHkcuKeyClient, "fmsport", "3216");
                        if (oValue == null)
                        {
                            oValue = Microsoft.Win32.Registry.GetValue(this.sHklmKeyClient, "fmsport", "3216");
                        }
                        else if (string.IsNullOrEmpty(oValue.ToString()))
                        {
                            oValue = Microsoft.Win32.Registry.GetValue(this.sHklmKeyClient, "fmsport", "3216");
                        }
                        if (oValue != null)
                        {
                            this.FmsrvPort = oValue.ToString();
                        }
                    } // if (string.IsNullOrEmpty(this.FmsrvPort))
                    if (string.IsNullOrEmpty(this.FmsrvCfgSet))
                    {
                        oValue = Microsoft.Win32.Registry.GetValue(Settings.sHkcuKeyClient, "configurationset", null);
                        if (oValue == null)
                        {
                            oValue = Microsoft.Win32.Registry.GetValue(this.sHklmKeyClient, "configurationset", null);
                        }
                        else if (string.IsNullOrEmpty(oValue.ToString()))
                        {
                            oValue = Microsoft.Win32.Registry.GetValue(this.sHklmKeyClient, "configurationset", null);
                        }
                        if (oValue != null)
                        {
                            this.FmsrvCfgSet = oValue.ToString();
                        }
                    } // if (string.IsNullOrEmpty(this.FmsrvCfgSet))

                } // try
                catch (Exception exc1)
                {
                    if (OMClientAddin_Globals.g_log != null)
                    {
                        OMClientAddin_Globals.g_log.Log(Level.Exception, "Read Fmsrv settings:\n" + exc1.Message + "\n" + exc1.InnerException + "\n" + exc1.StackTrace + "\n" + exc1.Source);
                    }
                }
                #endregion Load FmsrvSettings
                // From here on, an empty HKCU value counts as found and is copied. In the block
                // above, by contrast, an empty string falls back to HKLM.
                oValue = Microsoft.Win32.Registry.GetValue(Settings.sHkcuKeyClient, "voicegwcomp", null);
                if (oValue == null)
                {
                    oValue = Microsoft.Win32.Registry.GetValue(this.sHklmKeyClient, "voicegwcomp", null);
                }
                if (oValue != null)
                {
                    this.FmsrvVoiceGwComp = oValue.ToString();
                }

                oValue = Microsoft.Win32.Registry.GetValue(Settings.sHkcuKeyClient, "voicecomp", null);
                if (oValue == null)
                {
                    oValue = Microsoft.Win32.Registry.GetValue(this.sHklmKeyClient, "voicecomp", null);
                }
                if (oValue != null)
                {
                    this.FmsrvVoiceComp = oValue.ToString();
                }

                oValue = Microsoft.Win32.Registry.GetValue(Settings.sHkcuKeyClient, "infocomp", null);
                if (oValue == null)
                {
                    oValue = Microsoft.Win32.Registry.GetValue(this.sHklmKeyClient, "infocomp", null);
                }
                if (oValue != null)
                {
                    this.FmsrvInfoComp = oValue.ToString();
                }

                oValue = Microsoft.Win32.Registry.GetValue(Settings.sHkcuKeyClient, "voicebox", null);
                if (oValue == null)
                {
                    oValue = Microsoft.Win32.Registry.GetValue(this.sHklmKeyClient, "voicebox", null);
                }
                if (oValue != null)
                {
                    this.VoxNumber = oValue.ToString();
                }

                oValue = Microsoft.Win32.Registry.GetValue(Settings.sHkcuKeyClient, "tomyphonenumber", null);
                if (oValue == null)
                {
                    oValue = Microsoft.Win32.Registry.GetValue(this.sHklmKeyClient, "tomyphonenumber", null);
                }
                if (oValue != null)
                {
                    this.VoxToMyPhone = oValue.ToString();
                }

                oValue = Microsoft.Win32.Registry.GetValue(Settings.sHkcuKeyClient, "tomyphonemsn", null);
                if (oValue == null)
                {
                    oValue = Microsoft.Win32.Registry.GetValue(this.sHklmKeyClient, "tomyphonemsn", null);
                }
                if (oValue != null)
                {
                    this.VoxToMyPhoneMsn = oValue.ToString();
                }

                oValue = Microsoft.Win32.Registry.GetValue(Settings.sHkcuKeyClient, "phonenumber", null);
                if (oValue == null)
                {
                    oValue = Microsoft.Win32.Registry.GetValue(this.sHklmKeyClient, "phonenumber", null);
                }
                if (oValue != null)
                {
                    this.VoxPhoneNumber = oValue.ToString();
                }

                oValue = Microsoft.Win32.Registry.GetValue(Settings.sHkcuKeyClient, "pin", null);
                if (oValue == null)
                {
                    oValue = Microsoft.Win32.Registry.GetValue(this.sHklmKeyClient, "pin", null);
                }
                if (oValue != null)
                {
                    this.VoxPin = oValue.ToString();
                }

                oValue = Microsoft.Win32.Registry.GetValue(Settings.sHkcuKeyClient, "voiceproj", null);
                if (oValue == null)
                {
                    oValue = Microsoft.Win32.Registry.GetValue(this.sHklmKeyClient, "voiceproj", null);
                }
                if (oValue != null)
                {
                    this.VoxProject = oValue.ToString();
                }

                oValue = Microsoft.Win32.Registry.GetValue(Settings.sHkcuKeyClient, "voicelang", null);
                if (oValue == null)
                {
                    oValue = Microsoft.Win32.Registry.GetValue(this.sHklmKeyClient, "voicelang", null);
                }
                if (oValue != null)
                {
                    this.VoxLanguage = oValue.ToString();
                }

                oValue = Microsoft.Win32.Registry.GetValue(Settings.sHkcuKeyClient, "mwinmb", null);
                if (oValue == null)
                {
                    oValue = Microsoft.Win32.Registry.GetValue(this.sHklmKeyClient, "mwinmb", null);
                }
                if (oValue != null)
                {
                    this.VoxMwi = oValue.ToString();
                }

                // Rebuilt on every call. The empty collection is cached, and the Add calls below
                // reach that cached instance through the getter, so the list ends with at most
                // three numbers, in the order allowednmb1 to allowednmb3.
                this.VoxAllowed = new System.Collections.Specialized.StringCollection();

                oValue = Microsoft.Win32.Registry.GetValue(Settings.sHkcuKeyClient, "allowednmb1", null);
                if (oValue == null)
                {
                    oValue = Microsoft.Win32.Registry.GetValue(this.sHklmKeyClient, "allowednmb1", null);
                }
                if (oValue != null)
                {
                    this.VoxAllowed.Add(oValue.ToString());
                }

                oValue = Microsoft.Win32.Registry.GetValue(Settings.sHkcuKeyClient, "allowednmb2", null);
                if (oValue == null)
                {
                    oValue = Microsoft.Win32.Registry.GetValue(this.sHklmKeyClient, "allowednmb2", null);
                }
                if (oValue != null)
                {
                    this.VoxAllowed.Add(oValue.ToString());
                }

                oValue = Microsoft.Win32.Registry.GetValue(Settings.sHkcuKeyClient, "allowednmb3", null);
                if (oValue == null)
                {
                    oValue = Microsoft.Win32.Registry.GetValue(this.sHklmKeyClient, "allowednmb3", null);
                }
                if (oValue != null)
                {
                    this.VoxAllowed.Add(oValue.ToString());
                }

                oValue = Microsoft.Win32.Registry.GetValue(Settings.sHkcuKeyClient, "faxnumber", null);
                if (oValue == null)
                {
                    oValue = Microsoft.Win32.Registry.GetValue(this.sHklmKeyClient, "faxnumber", null);
                }
                if (oValue != null)
                {
                    this.FaxNumber = oValue.ToString();
                }
                oValue = Microsoft.Win32.Registry.GetValue(Settings.sHkcuKeyClient, "smsnumber", null);
                if (oValue == null)
                {
                    oValue = Microsoft.Win32.Registry.GetValue(this.sHklmKeyClient, "smsnumber", null);
                }
                if (oValue != null)
                {
                    this.SmsNumber = oValue.ToString();
                }
                oValue = Microsoft.Win32.Registry.GetValue(Settings.sHkcuKeyClient, "smsmaxparts", null);
                if (oValue == null)
                {
                    oValue = Microsoft.Win32.Registry.GetValue(this.sHklmKeyClient, "smsmaxparts", null);
                }
                // Example: "3" stores 3, while "three" fails TryParse and stores 1. A missing
                // value leaves SmsMaxParts unchanged.
                if (oValue != null)
                {
                    int ivalue = 1;
                    if (int.TryParse(oValue.ToString(), out ivalue))
                    {
                        this.SmsMaxParts = ivalue;
                    }
                    else
                    {
                        this.SmsMaxParts = 1;
                    }
                }
            } // try
            catch (Exception exc)
            {
                // On failure the allowed list is reset to empty, discarding a partly filled list.
                // Other values set before the exception stay in the cache.
                this.VoxAllowed = new System.Collections.Specialized.StringCollection();
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, "Read Voxsettings:\n" + exc.Message + "\n" + exc.InnerException + "\n" + exc.StackTrace + "\n" + exc.Source);
                }
                return false;
            } // catch
            // True only when a phone number was either found now or was already cached.
            return !string.IsNullOrEmpty(this.VoxPhoneNumber);
        }
        /// <summary>
        /// Loads the address extension strings and the fax preview flag, checking HKCU before HKLM
        /// for each key. Returns false when an exception escapes the inner server block, after
        /// logging it.
        /// </summary>
        internal bool ReadFaxSettings()
        {
            if (OMClientAddin_Globals.g_log != null)
            {
                OMClientAddin_Globals.g_log.Log(Level.Verbose, "Read Faxsettings: start");
            }
            try
            {
                #region Load FmsrvSettings

                // Third copy of the server lookup. In Load it runs before ReadVoxSettings, so on
                // the first call sHklmKeyClient still holds the non-Wow path.
                try
                {
                    object oValue = null;

                    if (string.IsNullOrEmpty(this.FmsrvServer))
                    {
                        oValue = Microsoft.Win32.Registry.GetValue(Settings.sHkcuKeyClient, "fmsname", null);
                        if (oValue == null)
                        {
                            oValue = Microsoft.Win32.Registry.GetValue(this.sHklmKeyClient, "fmsname", null);
                        }
                        else if (string.IsNullOrEmpty(oValue.ToString()))
                        {
                            oValue = Microsoft.Win32.Registry.GetValue(this.sHklmKeyClient, "fmsname", null);
                        }
                        if (oValue != null)
                        {
                            this.FmsrvServer = oValue.ToString();
                        }
                    } // if (string.IsNullOrEmpty(this.FmsrvServer))
                    if (string.IsNullOrEmpty(this.FmsrvPort))
                    {
                        oValue = Microsoft.Win32.Registry.GetValue(Settings.sHkcuKeyClient, "fmsport", "3216");
                        if (oValue == null)
                        {
                            oValue = Microsoft.Win32.Registry.GetValue(this.sHklmKeyClient, "fmsport", "3216");
                        }
                        else if (string.IsNullOrEmpty(oValue.ToString()))
                        {
                            oValue = Microsoft.Win32.Registry.GetValue(this.sHklmKeyClient, "fmsport", "3216");
                        }
                        if (oValue != null)
                        {
                            this.FmsrvPort = oValue.ToString();
                        }
                    } // if (string.IsNullOrEmpty(this.FmsrvPort))
                    if (string.IsNullOrEmpty(this.FmsrvCfgSet))
                    {
                        oValue = Microsoft.Win32.Registry.GetValue(Settings.sHkcuKeyClient, "configurationset", null);
                        if (oValue == null)
                        {
                            oValue = Microsoft.Win32.Registry.GetValue(this.sHklmKeyClient, "configurationset", null);
                        }
                        else if (string.IsNullOrEmpty(oValue.ToString()))
                        {
                            oValue = Microsoft.Win32.Registry.GetValue(this.sHklmKeyClient, "configurationset", null);
                        }
                        if (oValue != null)
                        {
                            this.FmsrvCfgSet = oValue.ToString();
                        }
                    } // if (string.IsNullOrEmpty(this.FmsrvCfgSet))

                } // try
                catch (Exception exc1)
                {
                    if (OMClientAddin_Globals.g_log != null)
                    {
                        OMClientAddin_Globals.g_log.Log(Level.Exception, "Read Fax Fmsrv settings:\n" + exc1.Message + "\n" + exc1.InnerException + "\n" + exc1.StackTrace + "\n" + exc1.Source);
                    }
                }
                #endregion Load FmsrvSettings

                // Load Addrext settings
                RegistryKey rkAddrExt = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Settings.sHkcuAddrExt);
                // The path is switched before the HKCU result is checked, so the HKLM fallback on
                // the next lines already uses the Wow6432Node form.
                if (Settings.Is64Bit)
                {
                    sHklmAddrExt = @"SOFTWARE\Wow6432Node\Priroza\AddrExt";
                }
                if (rkAddrExt == null)
                {
                    rkAddrExt = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(this.sHklmAddrExt);
                }
                if (rkAddrExt != null)
                {
                    // GetValue returns its second argument when the value is absent, so a missing
                    // AddrExtAktiv counts as 1 and turns both flags on, while a stored 0 turns
                    // both off.
                    object oValue = rkAddrExt.GetValue("AddrExtAktiv", 1);
                    if (oValue != null)
                    {
                        this.AddrExtSmsEnabled = Convert.ToInt32(oValue) > 0;
                        this.AddrExtFaxEnabled = Convert.ToInt32(oValue) > 0;
                    }
                    oValue = rkAddrExt.GetValue("FaxPostfix", "]");
                    if (oValue != null)
                    {
                        this.AddrExtFaxPostfix = oValue.ToString();
                    }
                    oValue = rkAddrExt.GetValue("FaxPrefix", "[FAX:");
                    if (oValue != null)
                    {
                        this.AddrExtFaxPrefix = oValue.ToString();
                    }
                    // The list is replaced, not merged: a new empty collection is cached first,
                    // and each Add goes to that cached instance. The default string given here is
                    // used only when the key exists without SMSNumbers.
                    oValue = rkAddrExt.GetValue("SMSNumbers", "+4915,+4916,+4917,004915,004916,004917,015,016,017");
                    if (oValue != null)
                    {
                        this.AddrExtSmsStarts = new System.Collections.Specialized.StringCollection();
                        foreach (string item in oValue.ToString().Split(new char[]{','}))
                        {
                            this.AddrExtSmsStarts.Add(item);
                        }
                    }
                    oValue = rkAddrExt.GetValue("SmsPostfix", "]");
                    if (oValue != null)
                    {
                        this.AddrExtSmsPostfix = oValue.ToString();
                    }
                    oValue = rkAddrExt.GetValue("SmsPrefix", "[SMS:");
                    if (oValue != null)
                    {
                        this.AddrExtSmsPrefix = oValue.ToString();
                    }
                    rkAddrExt.Close();
                }

                // Load Faxclient settings
                RegistryKey rkFaxClient = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Settings.sHkcuFaxclient);
                if (Settings.Is64Bit)
                {
                    sHklmFaxclient = @"SOFTWARE\Wow6432Node\Priroza\FaxClient";
                }
                if (rkFaxClient == null)
                {
                    rkFaxClient = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(this.sHklmFaxclient);
                }
                if (rkFaxClient != null)
                {
                    // MuxerMailMode comes from the HKCU FaxClient key when it is set there. An
                    // HKCU key without the value falls back to the HKLM key.
                    object oValue = rkFaxClient.GetValue("MuxerMailMode");
                    rkFaxClient.Close();
                    if (oValue == null)
                    {
                        rkFaxClient = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(this.sHklmFaxclient);
                        if (rkFaxClient != null)
                        {
                            oValue = rkFaxClient.GetValue("MuxerMailMode");
                            rkFaxClient.Close();
                        }
                    }
                    if (oValue == null)
                    {
                        this.FaxPreviewBeforeSend = false;
                    }
                    if (oValue != null)
                    {
                        // Preview is on when the value divided by 2 in integer arithmetic is
                        // positive, which means 2 and above: 1 gives 0 and false, while 3 gives 1
                        // and true. Text that does not parse is treated as 1, so it leaves preview
                        // off.
                        Int64 iValue = 1;
                        if (!Int64.TryParse(oValue.ToString(), out iValue))
                        {
                            iValue = 1;
                        }
                        this.FaxPreviewBeforeSend =  iValue / 2 > 0;
                    }
                }
                else
                {
                    // With no FaxClient key in either hive, preview is turned off.
                    this.FaxPreviewBeforeSend = false;
                }
            } // try
            catch (Exception exc)
            {
                if (OMClientAddin_Globals.g_log != null)
                {
                    OMClientAddin_Globals.g_log.Log(Level.Exception, "Read Faxsettings:\n" + exc.Message + "\n" + exc.InnerException + "\n" + exc.StackTrace + "\n" + exc.Source);
                }
                return false;
            } // catch
            return true;
        }
        #endregion methods
    }
    #endregion Settings
} // namespace BrareMex.Client.OutlookAddin
