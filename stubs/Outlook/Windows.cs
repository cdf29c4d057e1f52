// Stand-in for Outlook's windows: the explorer (folders, mail list, reading pane, menu bar,
// inline reply) and the inspector (To, Subject, HTML body, Send) that host the add-in's panes.
using System;
using System.Drawing;
using System.Windows.Forms;
using Core = Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>To, Subject and the HTML body of one mail, kept in step with the item both ways.</summary>
    public class MailView : Panel
    {
        public TextBox To = new TextBox(), Subject = new TextBox(), Body = new TextBox { Multiline = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill };
        public Button Send = new Button { Text = "Send", Dock = DockStyle.Right };
        _MailItem item;

        public MailView()
        {
            Panel fields = new Panel { Dock = DockStyle.Top, Height = 50 };
            fields.Controls.Add(Line("Subject:", Subject));
            fields.Controls.Add(Line("To:", To));
            fields.Controls.Add(Send);
            Controls.Add(Body);
            Controls.Add(fields);
            Send.Click += (s, e) => item.Send();
            To.TextChanged += (s, e) => { if (item.To != To.Text) item.To = To.Text; };
            Subject.TextChanged += (s, e) => { if (item.Subject != Subject.Text) item.Subject = Subject.Text; };
            Body.TextChanged += (s, e) => { if (item.HTMLBody != Body.Text) item.HTMLBody = Body.Text; };
        }

        static Control Line(string label, TextBox box)
        {
            Panel p = new Panel { Dock = DockStyle.Top, Height = 25 };
            box.Dock = DockStyle.Fill;
            p.Controls.Add(box);
            p.Controls.Add(new Label { Text = label, Dock = DockStyle.Left, Width = 60, TextAlign = ContentAlignment.MiddleLeft });
            return p;
        }

        public void Bind(_MailItem mail)
        {
            item = mail;
            To.Text = mail.To;
            Subject.Text = mail.Subject;
            Body.Text = mail.Sent ? mail.TransportHeaders + "\r\n" + mail.HTMLBody : mail.HTMLBody;
            To.ReadOnly = Subject.ReadOnly = Body.ReadOnly = !(Send.Visible = !mail.Sent);
            mail.PropertyChange += name =>
            {
                if (item != mail || !Send.Visible) return;
                if (Subject.Text != mail.Subject) Subject.Text = mail.Subject;
                if (Body.Text != mail.HTMLBody) Body.Text = mail.HTMLBody;
            };
        }
    }

    public class _Inspector : Form
    {
        public object CurrentItem;
        public Core.CommandBars CommandBars = new Core.CommandBars();
        public MailView View = new MailView { Dock = DockStyle.Fill };

        public _Inspector(MailItem item)
        {
            CurrentItem = item;
            Text = (item.Subject == "" ? "Untitled" : item.Subject) + (item.Sent ? "" : " - Message");
            Size = new Size(640, 480);
            Controls.Add(View);
            View.Bind(item);
            View.Send.Click += (s, e) => { if (item.Sent) Close(); };
            Activated += (s, e) => item.Application.activeInspector = this as Inspector;
            FormClosed += (s, e) =>
            {
                item.Application.Inspectors.Remove(this as Inspector);
                if (item.Application.activeInspector == this) item.Application.activeInspector = null;
            };
        }
    }

    public class Inspector : _Inspector
    {
        public Inspector(MailItem item) : base(item)
        {
        }
    }

    public class _Explorer : Form
    {
        public event Action SelectionChange;
        public event Action<object> InlineResponse;
        public Core.CommandBars CommandBars = new Core.CommandBars();
        public Selection Selection = new Selection();
        public MAPIFolder CurrentFolder;
        public MenuStrip MenuBar = new MenuStrip();
        public ListBox Folders = new ListBox { Dock = DockStyle.Left, Width = 120 };
        public ListBox Mails = new ListBox { Dock = DockStyle.Top, Height = 160 };
        public TextBox Reading = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill };
        public MailView Inline = new MailView { Dock = DockStyle.Fill, Visible = false };
        readonly Application app;

        public _Explorer(Application application)
        {
            app = application;
            Text = "Inbox - Outlook";
            Size = new Size(800, 560);
            CommandBars.Add(new Core.CommandBar { Name = "Menu Bar" });
            Core.CommandBarPopup tools = (Core.CommandBarPopup)CommandBars["Menu Bar"].Controls.Add(Core.MsoControlType.msoControlPopup);
            tools.Caption = "Tools";
            Core.CommandBarButton options = (Core.CommandBarButton)tools.Controls.Add(Core.MsoControlType.msoControlButton);
            options.Caption = "Options...";
            options.Click += b => ShowOptions();

            ToolStrip bar = new ToolStrip();
            bar.Items.Add("New", null, (s, e) => app.CreateItem(OlItemType.olMailItem).Display());
            bar.Items.Add("Reply", null, (s, e) => { if (Selected != null) Selected.Reply().Display(); });
            bar.Items.Add("Reply inline", null, (s, e) => { if (Selected != null) ReplyInline(); });
            bar.Items.Add("Open", null, (s, e) => { if (Selected != null) Selected.Display(); });
            Panel right = new Panel { Dock = DockStyle.Fill };
            right.Controls.Add(Reading);
            right.Controls.Add(Inline);
            right.Controls.Add(Mails);
            Controls.Add(right);
            Controls.Add(Folders);
            Controls.Add(bar);
            Controls.Add(MenuBar);
            MainMenuStrip = MenuBar;
            Folders.Items.AddRange(new object[] { app.Inbox.Name, app.SentItems.Name });
            Folders.Click += (s, e) => ShowFolder(Folders.SelectedIndex == 1 ? app.SentItems : app.Inbox);
            Mails.SelectedIndexChanged += (s, e) => Select(Mails.SelectedIndex);
            Inline.Send.Click += (s, e) => { Inline.Visible = false; ShowFolder(CurrentFolder); };
            Load += (s, e) => ShowFolder(app.Inbox);
        }

        MailItem Selected
        {
            get { return Selection.Count > 0 ? Selection.Item(1) as MailItem : null; }
        }

        public void ShowFolder(MAPIFolder folder)
        {
            if (Inline.Visible) return;
            CurrentFolder = folder;
            Folders.SelectedIndex = folder == app.Inbox ? 0 : 1;
            Mails.Items.Clear();
            foreach (MailItem m in CurrentFolder.Items) Mails.Items.Add(m.Subject + "    " + (m.SenderEmailAddress != "" ? m.SenderEmailAddress : m.To));
            Select(-1);
        }

        /// <summary>The mail at index becomes the selection (none for -1), and SelectionChange is raised.</summary>
        public void Select(int index)
        {
            Selection.Clear();
            // Selection holds at most one mail here, where Outlook's explorer Selection can hold
            // several.
            if (index >= 0) Selection.Add(CurrentFolder.Items[index]);
            Reading.Text = Selected == null ? "" : Selected.TransportHeaders + "\r\n" + Selected.HTMLBody;
            if (SelectionChange != null) SelectionChange();
        }

        /// <summary>The reply is composed in the reading pane; InlineResponse hands it to add-ins first.</summary>
        public MailItem ReplyInline()
        {
            MailItem reply = Selected.Reply();
            if (InlineResponse != null) InlineResponse(reply);
            Inline.Bind(reply);
            Inline.Visible = true;
            Inline.BringToFront();
            return reply;
        }

        /// <summary>The menu bar shows the "Menu Bar" command bar, with what add-ins put there.</summary>
        public void BuildMenu()
        {
            MenuBar.Items.Clear();
            // Controls that add-ins add to the command bar later show up only when BuildMenu runs
            // again; in Office they appear at once.
            foreach (Core.CommandBarControl c in CommandBars["Menu Bar"].Controls) MenuBar.Items.Add(MenuItem(c));
        }

        static ToolStripMenuItem MenuItem(Core.CommandBarControl c)
        {
            ToolStripMenuItem m = new ToolStripMenuItem(c.Caption);
            if (c is Core.CommandBarPopup)
                foreach (Core.CommandBarControl sub in ((Core.CommandBarPopup)c).Controls) m.DropDownItems.Add(MenuItem(sub));
            else
                m.Click += (s, e) => ((Core.CommandBarButton)c).Execute();
            return m;
        }

        /// <summary>The Options dialog: one tab for each page that add-ins add.</summary>
        public void ShowOptions()
        {
            Form f = new Form { Text = "Options", Size = new Size(480, 360) };
            f.AcceptButton = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            f.Controls.Add((Button)f.AcceptButton);
            TabControl tabs = new TabControl { Dock = DockStyle.Fill };
            foreach (var page in app.RaiseOptionsPagesAdd())
            {
                TabPage t = new TabPage(page.Key);
                ((Control)page.Value).Dock = DockStyle.Fill;
                t.Controls.Add((Control)page.Value);
                tabs.TabPages.Add(t);
            }
            f.Controls.Add(tabs);
            f.ShowDialog(this);
        }
    }

    public class Explorer : _Explorer
    {
        public Explorer(Application application) : base(application)
        {
        }
    }
}
