/*
 * Outlook add-in module that picks a sender address for each new or inline-reply mail, stores it
 * in the item's "Send as" user property, and at send time writes the matching profile's display
 * string into a "Sent as" property and an X-ChangeSender internet-header property. The Startup
 * handler creates the shared Settings and License objects, and the other handlers dereference
 * them. Explorer selection changes remember the last selected mail in GlobalLastMail. When a
 * compose inspector or inline response opens, that mail's To/CC headers, an extra header and its
 * first recipient are compared with the configured profiles to choose a reply sender. Header reads
 * and writes go through raw MAPI calls on manually allocated unmanaged memory, and log keeps a
 * rolling text file in the roaming application data folder.
 */
using System;
using Outlook = Microsoft.Office.Interop.Outlook;
using AddinExpress.OL;
using AddinExpress.MSO;
using Seldenix;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;


namespace ChangeSender
{
	[ProgId("ChangeSender.AddinModule")]
	[Guid("82AD9622-6DF3-4E06-B367-DD5B3BBF343D")]

	public partial class AddinModule : ADXAddinModule
	{
        /// <summary>
        /// Lock object for log, so concurrent calls cannot interleave the rename, copy and delete
        /// steps on the same pair of log files.
        /// </summary>
        private object fileLock=new Object();
		/// <summary>
		/// Created and loaded only in the Startup handler; DoItemSend and the inspector and
		/// inline-response handlers all read it, so they depend on Startup having run first.
		/// </summary>
		public cSettings Settings;
        private ADXOlExplorerMainMenu adxOlExplorerMainMenu1;
        private ADXCommandBarPopup adxCommandBarPopup2;
        private ADXCommandBarButton adxCommandBarButton2;
        private ADXCommandBarPopup adxCommandBarPopup1;
        private ADXCommandBarPopup adxCommandBarPopup3;
        private ADXCommandBarButton adxCommandBarButton1;
        private ADXOlFormsCollectionItem adxOlFormsSentAs;

		/// <summary>
		/// Created in Startup from the loaded settings; DoItemSend checks it through
		/// CurrentInstance before it changes any mail.
		/// </summary>
		public Seldenix.Licensing License;

		private AddinExpress.MSO.ADXOutlookAppEvents adxOutlookEvents;
		private AddinExpress.OL.ADXOlFormsManager adxOlFormsManager1;
		private AddinExpress.OL.ADXOlFormsCollectionItem adxOlFormsCollectionItem1;
		private System.ComponentModel.IContainer components;

        /// <summary>
        /// Written by the explorer selection handler and read by the inspector and inline-response
        /// handlers as the original of a reply; null means no mail was selected, and those handlers
        /// then treat the item as a new message.
        /// </summary>
        public Outlook.MailItem GlobalLastMail;

        /// <summary>
        /// Property-set GUID passed to GetIDsFromNames in SetHeader, so the named property is
        /// created in the internet-header namespace under the given header name.
        /// </summary>
        private string PS_INTERNET_HEADERS = "{00020386-0000-0000-C000-000000000046}";
	
        //debugging
        public void log(string Comment)
        {

            // Appends one timestamped line to the log in the roaming application data folder. On
            // every call the file is rotated through a ".old" copy and trimmed to its last
            // LogHistory lines. The leading backslash lets the file name be appended directly to
            // the folder path.
            String LogFileName = @"\ChangeSenderLoader.log";
            // Upper bound on the lines left after each write, the new entry included.
            Int32 LogHistory = 1000;
            lock (fileLock)
            {
                // Only IOException is caught; any other exception from the file calls propagates
                // to the caller of log.
                try
                {
                    //the directory selected does not matter, just don't save it in the install dir (admin rights-> need uac)
                    //use special folder -> always available (appdata)
                    string applicationData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    string myCurFile = applicationData + LogFileName;
                    String oldpath = myCurFile + ".old";

                    if (!System.IO.Directory.Exists(applicationData))
                    {
                        System.IO.Directory.CreateDirectory(applicationData);
                    }

                    // Creating an empty file first gives the Move below a source on the very first
                    // call.
                    if (!System.IO.File.Exists(myCurFile))
                    {
                        System.IO.File.CreateText(myCurFile).Close();
                    }

                    // The previous ".old" copy is removed first because File.Move fails when the
                    // target already exists.
                    if (System.IO.File.Exists(oldpath))
                    {
                        System.IO.File.Delete(oldpath);
                    }
                    // The current file becomes ".old" and a fresh empty file replaces it; the tail
                    // of ".old" is copied back below and ".old" is then deleted.
                    System.IO.File.Move(myCurFile, oldpath);
                    System.IO.File.CreateText(myCurFile).Close();

                    // The first pass only counts lines so the second pass knows where the kept
                    // tail begins.
                    Int32 numLines = 0;
                    using (System.IO.StreamReader file = new System.IO.StreamReader(oldpath))
                    {
                        while (file.ReadLine() != null)
                        {
                            numLines++;
                        }
                    }

                    //read LogHistory amount lines into new file.
                    using (System.IO.StreamWriter outputfile = System.IO.File.AppendText(myCurFile))
                    {
                        Int32 i = 0;
                        string line;
                        using (System.IO.StreamReader file = new System.IO.StreamReader(oldpath))
                        {
                            while ((line = file.ReadLine()) != null)
                            {
                                // Keeps lines whose index exceeds numLines - LogHistory. With 1500
                                // old lines, indices 501 to 1499 survive, which is 999 lines, and
                                // the new entry makes 1000. With fewer than 1000 old lines the
                                // bound is negative and every line is kept.
                                if (i > numLines - LogHistory)
                                {
                                    outputfile.WriteLine(line);
                                }
                                i++;
                            }
                        }


                        //delete old file.
                        System.IO.File.Delete(oldpath);

                        //add new line.
                        outputfile.WriteLine(DateTime.Now.ToString() + ":" + Comment);
                        outputfile.Flush();
                        outputfile.Close();
                    }
                }
                catch (System.IO.IOException)
                {
                }
            }
        }


		/// <summary>
		/// Designer components are created and events are wired here; Settings and License stay
		/// null until the Startup event fires.
		/// </summary>
		public AddinModule()
		{
			InitializeComponent();
		}

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.adxOutlookEvents = new AddinExpress.MSO.ADXOutlookAppEvents(this.components);
            this.adxOlFormsManager1 = new AddinExpress.OL.ADXOlFormsManager(this.components);
            this.adxOlFormsCollectionItem1 = new AddinExpress.OL.ADXOlFormsCollectionItem(this.components);
            this.adxOlFormsSentAs = new AddinExpress.OL.ADXOlFormsCollectionItem(this.components);
            this.adxOlExplorerMainMenu1 = new AddinExpress.MSO.ADXOlExplorerMainMenu(this.components);
            this.adxCommandBarPopup2 = new AddinExpress.MSO.ADXCommandBarPopup(this.components);
            this.adxCommandBarButton2 = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.adxCommandBarPopup1 = new AddinExpress.MSO.ADXCommandBarPopup(this.components);
            this.adxCommandBarPopup3 = new AddinExpress.MSO.ADXCommandBarPopup(this.components);
            this.adxCommandBarButton1 = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            // 
            // adxOutlookEvents
            // 
            this.adxOutlookEvents.ItemSend += new AddinExpress.MSO.ADXOlItemSend_EventHandler(this.adxOutlookEvents_ItemSend);
            this.adxOutlookEvents.NewInspector += new AddinExpress.MSO.ADXOlInspector_EventHandler(this.adxOutlookEvents_NewInspector);
            this.adxOutlookEvents.ExplorerSelectionChange += new AddinExpress.MSO.ADXOlExplorer_EventHandler(this.adxOutlookEvents_ExplorerSelectionChange);
            this.adxOutlookEvents.Startup += new System.EventHandler(this.adxOutlookEvents_Startup);
            this.adxOutlookEvents.ExplorerInlineResponse += new AddinExpress.MSO.ADXOlExplorerInlineResponse_EventHandler(this.adxOutlookEvents_ExplorerInlineResponse);
            // 
            // adxOlFormsManager1
            // 
            this.adxOlFormsManager1.Items.Add(this.adxOlFormsCollectionItem1);
            this.adxOlFormsManager1.Items.Add(this.adxOlFormsSentAs);
            this.adxOlFormsCollectionItem1.FormClassName = "ChangeSender.FormSendAs";
            this.adxOlFormsCollectionItem1.InspectorItemTypes = AddinExpress.OL.ADXOlInspectorItemTypes.inspectoritemtypes_MailItem;
            this.adxOlFormsCollectionItem1.InspectorLayout = AddinExpress.OL.ADXOlInspectorLayout.inspectorlayout_Normal;
            this.adxOlFormsCollectionItem1.InspectorMode = AddinExpress.OL.ADXOlInspectorMode.inspectormode_Compose;
            this.adxOlFormsSentAs.FolderNames.AddRange(new string[] {
            "Personal Folders\\Sent Items"});
            this.adxOlFormsSentAs.FormClassName = "ChangeSender.FormSentAs";
            this.adxOlFormsSentAs.InspectorItemTypes = AddinExpress.OL.ADXOlInspectorItemTypes.inspectoritemtypes_MailItem;
            this.adxOlFormsSentAs.InspectorLayout = AddinExpress.OL.ADXOlInspectorLayout.inspectorlayout_Normal;
            this.adxOlFormsSentAs.InspectorMode = AddinExpress.OL.ADXOlInspectorMode.inspectormode_Read;
            this.adxOlFormsSentAs.UseOfficeThemeForBackground = true;
            this.adxOlFormsManager1.OnInitialize += new AddinExpress.OL.ADXOlFormsManager.OnComponentInitialize_EventHandler(this.adxOlFormsManager1_OnInitialize);
            this.adxOlFormsManager1.SetOwner(this);
            // 
            // adxOlExplorerMainMenu1
            // 
            this.adxOlExplorerMainMenu1.CommandBarName = "Menu Bar";
            this.adxOlExplorerMainMenu1.CommandBarTag = "78463ecf-c60a-4aa2-9232-1c3597c9deb6";
            this.adxOlExplorerMainMenu1.Controls.Add(this.adxCommandBarPopup2);
            this.adxOlExplorerMainMenu1.Controls.Add(this.adxCommandBarPopup1);
            this.adxOlExplorerMainMenu1.Temporary = true;
            this.adxOlExplorerMainMenu1.UpdateCounter = 2;
            this.adxOlExplorerMainMenu1.UseForRibbon = true;
            // 
            // adxCommandBarPopup2
            // 
            this.adxCommandBarPopup2.Caption = "?";
            this.adxCommandBarPopup2.Controls.Add(this.adxCommandBarButton2);
            this.adxCommandBarPopup2.ControlTag = "6ad83917-5bae-4e4e-b03e-851371849564";
            this.adxCommandBarPopup2.Id = 30010;
            this.adxCommandBarPopup2.Temporary = true;
            this.adxCommandBarPopup2.UpdateCounter = 2;
            // 
            // adxCommandBarButton2
            // 
            this.adxCommandBarButton2.BeforeID = 927;
            this.adxCommandBarButton2.BeginGroup = true;
            this.adxCommandBarButton2.Caption = "ChangeSender Info";
            this.adxCommandBarButton2.ControlTag = "31e5d1b4-d801-4f6c-9bf4-315dbe84ec1c";
            this.adxCommandBarButton2.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxCommandBarButton2.Temporary = true;
            this.adxCommandBarButton2.UpdateCounter = 8;
            this.adxCommandBarButton2.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.adxCommandBarButton2_Click);
            // 
            // adxCommandBarPopup1
            // 
            this.adxCommandBarPopup1.ControlTag = "f40c1933-2be8-4b63-beb1-91d4371dc85f";
            this.adxCommandBarPopup1.Temporary = true;
            // 
            // adxCommandBarPopup3
            // 
            this.adxCommandBarPopup3.ControlTag = "29b2bcef-e3a3-42b5-a511-f5295430b949";
            // 
            // adxCommandBarButton1
            // 
            this.adxCommandBarButton1.ControlTag = "ad848a86-0dae-4b16-b752-d1f2c3769b47";
            this.adxCommandBarButton1.ImageTransparentColor = System.Drawing.Color.Transparent;
            // 
            // AddinModule
            // 
            this.AddinName = "ChangeSender";
            this.HandleShortcuts = true;
            this.PageTitle = "ChangeSender";
            this.PageType = "ChangeSender.CSPropertyPage";
            this.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaOutlook;

        }
        /// <summary>
        /// Creates the container lazily if InitializeComponent has not assigned it yet, so callers
        /// never receive null.
        /// </summary>
        public override System.ComponentModel.IContainer GetContainer() {
            if (components == null)
                components = new System.ComponentModel.Container();
            return components;
        }

       
       
        /// <summary>
        /// Invoked when the assembly is registered for COM, for example by regasm, and hands
        /// registration of the add-in to the framework.
        /// </summary>
        [System.Runtime.InteropServices.ComRegisterFunctionAttribute()]
        public static void AddinRegister(System.Type t)
        {
            AddinExpress.MSO.ADXAddinModule.ADXRegister(t);
        }

        /// <summary>
        /// Counterpart run on COM unregistration to remove what AddinRegister wrote.
        /// </summary>
        [System.Runtime.InteropServices.ComUnregisterFunctionAttribute()]
        public static void AddinUnregister(System.Type t)
        {
            AddinExpress.MSO.ADXAddinModule.ADXUnregister(t);
        }

        /// <summary>
        /// Adds no behaviour beyond the base implementation.
        /// </summary>
        public override void UninstallControls()
        {
            base.UninstallControls();
        }

        #endregion

        //helper
        public Outlook._Application OutlookApp
		{
			// Returns null when the host is not Outlook, because of the as cast.
			get{ return HostApplication as Outlook._Application;}
		}

        /// <summary>
        /// Runs at send time from the ItemSend handler. Every return statement yields true, so the
        /// send is never cancelled here. It returns without touching the item when the add-in is
        /// disabled or hidden, or when the license is invalid. Otherwise it reads the "Send as"
        /// property set earlier by the inspector handlers and stamps the matching profile's display
        /// string on the mail.
        /// </summary>
        internal bool DoItemSend(object sender, object item)
        {
            if (Settings.Disable_Addin) //addin killswitch
            {
                return true;
            }

            if (Settings.Hide_Addin) //addin killswitch
            {
                return true;
            }

            // Only a valid license lets the mail be stamped, and the trial warning below is
            // reached only in that case.
            if (!((AddinModule.CurrentInstance as AddinModule).License).Is_valid()) //no valid license
            {
                return true;
            }

            ((AddinModule.CurrentInstance as AddinModule).License).Maybe_warn_about_5_days_trial_left();

            if (item is Outlook.MailItem)
            {
                log("doitemsend");
                Outlook.MailItem itm = item as Outlook.MailItem;

                // Set by the inspector or inline-response handlers when the mail was composed; a
                // mail that never went through them has no such property and is only logged.
                Outlook.UserProperty prop = itm.UserProperties.Find("Send as", Outlook.OlUserPropertyType.olText);

                if (prop != null)
                {
                    // The value is converted to text and must pass IsValidEmail before anything is
                    // stamped.
                    string RealSender = prop.Value.ToString();

                    //if the setting is set
                    if (Email_Utilities.IsValidEmail(RealSender))
                    {

                        //search profile for displayname -> set send as
                        string DisplayName = "";

                        // The first profile whose address is exactly equal wins; this comparison
                        // is case-sensitive, unlike the To/CC match in the inspector handler. If
                        // no profile matches, DisplayName stays empty and the empty string is
                        // written below.
                        foreach (cMailprofile p in Settings.Profiles)
                        {
                            if (p.emailaddress == RealSender)
                            {
                                DisplayName = p.combined_string();
                                break;
                            }
                        }

                        {


                            // Find before Add creates the property only once, so a mail sent again
                            // keeps a single "Sent as" entry that is overwritten.
                            Outlook.UserProperty SA = itm.UserProperties.Find("Sent as", Outlook.OlUserPropertyType.olText);
                            if (SA == null)
                            {
                                itm.UserProperties.Add("Sent as", Outlook.OlUserPropertyType.olText);
                            }
                            itm.UserProperties.Item("Sent as").Value = DisplayName;
                            // Writes the same display string as a named internet-header property
                            // on the underlying MAPI message.
                            SetHeader(itm.MAPIOBJECT, "X-ChangeSender", DisplayName);

                            //binding with the exchange system not updated without this hack:
                            itm.Subject = itm.Subject;
                            log("xchangesender " + DisplayName);

                        }


                    }

                }
                else
                {
                    log("UPSendAs==null");
                }
            }
            return true;
        }

        /// <summary>
        /// Writes one string-valued named property to a MAPI message. It builds a MAPINAMEID in
        /// unmanaged memory, asks GetIDsFromNames for the property tag, forces the tag's type to an
        /// 8-bit string, sets the value with SetProps and saves. If itemObj does not expose
        /// IMAPIProp, or either MAPI call returns nonzero, it returns quietly without changing the
        /// message.
        /// </summary>
        private void SetHeader(Object itemObj, string headerName, string _value)
        {
            IMAPIProp mapiItem = itemObj as IMAPIProp;
            if (mapiItem != null)
            {
                // Each pointer starts at Zero so the finally block frees only what was allocated
                // before any failure.
                IntPtr iidPtr = IntPtr.Zero;
                IntPtr lpszNameString = IntPtr.Zero;
                IntPtr lpPropValuePtr = IntPtr.Zero;
                IntPtr lpContentsPtr=IntPtr.Zero;
                IntPtr problems = IntPtr.Zero;
                IntPtr nameIDsPtr = IntPtr.Zero;
                IntPtr propTagsPtr = IntPtr.Zero;


                try
                {
                    //set all
                    SPropValue PropArray =new SPropValue();
                    MAPINAMEID NameArray =new MAPINAMEID();

                    //get a new custom prop ID
                    //init
                    Guid iid = new Guid(PS_INTERNET_HEADERS);
                    nameIDsPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(MAPINAMEID)));
                    iidPtr = Marshal.AllocHGlobal(Marshal.SizeOf(iid));
                    Marshal.StructureToPtr(iid, iidPtr, false);
                    NameArray.lpguid = iidPtr;
                    // Kind 1 marks a string name (MNID_STRING), which matches the lpwstrName field
                    // filled below.
                    NameArray.ulKind = 1;
                    // Unicode, because the lpwstrName field of MAPINAMEID holds a wide string.
                    lpszNameString = Marshal.StringToHGlobalUni(headerName);
                    NameArray.lpwstrName = lpszNameString;
                    Marshal.StructureToPtr(NameArray, nameIDsPtr, false);

                    // One name is resolved, and flag 2 (MAPI_CREATE) asks MAPI to create the
                    // mapping if the name is new. A zero HRESULT means success.
                    if (mapiItem.GetIDsFromNames(1, ref nameIDsPtr, 2, out propTagsPtr) == 0)
                    {
                        // The first 32-bit value of the returned tag array is its count. The
                        // single tag follows at offset 4.
                        Int32 tagCount = Marshal.ReadInt32(propTagsPtr);

                        // Any count other than exactly one tag leaves the message unchanged.
                        if (tagCount == 1)
                        {
                            // The tag is read at offset 4 using a 64-bit address sum, so the
                            // pointer arithmetic also holds in a 64-bit process.
                            UInt32 pt = (UInt32)Marshal.ReadInt32(new IntPtr(propTagsPtr.ToInt64() + 4));
                            // Keeps the property id in the high 16 bits and replaces the type in
                            // the low 16 bits with 0x1E, the MAPI 8-bit string type. This matches
                            // the ANSI buffer used as the value below; for example, a returned tag
                            // 0x8005001F becomes 0x8005001E.
                            pt = ((pt & 0xFFFF0000) | 0x1E);
                            lpPropValuePtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SPropValue)));
                            PropArray.ulPropTag = pt;
                            PropArray.dwAlignPad = 0;
                            lpContentsPtr = Marshal.StringToHGlobalAnsi(_value);
                            // The SPropValue carries the ANSI string pointer widened to a 64-bit
                            // integer.
                            PropArray.Value = lpContentsPtr.ToInt64();
                            Marshal.StructureToPtr(PropArray, lpPropValuePtr, false);

                            // Only when the property was set, signalled by a zero HRESULT, is the
                            // message saved.
                            if (mapiItem.SetProps(1, lpPropValuePtr, out problems) == 0)
                            {
                                try
                                {
                                    // Flag 2 (KEEP_OPEN_READWRITE) leaves the message open for
                                    // further changes; any save exception is swallowed so the send
                                    // continues.
                                    mapiItem.SaveChanges(2);
                                }
                                catch { }
                            }
                        }
                    }
                }
                finally
                {
                    // Buffers from AllocHGlobal and the StringToHGlobal calls go back through
                    // FreeHGlobal; only the tag array, which MAPI allocated, is released with
                    // MAPIFreeBuffer below.
                    if (lpContentsPtr != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(lpContentsPtr);
                    }
                    if (lpPropValuePtr != IntPtr.Zero)
                    {
                        Marshal.DestroyStructure(lpPropValuePtr, typeof(SPropValue));
                        Marshal.FreeHGlobal(lpPropValuePtr);
                    }
                    if (propTagsPtr != IntPtr.Zero)
                    {
                        // Chooses the 64-bit or 32-bit MAPI entry point from the pointer size of
                        // the running process.
                        if (IntPtr.Size == 8)
                        {
                            MAPI.MAPIFreeBuffer64(propTagsPtr); //64bit O2010
                        }
                        else
                        {
                            MAPI.MAPIFreeBuffer(propTagsPtr);
                        }
                    }
                    if (iidPtr != IntPtr.Zero)
                    {
                        Marshal.DestroyStructure(iidPtr, typeof(Guid));
                        Marshal.FreeHGlobal(iidPtr);
                    }
                    if (lpszNameString != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(lpszNameString);
                    }
                    if (nameIDsPtr != IntPtr.Zero)
                    {
                        Marshal.DestroyStructure(nameIDsPtr, typeof(MAPINAMEID));
                        Marshal.FreeHGlobal(nameIDsPtr);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the message's raw header block as an ANSI string, or an empty string if any step
        /// fails. It queries the IMessage interface from the COM object and reads one property with
        /// HrGetOneProp into a MAPI-allocated SPropValue. It then converts that value's string
        /// pointer. It also releases mapiObject's runtime wrapper before returning, so callers pass
        /// MAPIOBJECT afresh on each call.
        /// </summary>
        private string GetInternetHeaders(object mapiObject)
        {
            string headers = String.Empty;
            IntPtr lptaggedvalue = IntPtr.Zero;
            IntPtr imessage = IntPtr.Zero;

            // Any exception in this block is swallowed, leaving headers empty.
            try
            {
                // The IUnknown is needed only for the query, so it is released as soon as IMessage
                // is obtained.
                IntPtr unknown = Marshal.GetIUnknownForObject(mapiObject);
                Guid iid = new Guid("00020303-0000-0000-C000-000000000046");  //IMessage
                Marshal.QueryInterface(unknown, ref iid, out imessage);
                Marshal.Release(unknown);
                if (imessage != IntPtr.Zero)
                {
                    if (IntPtr.Size == 8)
                    {
                        MAPI.HrGetOneProp64(imessage, 0x007D001E, out lptaggedvalue);//64bit O2010
                    }
                    else
                    {
                        MAPI.HrGetOneProp(imessage, 0x007D001E, out lptaggedvalue);
                    }
                    headers = Marshal.PtrToStringAnsi(new IntPtr(((SPropValue)Marshal.PtrToStructure(lptaggedvalue, typeof(SPropValue))).Value));
                }
            }
            catch { }
            // This cleanup runs on success and on failure alike, because the catch above absorbs
            // every exception.
            if (lptaggedvalue != IntPtr.Zero)
            {
                if (IntPtr.Size == 8)
                {
                    MAPI.MAPIFreeBuffer64(lptaggedvalue); //64bit O2010
                }
                else
                {
                    MAPI.MAPIFreeBuffer(lptaggedvalue);
                }
            }
            if (imessage != IntPtr.Zero)
            {
                Marshal.Release(imessage);
            }
            Marshal.ReleaseComObject(mapiObject);
            return headers;
        }

        private string GetHeader(Object mapiObject, string headername)
        {
            string headers = this.GetInternetHeaders(mapiObject);
            string hm = headers.ToLower();
            // Requiring the preceding line break stops "to:" from matching inside names such as
            // "reply-to:"; a header on the very first line has no break before it and is not
            // found.
            string hpattern = "\r\n" + headername.ToLower() + ":";
            int hstart = hm.IndexOf(hpattern);

            if (hstart < 0)
            {
                // Fallback for blocks whose lines are separated by a bare CR; hstart then skips
                // one character instead of two.
                hpattern = "\r" + headername.ToLower() + ":";
                hstart = hm.IndexOf(hpattern);
                if (hstart < 0)
                {
                    return "";
                }
                else
                {
                    hstart++;
                }
            }
            else
            {
                hstart = hstart + 2;
            }
            // The value ends at whichever of CR or LF comes first, or at the end of the block, so
            // a folded continuation line is not included.
            int hend_r = hm.IndexOf('\r', hstart);
            if (hend_r < 0)
            {
                hend_r = hm.Length;
            }

            int hend_n = hm.IndexOf('\n', hstart);
            if (hend_n < 0)
            {
                hend_n = hm.Length;
            }
            int hend = hend_r;
            if (hend_n < hend_r)
            {
                hend = hend_n;
            }

            // Offsets come from the lower-cased copy, but the text is cut from the original, so
            // the value keeps its case; the +1 skips the colon.
            string returnvalue = headers.Substring(hstart + headername.Length + 1, hend - hstart - headername.Length - 1);
            returnvalue = returnvalue.Trim();
            return returnvalue;
        }

        private void adxOutlookEvents_ItemSend(object sender, ADXOlItemSendEventArgs e)
        {
            // Cancel is false whenever DoItemSend returns, since it returns true on every path.
            e.Cancel=!DoItemSend(this, e.Item);
        }

        /// <summary>
        /// Remembers the mail selected in the explorer as the original for the next reply; null when
        /// the selection holds no mail.
        /// </summary>
        private void adxOutlookEvents_ExplorerSelectionChange(object sender, object explorer)
        {
            GlobalLastMail = null;
            Outlook.Selection selection = (explorer as Outlook._Explorer).Selection;
            if (selection.Count > 0)
            {
                // Item is 1-based; only the first selected item is considered, and a non-mail item
                // leaves the field null.
                GlobalLastMail = selection.Item(1) as Outlook.MailItem;
            }
        }

        /// <summary>
        /// Chooses the initial sender for a mail opened in an inspector that has not been sent yet.
        /// The choice is written to the item's "Send as" user property, which DoItemSend reads
        /// later. The inline-response handler below repeats this logic, so a change to one needs
        /// the same change in the other.
        /// </summary>
        private void adxOutlookEvents_NewInspector(object sender, object inspector, string folderName)
        {
            if (inspector is Outlook.Inspector)
            {

                // Settings are reloaded for each inspector so that changes made since startup
                // apply; the compose form is then enabled or disabled to match Hide_Addin.
                Settings.LoadSettings(false);
                this.adxOlFormsCollectionItem1.Enabled = !this.Settings.Hide_Addin;

                Outlook.Inspector insp = inspector as Outlook.Inspector;

                if (insp.CurrentItem is Outlook.MailItem)
                {
                    Outlook.MailItem itm = insp.CurrentItem as Outlook.MailItem;

                    if (!itm.Sent)
                    {


                        log("new mail, profiles: " + Settings.Profiles.Count);
                        string subject = itm.Subject;
                        // Fallback chain: fixedSenderNewEmail, then Admin_default_email, then the
                        // first profile's address. If every source is empty, MainSender ends empty
                        // or null.
                        string MainSender = Settings.fixedSenderNewEmail;
                        if (MainSender == null || MainSender == "")
                        {
                            MainSender = Settings.Admin_default_email;
                        }
                        if (MainSender == null || MainSender == "")
                        {
                            if (Settings.Profiles.Count > 0)
                            {
                                MainSender = ((cMailprofile)Settings.Profiles[0]).emailaddress;
                            }
                        }
                        // A non-empty subject replaces whatever the chain produced with
                        // fixedSender, so for such mails the branches below run only when
                        // fixedSender is the empty string.
                        if (subject != null && subject != "")
                        {
                            MainSender = Settings.fixedSender;
                        }


                        // Any exception in the selection, including one from header reading or
                        // recipient access, is swallowed and leaves the mail with whatever "Send
                        // as" value it already had.
                        try
                        {
                            // A non-empty result is written at once and the reply search is
                            // skipped.
                            if (MainSender != "")
                            {
                                Outlook.UserProperty UPSendAs = itm.UserProperties.Find("Send as", Outlook.OlUserPropertyType.olText);
                                if (UPSendAs == null)
                                {
                                    itm.UserProperties.Add("Send as", Outlook.OlUserPropertyType.olText);
                                }
                                itm.UserProperties.Item("Send as").Value = MainSender;
                                log("fixedSender: " + MainSender);
                            }
                            else if (GlobalLastMail == null)//new
                            {

                                MainSender = Settings.fixedSenderNewEmail;
                                if (MainSender == null || MainSender == "")
                                {
                                    MainSender = Settings.Admin_default_email;
                                }
                                if (MainSender == null || MainSender == "")
                                {
                                    if (Settings.Profiles.Count > 0)
                                    {
                                        MainSender = ((cMailprofile)Settings.Profiles[0]).emailaddress;
                                    }
                                }
                                Outlook.UserProperty UPSendAs = itm.UserProperties.Find("Send as", Outlook.OlUserPropertyType.olText);
                                if (UPSendAs == null)
                                {
                                    itm.UserProperties.Add("Send as", Outlook.OlUserPropertyType.olText);
                                }
                                itm.UserProperties.Item("Send as").Value = MainSender;
                                log("reply no orig: " + MainSender);

                            }
                            else//reply
                            {

                                // The reply search has three stages, and each runs only if the
                                // earlier ones found nothing. First, an address in the original's
                                // To or CC headers equals a profile address. Second, a profile
                                // equals the x-changesender-recipients header. Third, a profile
                                // equals the original's first recipient.
                                bool foundfrom = false;

                                // Each GetHeader call reads MAPIOBJECT again because
                                // GetInternetHeaders releases the wrapper it is given; all header
                                // values are lower-cased here.
                                string ToValue = GetHeader(GlobalLastMail.MAPIOBJECT, "TO").ToLower();
                                ArrayList ToValues = Email_Utilities.Parse_Mailaddresses(ToValue);
                                string ToValue2 = GetHeader(GlobalLastMail.MAPIOBJECT, "CC").ToLower();
                                ToValues.AddRange(Email_Utilities.Parse_Mailaddresses(ToValue2));

                                string XChangeSenderValue = GetHeader(GlobalLastMail.MAPIOBJECT, "x-changesender-recipients").ToLower();

                                //if any tovalue or ccvalue =="from" -> sentas == from
                                foreach (string str in ToValues)
                                {
                                    // The comparison ignores case, and the outer loop follows
                                    // header order, so the first To or CC address that matches any
                                    // profile decides; the profile's own spelling of the address
                                    // is stored.
                                    foreach (cMailprofile p in Settings.Profiles)
                                    {
                                        if (p.emailaddress.ToLower() == str.ToLower())
                                        {
                                            foundfrom = true;
                                            Outlook.UserProperty UPSendAs = itm.UserProperties.Find("Send as", Outlook.OlUserPropertyType.olText);
                                            if (UPSendAs == null)
                                            {
                                                itm.UserProperties.Add("Send as", Outlook.OlUserPropertyType.olText);
                                            }
                                            itm.UserProperties.Item("Send as").Value = p.emailaddress;
                                            log("foundfrom: " + p.emailaddress);
                                            break;
                                        }
                                    }
                                    if (foundfrom)
                                    {
                                        break;
                                    }
                                }


                                //if x-changesender -> use that.
                                if (!foundfrom)
                                {
                                    foreach (cMailprofile p in Settings.Profiles)
                                    {
                                        // Here the profile address is compared as stored, so only
                                        // profiles kept in lower case can equal the lower-cased
                                        // header value.
                                        if (p.emailaddress == XChangeSenderValue.ToLower())
                                        {
                                            foundfrom = true;
                                            Outlook.UserProperty UPSendAs = itm.UserProperties.Find("Send as", Outlook.OlUserPropertyType.olText);
                                            if (UPSendAs == null)
                                            {
                                                itm.UserProperties.Add("Send as", Outlook.OlUserPropertyType.olText);
                                            }
                                            itm.UserProperties.Item("Send as").Value = p.emailaddress;
                                            log("foundxheader: " + p.emailaddress);
                                            break;
                                        }
                                    }

                                    if (!foundfrom)
                                    {

                                        // Recipients is 1-based; a mail without recipients throws
                                        // here, and the outer catch leaves "Send as" unchanged.
                                        string to = GlobalLastMail.Recipients.Item(1).Address;

                                        if (Email_Utilities.IsValidEmail(to))
                                        {
                                            //in profiles?
                                            foreach (cMailprofile p in Settings.Profiles)
                                            {
                                                // Again the profile side is compared as stored,
                                                // against the lower-cased recipient address.
                                                if (p.emailaddress == to.ToLower())
                                                {
                                                    foundfrom = true;
                                                    Outlook.UserProperty UPSendAs = itm.UserProperties.Find("Send as", Outlook.OlUserPropertyType.olText);
                                                    if (UPSendAs == null)
                                                    {
                                                        itm.UserProperties.Add("Send as", Outlook.OlUserPropertyType.olText);
                                                    }
                                                    itm.UserProperties.Item("Send as").Value = p.emailaddress;
                                                    log("foundorigreceip: " + p.emailaddress);
                                                    break;
                                                }
                                            }
                                        }
                                    }

                                }

                            }

                        }
                        catch (System.Exception)
                        {
                        }

                    }


                }

            }

        }

        /// <summary>
        /// Applies the same sender selection as the inspector handler to replies written inline in
        /// the reading pane, where no new inspector opens. Here the settings reload and form toggle
        /// happen before the sent check and the item-type test comes first.
        /// </summary>
        private void adxOutlookEvents_ExplorerInlineResponse(object sender, object itemObject)
        {
            log("ExplorerInlineResponse");
            if (itemObject is Outlook._MailItem)
            {
                Outlook._MailItem itm = itemObject as Outlook._MailItem;
                Settings.LoadSettings(false);
                this.adxOlFormsCollectionItem1.Enabled = !this.Settings.Hide_Addin;

                if (!itm.Sent)
                {


                    log("new mail, profiles: " + Settings.Profiles.Count);
                    string subject = itm.Subject;
                    string MainSender = Settings.fixedSenderNewEmail;
                    if (MainSender == null || MainSender == "")
                    {
                        MainSender = Settings.Admin_default_email;
                    }
                    if (MainSender == null || MainSender == "")
                    {
                        if (Settings.Profiles.Count > 0)
                        {
                            MainSender = ((cMailprofile)Settings.Profiles[0]).emailaddress;
                        }
                    }
                    if (subject != null && subject != "")
                    {
                        MainSender = Settings.fixedSender;
                    }


                    try
                    {
                        if (MainSender != "")
                        {
                            Outlook.UserProperty UPSendAs = itm.UserProperties.Find("Send as", Outlook.OlUserPropertyType.olText);
                            if (UPSendAs == null)
                            {
                                itm.UserProperties.Add("Send as", Outlook.OlUserPropertyType.olText);
                            }
                            itm.UserProperties.Item("Send as").Value = MainSender;
                            log("fixedSender: " + MainSender);
                        }
                        else if (GlobalLastMail == null)//new
                        {

                            MainSender = Settings.fixedSenderNewEmail;
                            if (MainSender == null || MainSender == "")
                            {
                                MainSender = Settings.Admin_default_email;
                            }
                            if (MainSender == null || MainSender == "")
                            {
                                if (Settings.Profiles.Count > 0)
                                {
                                    MainSender = ((cMailprofile)Settings.Profiles[0]).emailaddress;
                                }
                            }
                            Outlook.UserProperty UPSendAs = itm.UserProperties.Find("Send as", Outlook.OlUserPropertyType.olText);
                            if (UPSendAs == null)
                            {
                                itm.UserProperties.Add("Send as", Outlook.OlUserPropertyType.olText);
                            }
                            itm.UserProperties.Item("Send as").Value = MainSender;
                            log("reply no orig: " + MainSender);

                        }
                        else//reply
                        {

                            bool foundfrom = false;

                            // The original is taken from GlobalLastMail, the last explorer
                            // selection, not from the inline item itself.
                            string ToValue = GetHeader(GlobalLastMail.MAPIOBJECT, "TO").ToLower();
                            ArrayList ToValues = Email_Utilities.Parse_Mailaddresses(ToValue);
                            string ToValue2 = GetHeader(GlobalLastMail.MAPIOBJECT, "CC").ToLower();
                            ToValues.AddRange(Email_Utilities.Parse_Mailaddresses(ToValue2));

                            string XChangeSenderValue = GetHeader(GlobalLastMail.MAPIOBJECT, "x-changesender-recipients").ToLower();

                            //if any tovalue or ccvalue =="from" -> sentas == from
                            foreach (string str in ToValues)
                            {
                                foreach (cMailprofile p in Settings.Profiles)
                                {
                                    if (p.emailaddress.ToLower() == str.ToLower())
                                    {
                                        foundfrom = true;
                                        Outlook.UserProperty UPSendAs = itm.UserProperties.Find("Send as", Outlook.OlUserPropertyType.olText);
                                        if (UPSendAs == null)
                                        {
                                            itm.UserProperties.Add("Send as", Outlook.OlUserPropertyType.olText);
                                        }
                                        itm.UserProperties.Item("Send as").Value = p.emailaddress;
                                        log("foundfrom: " + p.emailaddress);
                                        break;
                                    }
                                }
                                if (foundfrom)
                                {
                                    break;
                                }
                            }


                            //if x-changesender -> use that.
                            if (!foundfrom)
                            {
                                foreach (cMailprofile p in Settings.Profiles)
                                {
                                    if (p.emailaddress == XChangeSenderValue.ToLower())
                                    {
                                        foundfrom = true;
                                        Outlook.UserProperty UPSendAs = itm.UserProperties.Find("Send as", Outlook.OlUserPropertyType.olText);
                                        if (UPSendAs == null)
                                        {
                                            itm.UserProperties.Add("Send as", Outlook.OlUserPropertyType.olText);
                                        }
                                        itm.UserProperties.Item("Send as").Value = p.emailaddress;
                                        log("foundxheader: " + p.emailaddress);
                                        break;
                                    }
                                }

                                if (!foundfrom)
                                {

                                    // Only the first recipient of the remembered mail is checked;
                                    // a match stores the profile's address.
                                    string to = GlobalLastMail.Recipients.Item(1).Address;

                                    if (Email_Utilities.IsValidEmail(to))
                                    {
                                        //in profiles?
                                        foreach (cMailprofile p in Settings.Profiles)
                                        {
                                            if (p.emailaddress == to.ToLower())
                                            {
                                                foundfrom = true;
                                                Outlook.UserProperty UPSendAs = itm.UserProperties.Find("Send as", Outlook.OlUserPropertyType.olText);
                                                if (UPSendAs == null)
                                                {
                                                    itm.UserProperties.Add("Send as", Outlook.OlUserPropertyType.olText);
                                                }
                                                itm.UserProperties.Item("Send as").Value = p.emailaddress;
                                                log("foundorigreceip: " + p.emailaddress);
                                                break;
                                            }
                                        }
                                    }
                                }

                            }

                        }

                    }
                    catch (System.Exception)
                    {
                    }

                }


            }

        }

		/// <summary>
		/// Runs once when Outlook starts. It builds and loads Settings and creates the License, and
		/// shows the trial-expired dialog when the add-in is enabled but unlicensed. It then
		/// revalidates online after more than 10 days and saves the settings; the other handlers
		/// rely on the Settings and License created here.
		/// </summary>
		private void adxOutlookEvents_Startup(object sender, System.EventArgs e)
		{
			log("Startup");
			this.Settings=new cSettings();

			this.Settings.LoadSettings(true);

            // The License shares this Settings instance.
            this.License=new Licensing("CHGSNDRA", this.Settings);
			bool lic=this.License.At_Program_Start();
            
			if(lic)
			{
				log("licensed");
			}
			else
			{
				log("unlicensed");
			}
			if(!this.Settings.Disable_Addin)
			{
				// The dialog is modal and blocks the rest of startup until it is closed.
				if(!lic)
				{
					log("trialexpired");
					TrialExpiredForm frm=new TrialExpiredForm();
					frm.ShowDialog();
				}
				else
				{
					this.License.Maybe_warn_about_5_days_trial_left();
				}

			}

			// Set on every start, whatever the license state, and persisted by the SaveSettings
			// call at the end.
			this.Settings.Warned_user_about_server_component=true;

			//validate licence
            DateTime last = LicensingWithoutUI.Timestring_to_DateTime(Settings.Last_Validation);
            // TimeSpan.Days counts whole days, so validation runs only after more than 10 full
            // days; a gap of 10 days and 23 hours gives 10 and skips it.
            if ((DateTime.Now - last).Days > 10)
            {
                //need new check
                log("needvalidation");
                // On failure the activation code is cleared and the trial-expired dialog is shown;
                // the cleared code is persisted by SaveSettings below.
                bool valid = this.License.Validate_license_online();
                if (!valid)
                {
                    log("failed");
                    //lizenz deaktivieren
                    Settings.Activationcode = "";
                    //und ablaufen lassen
                    TrialExpiredForm frm = new TrialExpiredForm();
                    frm.ShowDialog();
                }
                DateTime now = DateTime.Now;
                // Stored as eight digits, a four-digit year followed by a two-digit month and day,
                // the form passed to Timestring_to_DateTime above. It is updated even after a
                // failed validation, so the next check is again more than 10 days away.
                this.Settings.Last_Validation =now.Year.ToString("D4")+ now.Month.ToString("D2") + now.Day.ToString("D2");
            }

			//save everything
			Settings.SaveSettings();

		}
        /// <summary>
        /// Click handler of the "ChangeSender Info" button under the "?" popup; it opens the about
        /// dialog modally.
        /// </summary>
        private void adxCommandBarButton2_Click(object sender)
        {
            AboutBox ab=new AboutBox();
            ab.ShowDialog();
        }

		private void adxOlFormsManager1_OnInitialize()
		{
		
		}
	}
}
