/*
 * Persists per-user add-in settings: SaveSettings writes license fields, sender addresses, mail
 * profiles, flags and admin values to ChangeSender.config in roaming application data, together
 * with a validation code built by adding Base26 values of those fields, and stores the license ID
 * in the current user's registry. LoadSettings reads the file back, rebuilds the same code and
 * compares both the code and the registry ID, clearing license, sender and profile data on a
 * mismatch. It then fills in a sender for new mails and may import an admin .cfg file or ask the
 * user for one before saving again. Both methods must add the same fields, in the same order and
 * under the same conditions, or every saved file fails validation. log keeps a trimmed text log
 * that both methods write to.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;

namespace ChangeSender
{
    // SAVE SETTINGS
    public class cSettings : Seldenix.Settings_with_Licensing
    {
        #region Klassenvariablen
        // VERSION or Profile-FILE
        // THIS NR IN THIS VERSION 
        // after this point update and writing available
        private const int Config_file_version = 2;

        /// <summary>
        /// Serializes log calls on this instance only; another cSettings instance has its own lock
        /// object and is not blocked by this one.
        /// </summary>
        private object fileLock = new object();

        /// <summary>
        /// A file with this name next to the executing assembly makes Hide_Addin default to true
        /// when the config file has no Hide_Addin entry.
        /// </summary>
        private const string EnableDisableFilename = "DisableAddInForNewUsers.cfg";

        /// <summary>
        /// Log to txt-file in application-data
        /// </summary>
        /// <param name="Comment"></param>
        public void log(string Comment)
        {
            // Starts with a backslash because it is appended directly to the folder path.
            string Logfile = @"\SeldenixConfig.log";
            int LogfileLen = 1000;
            lock (fileLock)
            {
                // Only IOException is swallowed, so a failed log write never interrupts loading;
                // other exceptions such as UnauthorizedAccessException still reach the caller.
                try
                {
                    string LogFilePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                    string AktFile = LogFilePath + Logfile;
                    string OldFile = AktFile + ".old";
                    if (!Directory.Exists(LogFilePath)) Directory.CreateDirectory(LogFilePath);
                    // Creates an empty log on first use so the File.Move below has a source file.
                    if (!File.Exists(AktFile)) File.CreateText(AktFile).Close();
                    // A leftover .old file must be removed, because File.Move throws when the
                    // destination already exists.
                    if (File.Exists(OldFile)) File.Delete(OldFile);
                    System.Threading.Thread.Sleep(100);
                    // Rotation: the current log becomes the .old file and a fresh empty log is
                    // created, then the tail of the old content is copied back into it.
                    File.Move(AktFile, OldFile);
                    File.CreateText(AktFile).Close();
                    //Vorhandene Logeinträte zählen
                    int AnzLog = 0;
                    // First pass only counts lines, so the second pass knows where the kept tail
                    // starts.
                    using (StreamReader sr = new StreamReader(OldFile))
                    {
                        while (sr.ReadLine() != null) AnzLog++;
                    }
                    // AppendText opens the freshly created, empty log; the old lines are copied in
                    // first and the new entry is written last.
                    using (StreamWriter sw = File.AppendText(AktFile))
                    {
                        //Vorhandene Logeinträge prüfen
                        int cntr = 0;
                        using (StreamReader sr = new StreamReader(OldFile))
                        {
                            String line;
                            while ((line = sr.ReadLine()) != null)
                            {
                                if (cntr > AnzLog - LogfileLen) sw.WriteLine(line);
                                cntr++;
                            }
                        }
                        // The .old file is deleted only after it has been read to the end, so the
                        // next call starts with no leftover to remove.
                        File.Delete(OldFile);
                        //Neuen Log schreiben
                        sw.WriteLine(DateTime.Now.ToString() + ":" + Comment);
                        sw.Flush();
                        sw.Close();
                    }
                }
                catch (System.IO.IOException) { }
            }
        }

        #endregion

        #region public variables
        // The Mailprofiles
        public ArrayList Profiles;

        /// <summary>
        /// HIS is to enable a normal user in ADDIN, this is ONLY IN EFFECT IF ALLOWED BY ADMINISTRATOR!!
        /// </summary>
        public string fixedSender;

        /// <summary>
        /// This is the fixed from address to use when sending a NEW email and CAUSED BY THE specific ADMINISTRATORS SETTINGS
        /// </summary>
        public string fixedSenderNewEmail;

        /// <summary>
        /// Admin values are copied from an imported admin config; this one adds "ALLOWPE" to the
        /// validation code only when true.
        /// </summary>
        public bool Admin_allowProfileEdit = false;
        // The default emailaddress from the ADMIN for new users
        public string Admin_default_email;
        /// <summary>
        /// This is the fixed from address to use when RESPONDING TO an email and CAUSED BY THE specific ADMINISTRATORS SETTINGS
        /// </summary>
        public string Admin_fixedSender;
        /// <summary>
        /// This is the fixed from address to use when SENDING a NEW email and CAUSED BY THE specific ADMINISTRATORS SETTINGS
        /// </summary>
        public string Admin_fixedSenderNewEmail;
        /// <summary>
        /// Set by LoadSettings when no admin config is found and the add-in is hidden or the user
        /// cancels the dialog; SaveSettings never writes it, so it lasts only for this instance.
        /// </summary>
        public bool Disable_Addin = false;

        /// <summary>
        /// Stored under the key "LV", included in the validation code, and cleared when validation
        /// fails.
        /// </summary>
        public string Last_Validation;
        /// <summary>
        /// Persisted but not part of the validation code, so it survives edits to the file.
        /// </summary>
        public bool Work_without_AD_connection = false;

        /// <summary>
        /// Warning showen?
        /// </summary>
        public bool Warned_user_about_server_component = false;

        /// <summary>
        /// mechanism not to load config many times
        /// </summary>
        private bool already_loaded = false;

        /// <summary>
        /// Not persisted; LoadSettings fills it from Admin_default_email or from the name of a
        /// *.cfg file in application data.
        /// </summary>
        public string own_emailaddress;

        public string own_full_name;

        /// <summary>
        /// Only the value false adds "AUTOSIG" to the validation code.
        /// </summary>
        public bool autoselect_signatures = true;

        /// <summary>
        /// Persisted but not part of the validation code; its default comes from the marker file
        /// next to the assembly.
        /// </summary>
        public bool Hide_Addin = false;
        #endregion

        #region Konstruktor
        /// <summary>
        /// Sender strings start as empty and Profiles as an empty list; the admin strings and
        /// Last_Validation remain null until LoadSettings assigns them.
        /// </summary>
        public cSettings()
        {
            fixedSender = "";
            fixedSenderNewEmail = "";
            Profiles = new ArrayList();
            Warned_user_about_server_component = false;
            Hide_Addin = false;
            already_loaded = false;
            autoselect_signatures = true;
        }
        #endregion

        #region Speichern der Konfiguration
        public override void SaveSettings()
        {
            System.GC.Collect();
            // Same path that LoadSettings tries first.
            string filename = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\ChangeSender.config";

            // prepare validationcode
            Base26Calculations.Base26 v = new Base26Calculations.Base26(this.ID) +
                new Base26Calculations.Base26(this.Code) +
                new Base26Calculations.Base26(this.Init) +
                new Base26Calculations.Base26(this.Activationcode) +
                new Base26Calculations.Base26(this.LicensedUntil);
            v += new Base26Calculations.Base26(this.fixedSender);
            v += new Base26Calculations.Base26(this.fixedSenderNewEmail);
            v += new Base26Calculations.Base26(this.Last_Validation);
            // Every entry in Profiles must be a cMailprofile; the as cast gives null for any other
            // object, and reading its emailaddress then throws.
            for (int i = 0; i < this.Profiles.Count; i++)
            {
                cMailprofile p = (this.Profiles[i] as cMailprofile);
                v += new Base26Calculations.Base26(p.emailaddress);
                v += new Base26Calculations.Base26(p.decorative_name);
                if (p.from_AD) v += new Base26Calculations.Base26("FROMAD");
                if (p.display_in_options) v += new Base26Calculations.Base26("DISPLAY");
            }
            if (this.Warned_user_about_server_component) v += new Base26Calculations.Base26("WARNED");
            if (!this.Warned_about_5_days_left) v += new Base26Calculations.Base26("NOFIFE");
            if (this.Admin_allowProfileEdit) v += new Base26Calculations.Base26("ALLOWPE");
            v += new Base26Calculations.Base26(this.Admin_default_email);
            v += new Base26Calculations.Base26(this.Admin_fixedSender);
            v += new Base26Calculations.Base26(this.Admin_fixedSenderNewEmail);
            if (!autoselect_signatures) v += new Base26Calculations.Base26("AUTOSIG");

            // The old file is removed first and the new content is written only at Write_to_file,
            // so a failure in between leaves no roaming file, and LoadSettings then looks in local
            // application data.
            File.Delete(filename);
            symeDor.symeDor_File cf = new symeDor.symeDor_File();
            // Version 2 tells LoadSettings to include fixedSenderNewEmail and
            // Admin_fixedSenderNewEmail when it rebuilds the code; a file without this key is read
            // as version 1.
            cf.SetValue("profile", "version", Config_file_version);

            cf.SetValue("License", "ID", ID);
            cf.SetValue("License", "Code", Code);
            cf.SetValue("License", "Init", Init);
            cf.SetValue("License", "Activationcode", Activationcode);
            cf.SetValue("License", "LicensedUntil", LicensedUntil);
            cf.SetValue("config", "fixedSender", fixedSender);
            cf.SetValue("config", "fixedSenderNewEmail", fixedSenderNewEmail);
            cf.SetValue("config", "LV", Last_Validation);
            cf.SetValue("config", "Warned_user_about_server_component", Warned_user_about_server_component);
            cf.SetValue("config", "Warned_about_5_days_left", Warned_about_5_days_left);
            cf.SetValue("config", "Work_without_AD_connection", Work_without_AD_connection);
            // This count drives the read loop in LoadSettings, and each profile is written under
            // its index i.
            cf.SetValue("config", "nProfiles", Profiles.Count);


            for (int i = 0; i < Profiles.Count; i++)
            {
                cMailprofile p = Profiles[i] as cMailprofile;
                p.write_to_xml(cf, "config", i);
            }

            // write admin values also
            cf.SetValue("config", "Admin_allowProfileEdit", Admin_allowProfileEdit);
            cf.SetValue("config", "Admin_default_email", Admin_default_email);
            cf.SetValue("config", "Admin_fixedSender", Admin_fixedSender);
            cf.SetValue("config", "Admin_fixedSenderNewEmail", Admin_fixedSenderNewEmail);
            cf.SetValue("config", "autoselect_signatures", autoselect_signatures);
            cf.SetValue("config", "Hide_Addin", Hide_Addin);


            // The code is stored in the same file it protects, and LoadSettings compares it
            // against a code rebuilt from the values it reads.
            string validationcode = v.ToString();
            cf.SetValue("config", "validationcode", validationcode);

            cf.Write_to_file(filename);

            // Also write the license ID to the registry of the current user
            RegistryKey key;
            // Opens Software writable and creates SeldenixCSC if missing; the value named after
            // the Windows user name holds the ID that LoadSettings compares with the file. Unlike
            // in LoadSettings, a registry exception here propagates to the caller.
            key = Registry.CurrentUser.OpenSubKey("Software", true);
            key = key.CreateSubKey("SeldenixCSC");
            key.SetValue(Environment.UserName, ID);
            key.Close();
        }

        #endregion

        #region Laden der Konfiguration
        /// <summary>
        /// Repeated calls return at once unless ignore_cache is true; already_loaded is set before
        /// any reading, so a call that fails part way still counts as loaded.
        /// </summary>
        public override void LoadSettings(bool ignore_cache)
        {
            // if caching is to be used and already loaded => exit
            if (already_loaded && !ignore_cache) return;
            // suppress loading from serveral threads / parallel runs
            already_loaded = true;

            // Roaming application data is preferred, and the local application data path is used
            // when no roaming file exists.
            string readfromme = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\ChangeSender.config";
            if (!File.Exists(readfromme))
            {
                readfromme = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\ChangeSender.config";
            }
            log("LoadSettings from " + readfromme);
            // new
            symeDor.symeDor_File cf = new symeDor.symeDor_File(readfromme);
            // A file without a version key is treated as version 1, which changes which fields
            // enter the rebuilt validation code.
            int fileversion = cf.GetValue("profile", 
                "version", 1);
            this.ID = cf.GetValue("License", "ID", "");
            this.Code = cf.GetValue("License", "Code", "");
            this.Init = cf.GetValue("License", "Init", "");
            this.Activationcode = cf.GetValue("License", "Activationcode", "");
            this.LicensedUntil = cf.GetValue("License", "LicensedUntil", "");
            log("got: " + this.ID + "\\" + this.Init + "\\" + this.LicensedUntil);

            this.fixedSender = cf.GetValue("config", "fixedSender", "");
            this.fixedSenderNewEmail = cf.GetValue("config", "fixedSenderNewEmail", "");
            this.Last_Validation = cf.GetValue("config", "LV", "");
            Warned_user_about_server_component = cf.GetValue("config", "Warned_user_about_server_component", false);
            Warned_about_5_days_left = cf.GetValue("config", "Warned_about_5_days_left", false);
            Work_without_AD_connection = cf.GetValue("config", "Work_without_AD_connection", false);

            // Clearing first keeps a reload with ignore_cache from appending the same profiles
            // again.
            this.Profiles.Clear();
            int noofprofiles = cf.GetValue("config", "nProfiles", 0);
            log(noofprofiles.ToString() + " profiles"); 
            for (int i = 0; i < noofprofiles; i++)
            {
                cMailprofile p = new cMailprofile();
                p.read_from_xml(cf, "config", i, fileversion);
                // check if profile is contained and suppress double entry, there were some last time
                bool bContainedAlreadyThere = false;
                for (int j = 0; j < Profiles.Count; j++)
                {
                    cMailprofile p2 = this.Profiles[j] as cMailprofile;
                    if (p.emailaddress.ToLower() == p2.emailaddress.ToLower()
                        && p.decorative_name.ToLower() == p2.decorative_name.ToLower())
                    {
                        bContainedAlreadyThere = true;
                        break;
                    }
                }
                if (!bContainedAlreadyThere) this.Profiles.Add(p);
            }

            this.Admin_allowProfileEdit = cf.GetValue("config", "Admin_allowProfileEdit", false);
            this.Admin_default_email = cf.GetValue("config", "Admin_default_email", "");
            this.Admin_fixedSender = cf.GetValue("config", "Admin_fixedSender", "");
            this.Admin_fixedSenderNewEmail = cf.GetValue("config", "Admin_fixedSenderNewEmail", "");
            this.autoselect_signatures = cf.GetValue("config", "autoselect_signatures", true);

            #region AnalyzeHideAddin
            string strHide = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().CodeBase)
                + @"\" + EnableDisableFilename;
            const string PATH_PREFIX = @"file:\";
            if (strHide.IndexOf(PATH_PREFIX) == 0)
            {
                strHide = strHide.Substring(PATH_PREFIX.Length);
            }

            // The marker file only sets the default; an explicit Hide_Addin value in the config
            // file wins.
            bool defaultHideValue = System.IO.File.Exists(strHide);

            this.Hide_Addin = cf.GetValue("config", "Hide_Addin", defaultHideValue);

            #endregion

            #region analyze validation
            string validationcode;
            validationcode = cf.GetValue("config", "validationcode", "");
            // calculate the validationcode again ...
            Base26Calculations.Base26 v = new Base26Calculations.Base26(this.ID) +
                new Base26Calculations.Base26(this.Code) +
                new Base26Calculations.Base26(this.Init) +
                new Base26Calculations.Base26(this.Activationcode) +
                new Base26Calculations.Base26(this.LicensedUntil);
            v += new Base26Calculations.Base26(this.fixedSender);
            // Version-1 files were saved without these two fields in the code, so they are added
            // only for later versions; SaveSettings always adds them, and the next save therefore
            // produces a version-2 code.
            if(fileversion>1) v += new Base26Calculations.Base26(this.fixedSenderNewEmail);
            v += new Base26Calculations.Base26(this.Last_Validation);

            for (int i = 0; i < this.Profiles.Count; i++)
            {
                cMailprofile p = (this.Profiles[i] as cMailprofile);
                v += new Base26Calculations.Base26(p.emailaddress);
                v += new Base26Calculations.Base26(p.decorative_name);
                if (p.from_AD) v += new Base26Calculations.Base26("FROMAD");
                if (p.display_in_options) v += new Base26Calculations.Base26("DISPLAY");
            }
            if (this.Warned_user_about_server_component) v += new Base26Calculations.Base26("WARNED");
            if (!this.Warned_about_5_days_left) v += new Base26Calculations.Base26("NOFIFE");
            if (this.Admin_allowProfileEdit) v += new Base26Calculations.Base26("ALLOWPE");
            v += new Base26Calculations.Base26(this.Admin_default_email);
            v += new Base26Calculations.Base26(this.Admin_fixedSender);
            if (fileversion > 1) v += new Base26Calculations.Base26(this.Admin_fixedSenderNewEmail);
            if (!autoselect_signatures) v += new Base26Calculations.Base26("AUTOSIG");

            string validate = v.ToString();
            // The registry value named after the user name is tried first and the one named after
            // the machine name only if it differs from the file's ID; any registry exception
            // leaves CurrentID empty.
            string CurrentID = "";
            try
            {
                RegistryKey key;
                key = Registry.CurrentUser.OpenSubKey("Software", true);
                key = key.CreateSubKey("SeldenixCSC");
                CurrentID = key.GetValue(Environment.UserName, "") as string;
                if (CurrentID != this.ID)
                {
                    CurrentID = key.GetValue(Environment.MachineName, "") as string;
                }
                key.Close();
            }
            catch
            {
                CurrentID = "";
            }
            log("validation:" + validate + "\\" + validationcode + "\\" + this.ID + "\\" + CurrentID);
            // Fails when the rebuilt code differs or the registry ID differs; a file with an empty
            // ID passes the ID check when the registry has no value either.
            if (validate != validationcode || this.ID != CurrentID)
            {
                // destroy config-information
                log("mismatch");
                // The license fields are reset through the base class, the registry ID is kept if
                // one was found, and senders, LV and profiles are cleared; admin values and flags
                // stay as read.
                base.Settings_with_Licensing_Init();
                if (CurrentID != "")
                {
                    this.ID = CurrentID;
                }
                this.fixedSender = "";
                this.fixedSenderNewEmail = "";
                this.Last_Validation = "";
                this.Profiles = new ArrayList();
            }
            #endregion

            #region Warning and Admin Stuff

            // Shown once per user; the flag set here is written to disk only if the SaveSettings
            // call at the end is reached.
            if (!Warned_user_about_server_component && !Hide_Addin)
            {
                WelcomeForm f = new WelcomeForm();
                f.ShowDialog();
                f.Dispose();
                Warned_user_about_server_component = true;
            }


            if ((fixedSenderNewEmail == null) || (fixedSenderNewEmail == ""))
            {
                fixedSenderNewEmail = Admin_fixedSenderNewEmail;
            }
            if ((fixedSenderNewEmail == null) || (fixedSenderNewEmail == ""))
            {
                fixedSenderNewEmail = Admin_default_email;
            }
            if ((fixedSenderNewEmail == null) || (fixedSenderNewEmail == ""))
            {
                if (Profiles.Count > 0)
                {
                    fixedSenderNewEmail = (Profiles[0] as cMailprofile).emailaddress;
                }
            }

            // CASE A : Profiles present AND admin default-email set ==> finished loading profiles, leave them in place
            if (Profiles.Count > 0 && Admin_default_email != "") return;

            // CASE B - otherewise - check if user is contained in the own admin-config or the enterprise-account-admin-config

            if (own_emailaddress == "" || own_emailaddress == null)
                own_emailaddress = Admin_default_email;

            // Reached when there are no profiles or Admin_default_email is empty; a null
            // Admin_default_email counts as not empty, so loaded profiles end loading early.
            ChangeSenderAdminConfig.cChangeSenderAdminConfig CurrentConfig = new ChangeSenderAdminConfig.cChangeSenderAdminConfig();

            if (own_emailaddress == "" || own_emailaddress==null)
            {
                string[] afiles = System.IO.Directory.GetFiles(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "*.cfg");
                if (afiles.Length > 0)
                {
                    foreach (string scfg in afiles)
                    {
                        if (scfg.Contains("@"))
                        {
                            own_emailaddress = scfg.Substring(0, scfg.IndexOf(".cfg"));
                            while (own_emailaddress.IndexOf("\\") > 0) own_emailaddress = own_emailaddress.Substring(own_emailaddress.IndexOf("\\") + 1).ToLower();
                            break;
                        }
                    }
                }
            }
            // Normalizes null so the empty-string checks below cover both cases.
            if (own_emailaddress == null) own_emailaddress = "";

            // try lokal file in roaming
            if (own_emailaddress != "" && CurrentConfig.Import_from_Cfg(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +
                "\\" + own_emailaddress.ToLower() + ".cfg"))
            {
                // Import_from_Cfg is called only for a non-empty address, because &&
                // short-circuits; on success the admin values are taken from the file.
                this.Admin_allowProfileEdit = CurrentConfig.allowProfileEdit;
                this.Admin_default_email = CurrentConfig.default_email;
                this.Admin_fixedSender = CurrentConfig.fixedSender;
                this.Admin_fixedSenderNewEmail = CurrentConfig.fixedSenderNewEmail;
                if (Profiles.Count <= 1)
                {
                    Profiles.Clear();
                    foreach (cMailprofile p in CurrentConfig.Mailprofiles)
                    {
                        bool bAlreadyContained = false;
                        foreach (cMailprofile p2 in Profiles)
                        {
                            if (p.emailaddress.ToLower() == p2.emailaddress.ToLower())
                            {
                                bAlreadyContained = true;
                                break;
                            }
                        }
                        if (!bAlreadyContained) Profiles.Add(p);
                    }
                }
                
            }
            else
            {
 
                // When the add-in is hidden, a missing admin config disables it silently instead
                // of showing a dialog.
                if (Hide_Addin)
                {
                    Disable_Addin = true;
                }
                else
                {
                    // Case C - not found, ask the user for the configuration
                    FormNeedCFG formNeedCFG = new FormNeedCFG();
                    // The form receives the same CurrentConfig object, and after OK the values are
                    // read back from it.
                    formNeedCFG.currentconfig = CurrentConfig;
                    // After OK the profiles are replaced in every case, unlike the import path,
                    // which replaces them only when at most one is present; Cancel disables the
                    // add-in.
                    if (formNeedCFG.ShowDialog() == DialogResult.OK)
                    {
                        this.Admin_allowProfileEdit = CurrentConfig.allowProfileEdit;
                        this.Admin_default_email = CurrentConfig.default_email;
                        this.Admin_fixedSender = CurrentConfig.fixedSender;
                        this.Admin_fixedSenderNewEmail = CurrentConfig.fixedSenderNewEmail;
                        Profiles.Clear();
                        foreach (cMailprofile p in CurrentConfig.Mailprofiles)
                        {
                            bool bAlreadyContained = false;
                            foreach (cMailprofile p2 in Profiles)
                            {
                                if (p.emailaddress.ToLower() == p2.emailaddress.ToLower())
                                {
                                    bAlreadyContained = true;
                                    break;
                                }
                            }
                            if (!bAlreadyContained) Profiles.Add(p);
                        }
                    }
                    else
                    {
                        this.Disable_Addin = true;
                    }
                    formNeedCFG.Dispose();
                }
            }
            // The fallback chain runs again because the import or the dialog may have changed the
            // admin values since the first pass.
            if ((fixedSenderNewEmail == null) || (fixedSenderNewEmail == ""))
            {
                fixedSenderNewEmail = Admin_fixedSenderNewEmail;
            }
            if ((fixedSenderNewEmail == null) || (fixedSenderNewEmail == ""))
            {
                fixedSenderNewEmail = Admin_default_email;
            }
            if ((fixedSenderNewEmail == null) || (fixedSenderNewEmail == ""))
            {
                if (Profiles.Count > 0)
                {
                    fixedSenderNewEmail = (Profiles[0] as cMailprofile).emailaddress;
                }
            }
            // Saving here writes the normalized senders, any imported admin values, the welcome
            // flag and a fresh validation code, so the next load validates against this state.
            this.SaveSettings();
            #endregion

        }
        #endregion
    }
}
