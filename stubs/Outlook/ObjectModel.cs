// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook, Microsoft.Office.Core and
// Extensibility): the members that the add-in and the Add-in Express stand-in call, kept by the
// stand-in host program in this folder. Windows.cs holds the explorer and inspector windows.
using System;
using System.Collections.Generic;
using System.Net.Mail;

namespace Extensibility
{
    /// <summary>What the host calls on a loaded COM add-in.</summary>
    public interface IDTExtensibility2
    {
        void OnConnection(object Application);
        void OnStartupComplete();
    }
}

namespace Microsoft.Office.Core
{
    public enum MsoControlType { msoControlButton = 1, msoControlPopup = 10, msoControlButtonPopup = 12 }

    public class CommandBarControl
    {
        public MsoControlType Type;
        public int Id;
        public string Caption = "";
    }

    public class CommandBarButton : CommandBarControl
    {
        public event Action<CommandBarButton> Click;
        public void Execute()
        {
            if (Click != null) Click(this);
        }
    }

    public class CommandBarPopup : CommandBarControl
    {
        public CommandBarControls Controls = new CommandBarControls();
    }

    public class CommandBarControls : List<CommandBarControl>
    {
        public CommandBarControl Add(MsoControlType Type)
        {
            CommandBarControl c = Type == MsoControlType.msoControlButton ? new CommandBarButton() : (CommandBarControl)new CommandBarPopup();
            c.Type = Type;
            Add(c);
            return c;
        }

        internal void Collect(MsoControlType Type, CommandBarControls found)
        {
            foreach (CommandBarControl c in this)
            {
                if (c.Type == Type) found.Add(c);
                if (c is CommandBarPopup) ((CommandBarPopup)c).Controls.Collect(Type, found);
            }
        }
    }

    public class CommandBar
    {
        public string Name;
        public CommandBarControls Controls = new CommandBarControls();
    }

    public interface _CommandBars
    {
        CommandBarControls FindControls(object Type, object Id, object Tag, object Visible);
    }

    public class CommandBars : List<CommandBar>, _CommandBars
    {
        public CommandBar this[string Name]
        {
            get { return Find(b => b.Name == Name); }
        }

        /// <summary>
        /// Returns an empty collection when nothing matches, where Office returns null. Matching
        /// uses Type alone: Id, Tag and Visible are ignored.
        /// </summary>
        public CommandBarControls FindControls(object Type, object Id, object Tag, object Visible)
        {
            CommandBarControls found = new CommandBarControls();
            foreach (CommandBar b in this) b.Controls.Collect((MsoControlType)Type, found);
            return found;
        }
    }
}

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlUserPropertyType { olText = 1 }
    public enum OlItemType { olMailItem = 0 }

    public class UserProperty
    {
        public string Name;
        public object Value = "";
    }

    public class UserProperties : List<UserProperty>
    {
        public UserProperty Find(string Name, object Custom = null)
        {
            return Find(p => p.Name == Name);
        }

        public UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields = null, object DisplayFormat = null)
        {
            UserProperty p = new UserProperty { Name = Name };
            Add(p);
            return p;
        }

        public UserProperty Item(object Index)
        {
            return Index is int ? this[(int)Index - 1] : Find((string)Index);
        }
    }

    public class Recipient
    {
        public string Name;
        public string Address;
    }

    public class Recipients : List<Recipient>
    {
        public Recipient Item(object Index)
        {
            return this[(int)Index - 1];
        }

        /// <summary>Adds every address of a header-style list such as "A &lt;a@x.org&gt;, b@y.org";
        /// an entry that is not (yet) an address stays unresolved, as Outlook keeps what is typed.</summary>
        public void AddList(string list)
        {
            if (list.Trim() == "") return;
            try
            {
                foreach (MailAddress a in new MailAddressCollection { list })
                    Add(new Recipient { Name = a.DisplayName, Address = a.Address });
            }
            catch (FormatException)
            {
                if (list.Contains(",")) foreach (string part in list.Split(',')) AddList(part);
            }
        }
    }

    public class MAPIFolder
    {
        public string Name;
        public List<MailItem> Items = new List<MailItem>();
        /// <summary>
        /// Always under a store named Personal Folders in this stub, where Outlook uses the name of
        /// the folder's own store.
        /// </summary>
        public string FolderPath
        {
            get { return "\\\\Personal Folders\\" + Name; }
        }
    }

    public class _MailItem
    {
        public _Application Application;
        public MAPIFolder Parent;
        public bool Sent;
        public string SenderEmailAddress = "";
        public Recipients Recipients = new Recipients();
        public UserProperties UserProperties = new UserProperties();
        /// <summary>PR_TRANSPORT_MESSAGE_HEADERS: the header block, CRLF line ends.</summary>
        public string TransportHeaders = "";
        /// <summary>Named properties of the internet-headers set, by name, as MAPI SetProps stored them.</summary>
        public Dictionary<string, string> InternetHeaders = new Dictionary<string, string>();
        internal List<string> NamedPropertyNames = new List<string>();
        public event Action<string> PropertyChange;

        string subject = "";
        string htmlbody = "<html><body></body></html>";

        public string Subject
        {
            get { return subject; }
            set { subject = value; Changed("Subject"); }
        }

        public string HTMLBody
        {
            get { return htmlbody; }
            set { htmlbody = value; Changed("HTMLBody"); }
        }

        /// <summary>
        /// Reads back addresses here, where Outlook's To lists display names. Setting it clears
        /// every recipient, CC ones included, then parses the text as an address list.
        /// </summary>
        public string To
        {
            get { return string.Join("; ", Recipients.ConvertAll(r => r.Address)); }
            set { Recipients.Clear(); Recipients.AddList(value.Replace(';', ',')); }
        }

        /// <summary>A new MAPI message object on every read, as Outlook hands out.</summary>
        public object MAPIOBJECT
        {
            get { return MapiMessage.Create(this); }
        }

        /// <summary>
        /// Only Subject and HTMLBody raise PropertyChange in this stub; Outlook raises it for To
        /// and other built-in properties too.
        /// </summary>
        void Changed(string name)
        {
            if (PropertyChange != null) PropertyChange(name);
        }

        /// <summary>
        /// The reply goes to the sender's address and its body stays empty, whereas Outlook's Reply
        /// quotes the original message in the body.
        /// </summary>
        public MailItem Reply()
        {
            MailItem r = Application.CreateItem(OlItemType.olMailItem);
            r.Subject = "RE: " + Subject;
            r.To = SenderEmailAddress;
            return r;
        }

        public void Display()
        {
            Application.Display(this as MailItem);
        }

        /// <summary>ItemSend first; unless cancelled the mail is stamped with its internet headers and moved to Sent Items.</summary>
        public void Send()
        {
            bool cancel = false;
            Application.RaiseItemSend(this, ref cancel);
            if (cancel) return;
            Sent = true;
            string headers = "Date: " + DateTime.Now.ToString("R") + "\r\nTo: " + To + "\r\nSubject: " + Subject + "\r\n";
            foreach (KeyValuePair<string, string> h in InternetHeaders) headers += h.Key + ": " + h.Value + "\r\n";
            TransportHeaders = headers;
            Parent = Application.SentItems;
            Parent.Items.Add(this as MailItem);
        }
    }

    public class MailItem : _MailItem
    {
    }

    public class Selection : List<object>
    {
        public object Item(object Index)
        {
            return this[(int)Index - 1];
        }
    }

    public class Inspectors : List<Inspector>
    {
        public event Action<Inspector> NewInspector;

        public Inspector Item(object Index)
        {
            return this[(int)Index - 1];
        }

        internal void RaiseNewInspector(Inspector i)
        {
            if (NewInspector != null) NewInspector(i);
        }
    }

    public delegate void ItemSendEventHandler(object Item, ref bool Cancel);

    /// <summary>The Options dialog's pages; add-ins add theirs in OptionsPagesAdd.</summary>
    public class PropertyPages : List<KeyValuePair<string, object>>
    {
        public void Add(object Page, string Title)
        {
            Add(new KeyValuePair<string, object>(Title, Page));
        }
    }

    public class _Application
    {
        public Inspectors Inspectors = new Inspectors();
        public MAPIFolder Inbox = new MAPIFolder { Name = "Inbox" };
        public MAPIFolder SentItems = new MAPIFolder { Name = "Sent Items" };
        public event ItemSendEventHandler ItemSend;
        public event Action<PropertyPages> OptionsPagesAdd;
        internal Inspector activeInspector;
        Explorer explorer;

        public Inspector ActiveInspector()
        {
            return activeInspector;
        }

        public Explorer ActiveExplorer()
        {
            if (explorer == null) explorer = new Explorer(this as Application);
            return explorer;
        }

        /// <summary>
        /// ItemType is ignored, so every item is a MailItem.
        /// </summary>
        public MailItem CreateItem(OlItemType ItemType)
        {
            return new MailItem { Application = this };
        }

        /// <summary>Opens an inspector on the item: NewInspector first, then the window.</summary>
        public Inspector Display(MailItem item)
        {
            Inspector i = new Inspector(item);
            activeInspector = i;
            Inspectors.Add(i);
            Inspectors.RaiseNewInspector(i);
            i.Show();
            return i;
        }

        internal void RaiseItemSend(object item, ref bool cancel)
        {
            if (ItemSend != null) ItemSend(item, ref cancel);
        }

        internal PropertyPages RaiseOptionsPagesAdd()
        {
            PropertyPages pages = new PropertyPages();
            if (OptionsPagesAdd != null) OptionsPagesAdd(pages);
            return pages;
        }
    }

    public class Application : _Application
    {
    }
}
