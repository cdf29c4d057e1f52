// Stand-in for Add-in Express (AddinExpress.MSO, AddinExpress.OL): the members the add-in uses,
// doing the framework's work against the stand-in Outlook in stubs/Outlook. The module is the COM
// add-in object the host connects to; its components turn the host's events into theirs.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using Outlook = Microsoft.Office.Interop.Outlook;
using Office = Microsoft.Office.Core;

namespace AddinExpress.MSO
{
    public enum ADXOfficeHostApp { ohaOutlook = 4 }

    public delegate void ADXOlItemSend_EventHandler(object sender, ADXOlItemSendEventArgs e);
    public delegate void ADXOlInspector_EventHandler(object sender, object inspector, string folderName);
    public delegate void ADXOlExplorer_EventHandler(object sender, object explorer);
    public delegate void ADXOlExplorerInlineResponse_EventHandler(object sender, object itemObject);
    public delegate void ADXClick_EventHandler(object sender);

    public class ADXOlItemSendEventArgs : EventArgs
    {
        public object Item;
        public bool Cancel;
    }

    public class ADXAddinModule : Component, Extensibility.IDTExtensibility2
    {
        const string AddinsKey = @"Software\Microsoft\Office\Outlook\Addins\";
        public static ADXAddinModule CurrentInstance;
        public object HostApplication;
        public string AddinName;
        public string PageTitle;
        public string PageType;
        public bool HandleShortcuts;
        public ADXOfficeHostApp SupportedApps;

        public ADXAddinModule()
        {
            CurrentInstance = this;
        }

        public virtual IContainer GetContainer()
        {
            return null;
        }

        public virtual void UninstallControls()
        {
        }

        /// <summary>Writes the add-in's key under Outlook's Addins key: name, load at start-up, and where its assembly lies.</summary>
        public static void ADXRegister(Type t)
        {
            ADXAddinModule module = (ADXAddinModule)Activator.CreateInstance(t);
            // This stub writes only the current user's Outlook Addins key. The real Add-in Express
            // registration also registers the add-in's COM class, which Office needs in order to
            // create it.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(AddinsKey + Marshal.GenerateProgIdForType(t)))
            {
                key.SetValue("FriendlyName", module.AddinName);
                key.SetValue("LoadBehavior", 3);
                key.SetValue("CodeBase", t.Assembly.Location);
            }
        }

        public static void ADXUnregister(Type t)
        {
            Registry.CurrentUser.DeleteSubKeyTree(AddinsKey + Marshal.GenerateProgIdForType(t), false);
        }

        public void OnConnection(object Application)
        {
            HostApplication = Application;
            Outlook._Application app = (Outlook._Application)Application;
            foreach (IComponent c in GetContainer().Components)
            {
                if (c is ADXOutlookAppEvents) ((ADXOutlookAppEvents)c).Connect(app);
                if (c is AddinExpress.OL.ADXOlFormsManager) ((AddinExpress.OL.ADXOlFormsManager)c).Connect(app);
                if (c is ADXOlExplorerMainMenu) ((ADXOlExplorerMainMenu)c).Install(app.ActiveExplorer());
            }
            app.OptionsPagesAdd += pages => pages.Add(Activator.CreateInstance(GetType().Assembly.GetType(PageType)), PageTitle);
        }

        public void OnStartupComplete()
        {
            foreach (IComponent c in GetContainer().Components)
                if (c is ADXOutlookAppEvents) ((ADXOutlookAppEvents)c).RaiseStartup();
        }
    }

    public class ADXOutlookAppEvents : Component
    {
        public event ADXOlItemSend_EventHandler ItemSend;
        public event ADXOlInspector_EventHandler NewInspector;
        public event ADXOlExplorer_EventHandler ExplorerSelectionChange;
        public event EventHandler Startup;
        public event ADXOlExplorerInlineResponse_EventHandler ExplorerInlineResponse;

        public ADXOutlookAppEvents(IContainer container)
        {
            container.Add(this);
        }

        internal void Connect(Outlook._Application app)
        {
            app.ItemSend += (object item, ref bool cancel) =>
            {
                ADXOlItemSendEventArgs e = new ADXOlItemSendEventArgs { Item = item };
                if (ItemSend != null) ItemSend(this, e);
                cancel = e.Cancel;
            };
            app.Inspectors.NewInspector += inspector =>
            {
                if (NewInspector != null) NewInspector(this, inspector, FolderName(inspector));
            };
            Outlook.Explorer explorer = app.ActiveExplorer();
            explorer.SelectionChange += () =>
            {
                if (ExplorerSelectionChange != null) ExplorerSelectionChange(this, explorer);
            };
            explorer.InlineResponse += item =>
            {
                if (ExplorerInlineResponse != null) ExplorerInlineResponse(this, item);
            };
        }

        internal void RaiseStartup()
        {
            if (Startup != null) Startup(this, EventArgs.Empty);
        }

        /// <summary>The folder path of the inspector's item, without Outlook's leading backslashes.</summary>
        internal static string FolderName(Outlook._Inspector inspector)
        {
            Outlook._MailItem mail = inspector.CurrentItem as Outlook._MailItem;
            return mail == null || mail.Parent == null ? "" : mail.Parent.FolderPath.TrimStart('\\');
        }
    }

    /// <summary>A command bar control; Install puts it into the host's command bar controls.</summary>
    public class ADXCommandBarControl : Component
    {
        public string Caption = "";
        public string ControlTag;
        public int Id;
        public int BeforeID;
        public int UpdateCounter;
        public bool Temporary;
        public bool BeginGroup;
        public System.Drawing.Color ImageTransparentColor;

        public ADXCommandBarControl(IContainer container)
        {
            container.Add(this);
        }

        internal virtual void Install(Office.CommandBarControls target)
        {
        }
    }

    public class ADXCommandBarPopup : ADXCommandBarControl
    {
        public List<ADXCommandBarControl> Controls = new List<ADXCommandBarControl>();

        public ADXCommandBarPopup(IContainer container) : base(container)
        {
        }

        internal override void Install(Office.CommandBarControls target)
        {
            Office.CommandBarPopup popup = (Office.CommandBarPopup)target.Add(Office.MsoControlType.msoControlPopup);
            popup.Caption = Caption;
            foreach (ADXCommandBarControl c in Controls) c.Install(popup.Controls);
        }
    }

    public class ADXCommandBarButton : ADXCommandBarControl
    {
        public event ADXClick_EventHandler Click;

        public ADXCommandBarButton(IContainer container) : base(container)
        {
        }

        internal override void Install(Office.CommandBarControls target)
        {
            // This stub sets only the caption. Id, BeforeID, Temporary, BeginGroup and the other
            // properties are ignored, whereas Add-in Express passes them on to the Office command
            // bar.
            Office.CommandBarButton button = (Office.CommandBarButton)target.Add(Office.MsoControlType.msoControlButton);
            button.Caption = Caption;
            button.Click += b =>
            {
                if (Click != null) Click(this);
            };
        }
    }

    public class ADXOlExplorerMainMenu : Component
    {
        public string CommandBarName;
        public string CommandBarTag;
        public List<ADXCommandBarControl> Controls = new List<ADXCommandBarControl>();
        public bool Temporary;
        public bool UseForRibbon;
        public int UpdateCounter;

        public ADXOlExplorerMainMenu(IContainer container)
        {
            container.Add(this);
        }

        internal void Install(Outlook._Explorer explorer)
        {
            foreach (ADXCommandBarControl c in Controls) c.Install(explorer.CommandBars[CommandBarName].Controls);
        }
    }
}

namespace AddinExpress.OL
{
    public enum ADXOlInspectorItemTypes { inspectoritemtypes_MailItem = 1 }
    public enum ADXOlInspectorLayout { inspectorlayout_Normal }
    public enum ADXOlInspectorMode { inspectormode_Compose = 1, inspectormode_Read = 2 }

    /// <summary>A pane in an inspector window.</summary>
    public class ADXOlForm : Form
    {
        public object OutlookAppObj;
        /// <summary>The inspector the pane sits in.</summary>
        public object InspectorObj;
    }

    public class ADXOlFormsCollectionItem : Component
    {
        public List<string> FolderNames = new List<string>();
        public string FormClassName;
        public ADXOlInspectorItemTypes InspectorItemTypes;
        public ADXOlInspectorLayout InspectorLayout;
        public ADXOlInspectorMode InspectorMode;
        public bool UseOfficeThemeForBackground;
        public bool Enabled = true;

        public ADXOlFormsCollectionItem(IContainer container)
        {
            container.Add(this);
        }
    }

    /// <summary>Creates each enabled item's form by its class name in every inspector whose mail, mode and folder match.</summary>
    public class ADXOlFormsManager : Component
    {
        public delegate void OnComponentInitialize_EventHandler();
        public event OnComponentInitialize_EventHandler OnInitialize;
        public List<ADXOlFormsCollectionItem> Items = new List<ADXOlFormsCollectionItem>();
        AddinExpress.MSO.ADXAddinModule owner;

        public ADXOlFormsManager(IContainer container)
        {
            container.Add(this);
        }

        public void SetOwner(AddinExpress.MSO.ADXAddinModule module)
        {
            owner = module;
        }

        internal void Connect(Outlook._Application app)
        {
            if (OnInitialize != null) OnInitialize();
            app.Inspectors.NewInspector += inspector =>
            {
                Outlook._MailItem mail = inspector.CurrentItem as Outlook._MailItem;
                string folder = AddinExpress.MSO.ADXOutlookAppEvents.FolderName(inspector);
                foreach (ADXOlFormsCollectionItem item in Items)
                {
                    ADXOlInspectorMode mode = mail != null && mail.Sent ? ADXOlInspectorMode.inspectormode_Read : ADXOlInspectorMode.inspectormode_Compose;
                    if (!item.Enabled || mail == null || mode != item.InspectorMode) continue;
                    if (item.FolderNames.Count > 0 && !item.FolderNames.Contains(folder)) continue;
                    ADXOlForm form = (ADXOlForm)Activator.CreateInstance(owner.GetType().Assembly.GetType(item.FormClassName));
                    form.OutlookAppObj = app;
                    form.InspectorObj = inspector;
                    form.TopLevel = false;
                    form.FormBorderStyle = FormBorderStyle.None;
                    // This stub always docks the form at the top of the inspector, whatever
                    // InspectorLayout and UseOfficeThemeForBackground say. In Add-in Express those
                    // settings choose the pane's region and its background.
                    form.Dock = DockStyle.Top;
                    inspector.Controls.Add(form);
                    form.Show();
                }
            };
        }
    }
}
