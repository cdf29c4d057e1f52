using System;
using System.Windows.Forms;

namespace ChangeSender
{
    /// <summary>
    /// One address the user can send as, with the name shown beside it and the signature that goes
    /// with it.
    /// </summary>
    public class cMailprofile
    {
        public string emailaddress = "";
        public string decorative_name = "";
        public bool from_AD = false;
        public bool display_in_options = true;
        public string signature = "";

        /// <summary>
        /// "Name" &lt;address&gt;, or the address alone when there is no name. This is the text the
        /// lists show and the "Sent as" stamp.
        /// </summary>
        public string combined_string()
        {
            if (decorative_name == "") return emailaddress;
            return "\"" + decorative_name + "\" <" + emailaddress + ">";
        }

        public override string ToString()
        {
            return emailaddress;
        }

        /// <summary>A copy whose edits leave this profile as it is.</summary>
        public cMailprofile Clone()
        {
            return (cMailprofile)MemberwiseClone();
        }

        /// <summary>
        /// Shows FormMailprofile on this profile; true when the user left it with OK, which has then
        /// written the changes into this profile.
        /// </summary>
        public bool Edit(bool allow_address_edit, bool allow_name_edit, bool allow_signature_edit)
        {
            FormMailprofile f = new FormMailprofile();
            f.profile = this;
            f.allow_address_edit = allow_address_edit;
            f.allow_name_edit = allow_name_edit;
            f.allow_signature_edit = allow_signature_edit;
            return f.ShowDialog() == DialogResult.OK;
        }

        /// <summary>Entries carry the profile's index i, so several profiles share one section.</summary>
        public void write_to_xml(symeDor.symeDor_File cf, string section, int i)
        {
            cf.SetValue(section, "emailaddress" + i, emailaddress);
            cf.SetValue(section, "decorative_name" + i, decorative_name);
            cf.SetValue(section, "from_AD" + i, from_AD);
            cf.SetValue(section, "display_in_options" + i, display_in_options);
            cf.SetValue(section, "signature" + i, signature);
        }

        /// <summary>Every file version has the same entries; a missing one keeps its default.</summary>
        public void read_from_xml(symeDor.symeDor_File cf, string section, int i, int fileversion)
        {
            emailaddress = cf.GetValue(section, "emailaddress" + i, "");
            decorative_name = cf.GetValue(section, "decorative_name" + i, "");
            from_AD = cf.GetValue(section, "from_AD" + i, false);
            display_in_options = cf.GetValue(section, "display_in_options" + i, true);
            signature = cf.GetValue(section, "signature" + i, "");
        }
    }
}
