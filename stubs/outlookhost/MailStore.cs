// Stand-in for Outlook's mail store: loads a folder of plain text files into the in-memory application
// (format in README.md, "Outlook stand-in").
using System;
using System.IO;
using System.Linq;
using Microsoft.Office.Interop.Outlook;

namespace OutlookHost
{
    public static class MailStore
    {
        /// <summary>Each subfolder of dir is a folder of the store (Inbox, Outbox, Sent Items and Contacts are the
        /// default ones); a folder holds contacts when it is Contacts, lies under a contacts folder or has *.contact
        /// files. *.mail and *.contact files are items: "Field: value" lines, then an empty line and the body.</summary>
        public static ApplicationClass Load(string dir)
        {
            ApplicationClass app = new ApplicationClass("Personal Folders");
            if (dir != null)
                LoadFolder(app, app.Root, dir);
            return app;
        }

        static void LoadFolder(ApplicationClass app, FolderClass parent, string dir)
        {
            foreach (string sub in Directory.GetDirectories(dir).OrderBy(d => d, StringComparer.Ordinal))
            {
                string name = Path.GetFileName(sub);
                bool contacts = parent.DefaultItemType == OlItemType.olContactItem || Directory.GetFiles(sub, "*.contact").Length > 0;
                FolderClass folder = parent.SubFolders.Find(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase))
                    ?? parent.AddFolder(name, contacts ? OlItemType.olContactItem : OlItemType.olMailItem);
                foreach (string file in Directory.GetFiles(sub).OrderBy(f => f, StringComparer.Ordinal))
                    if (file.EndsWith(".mail") || file.EndsWith(".contact"))
                        folder.Add(LoadItem(app, file));
                LoadFolder(app, folder, sub);
            }
        }

        static ItemClass LoadItem(ApplicationClass app, string file)
        {
            ItemClass item = file.EndsWith(".contact") ? (ItemClass)new ContactItemClass(app) : new MailItemClass(app) { Sent = true };
            string[] lines = File.ReadAllLines(file);
            int i = 0;
            for (; i < lines.Length && lines[i].Trim().Length > 0; i++)
            {
                int colon = lines[i].IndexOf(':');
                if (colon < 1)
                    throw new FormatException(file + ":" + (i + 1) + ": expected \"Field: value\"");
                string field = lines[i].Substring(0, colon).Trim(), value = lines[i].Substring(colon + 1).Trim().Replace(@"\n", "\r\n");
                if (field == "Attachment")
                    ((MailItem)item).Attachments.Add(Path.Combine(Path.GetDirectoryName(file), value), OlAttachmentType.olByValue, 1, value);
                else if (field.StartsWith("UserProperty."))
                    item.UserPropertyList.Add(field.Substring(13), OlUserPropertyType.olText, false, null).Value = value;
                else
                    item.SetField(field, value);
            }
            if (i < lines.Length)
                item.SetField("Body", string.Join("\r\n", lines.Skip(i + 1)));
            if (item is MailItemClass)
                ((MailItemClass)item).Recipients.ResolveAll();
            return item;
        }
    }
}
