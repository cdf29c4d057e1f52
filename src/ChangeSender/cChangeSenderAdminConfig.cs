/*
 * Saves and loads one user's admin settings as a symeDor file. The "profile" section holds the
 * file version, and the "admin" section holds the rights, the defaults and the profile count. Each
 * profile is stored under "admin" with its index, through cMailprofile, and reading passes on the
 * version it found.
 */
using System;
using System.Collections;
using ChangeSender;

namespace ChangeSenderAdminConfig
{
    /// <summary>
    /// The administrator's configuration for one user, kept as a symeDor file named
    /// &lt;address&gt;.cfg: the admin rights and defaults, and the profiles to start with.
    /// </summary>
    public class cChangeSenderAdminConfig
    {
        /// <summary>
        /// Export writes this value, while Import reads any file that has no version entry as
        /// version 1.
        /// </summary>
        private const int Config_file_version = 2;

        public bool allowProfileEdit = false;
        public string default_email = "";
        public string fixedSender = "";
        public string fixedSenderNewEmail = "";
        public ArrayList Mailprofiles = new ArrayList();

        /// <summary>False when the file is missing or can not be read; the values stay as they were then.</summary>
        public bool Import_from_Cfg(string filename)
        {
            symeDor.symeDor_File cf = new symeDor.symeDor_File();
            if (!cf.Read_from_file(filename)) return false;
            int fileversion = cf.GetValue("profile", "version", 1);
            allowProfileEdit = cf.GetValue("admin", "allowProfileEdit", false);
            default_email = cf.GetValue("admin", "default_email", "");
            fixedSender = cf.GetValue("admin", "fixedSender", "");
            fixedSenderNewEmail = cf.GetValue("admin", "fixedSenderNewEmail", "");
            // The list is cleared only after the file has been read, so a failed import keeps the
            // old profiles.
            Mailprofiles.Clear();
            // A missing count gives 0, and so does any value below 1, which leaves the list empty.
            int noofprofiles = cf.GetValue("admin", "nProfiles", 0);
            for (int i = 0; i < noofprofiles; i++)
            {
                cMailprofile p = new cMailprofile();
                p.read_from_xml(cf, "admin", i, fileversion);
                Mailprofiles.Add(p);
            }
            return true;
        }

        public void Export_to_Cfg(string filename)
        {
            symeDor.symeDor_File cf = new symeDor.symeDor_File();
            cf.SetValue("profile", "version", Config_file_version);
            cf.SetValue("admin", "allowProfileEdit", allowProfileEdit);
            cf.SetValue("admin", "default_email", default_email);
            cf.SetValue("admin", "fixedSender", fixedSender);
            cf.SetValue("admin", "fixedSenderNewEmail", fixedSenderNewEmail);
            // The count tells Import how many indexed entries to read, so 2 profiles give
            // emailaddress0 and emailaddress1.
            cf.SetValue("admin", "nProfiles", Mailprofiles.Count);
            for (int i = 0; i < Mailprofiles.Count; i++)
            {
                (Mailprofiles[i] as cMailprofile).write_to_xml(cf, "admin", i);
            }
            cf.Write_to_file(filename);
        }
    }
}
