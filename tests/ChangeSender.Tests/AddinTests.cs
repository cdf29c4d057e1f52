/*
 * Exercises the add-in end to end inside the Outlook object model: registration in the current
 * user's registry, loading and starting the trial, the first-run dialogs, stamping of sent mail,
 * and the trial warnings. Each test seeds signed settings when it needs profiles, starts the host
 * through Harness.Start, and answers modal dialogs with Answer and On, which run each step in
 * order on the next visible form of the given type. What was saved is checked by loading a new
 * cSettings from disk, not by reading the add-in's copy in memory.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Seldenix;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;
using Office = Microsoft.Office.Core;
using static ChangeSender.Tests.Harness;

namespace ChangeSender.Tests
{
    /// <summary>The add-in as the stand-in Outlook registers, loads and drives it.</summary>
    public class AddinTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance of the class for each test, so every test gets its own
        /// app-data folder and cleared registry keys, and Dispose closes any forms still open.
        /// </summary>
        readonly Harness h = new Harness();

        public void Dispose()
        {
            h.Dispose();
        }

        /// <summary>The trial start date as Licensing stores it in the licence ID.</summary>
        class TrialStart : LicensingWithoutUI
        {
            /// <summary>
            /// The base class receives the same product code that the activation URL in
            /// LicenceTests carries, together with the settings it encrypts for.
            /// </summary>
            public TrialStart(Settings_with_Licensing s) : base("CHGSNDRA", s)
            {
            }

            public string ID(DateTime day)
            {
                // The day is formatted as yyyyMMdd and encrypted with the base class's primitive
                // string encryption under this fixed key. Writing the result into Settings.ID
                // makes the add-in read that day as the trial's start.
                return Primitive_Encrypt_String(day.ToString("yyyyMMdd"), "a3lkjdf987DXdfH");
            }
        }

        static string SendAs(Outlook._MailItem mail)
        {
            Outlook.UserProperty p = mail.UserProperties.Find("Send as", Outlook.OlUserPropertyType.olText);
            // Returns null when the mail has no such property, which keeps a missing stamp apart
            // from an empty one.
            return p == null ? null : p.Value.ToString();
        }

        [Fact]
        public void Registration_writes_and_removes_the_addin_key()
        {
            // Register with true must create this key under HKCU holding the friendly name,
            // LoadBehavior 3 and the assembly path as CodeBase. Register with false must delete
            // the key again.
            string key = Outlook.Program.AddinsKey + @"\ChangeSender.AddinModule";
            Outlook.Program.Register(AddinPath, true);
            RegistryKey k = Registry.CurrentUser.OpenSubKey(key);
            Assert.Equal("ChangeSender", k.GetValue("FriendlyName"));
            Assert.Equal(3, k.GetValue("LoadBehavior"));
            Assert.Equal(AddinPath, k.GetValue("CodeBase"));
            Outlook.Program.Register(AddinPath, false);
            Assert.Null(Registry.CurrentUser.OpenSubKey(key));
        }

        [Fact]
        public void The_host_loads_the_addin_and_Startup_starts_the_trial_and_saves()
        {
            h.Seed("anna@firm.example", "sales@firm.example");
            // Profiles are seeded but there is no licence ID, so startup has to create a trial ID:
            // Licensestate then returns 1 and ID is no longer empty.
            AddinModule addin = h.Start();
            Assert.Equal(1, addin.License.Licensestate());
            Assert.NotEqual("", addin.Settings.ID);
            // The fresh load shows that startup saved: the last validation is today in yyyyMMdd
            // form, and both profiles are kept.
            cSettings saved = new cSettings();
            saved.LoadSettings(true);
            Assert.Equal(DateTime.Now.ToString("yyyyMMdd"), saved.Last_Validation);
            Assert.Equal(2, saved.Profiles.Count);

            // "? > ChangeSender Info" in the explorer's menu bar, and the page in Tools > Options.
            Office.CommandBarPopup help = (Office.CommandBarPopup)h.App.ActiveExplorer().CommandBars["Menu Bar"].Controls.Find(c => c.Caption == "?");
            // Execute blocks while the AboutBox is modal, so the OK click has to come from
            // Answer's timer before Execute can return.
            Answer(() => ((Office.CommandBarButton)help.Controls.Single(c => c.Caption == "ChangeSender Info")).Execute(), On<AboutBox>(f => Click(f, "btnOK")));
            // Setting DialogResult closes the modal options window, which lets ShowOptions return.
            Answer(() => h.App.ActiveExplorer().ShowOptions(), On<Form>(f =>
            {
                Assert.Equal("ChangeSender", f.Controls.OfType<TabControl>().Single().TabPages[0].Text);
                Assert.Single(f.Controls.Find("btnOptions", true));
                f.DialogResult = DialogResult.OK;
            }));
        }

        [Fact]
        public void A_first_start_welcomes_once_and_takes_the_admin_config_the_user_loads()
        {
            // The two profiles differ only in the case of the address. The asserts below show that
            // a single lowercase profile is kept.
            ChangeSenderAdminConfig.cChangeSenderAdminConfig cfg = new ChangeSenderAdminConfig.cChangeSenderAdminConfig { default_email = "anna@firm.example" };
            cfg.Mailprofiles.Add(new cMailprofile { emailaddress = "anna@firm.example" });
            cfg.Mailprofiles.Add(new cMailprofile { emailaddress = "ANNA@firm.example" });
            string path = Path.Combine(h.AppData, "admin", "anna@firm.example.cfg");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            cfg.Export_to_Cfg(path);
            // Nothing is seeded, so Start treats this as a first run and shows WelcomeForm and
            // then FormNeedCFG. The second step imports this file into the form's current config
            // and returns OK only if the import succeeds; DialogResult.None would leave the dialog
            // open.
            AddinModule addin = null;
            // What Load does once the file is chosen.
            Answer(() => addin = h.Start(), On<WelcomeForm>(f => Click(f, "btnOK")),
                On<FormNeedCFG>(f => f.DialogResult = ((FormNeedCFG)f).currentconfig.Import_from_Cfg(path) ? DialogResult.OK : DialogResult.None));
            // The imported default becomes the admin default and the add-in stays enabled. The
            // saved file records that the welcome was shown.
            Assert.Equal("anna@firm.example", ((cMailprofile)Assert.Single(addin.Settings.Profiles)).emailaddress);
            Assert.Equal("anna@firm.example", addin.Settings.Admin_default_email);
            Assert.False(addin.Settings.Disable_Addin);
            cSettings saved = new cSettings();
            saved.LoadSettings(true);
            Assert.True(saved.Warned_user_about_server_component);
            Assert.Single(saved.Profiles);
        }

        [Fact]
        public void A_new_mail_gets_the_default_sender_and_sending_stamps_its_display_string()
        {
            h.Seed("anna@firm.example", "sales@firm.example");
            h.Start();
            Outlook.MailItem mail = h.App.CreateItem(Outlook.OlItemType.olMailItem);
            // Displaying the new mail is what lets the add-in choose its sender; with the first
            // seeded address as admin default, Send as takes that address.
            mail.Display();
            Assert.Equal("anna@firm.example", SendAs(mail));

            mail.To = "bob@x.org";
            // Sending writes "Sent as" from the profile's decorative name (the part before the @,
            // as Seed set it) and its address, and the mail lands in Sent Items.
            mail.Send();
            Assert.Equal("\"anna\" <anna@firm.example>", mail.UserProperties.Find("Sent as").Value);
            Assert.Contains(mail, h.App.SentItems.Items);
            // Stored through MAPI as a named internet header, which the sent mail carries.
            Assert.Contains("\r\nX-ChangeSender: \"anna\" <anna@firm.example>\r\n", mail.TransportHeaders);
        }

        [Fact]
        public void Five_days_before_its_end_the_trial_warns_and_remembers_it()
        {
            cSettings s = h.Seed("anna@firm.example");
            // A start 26 days back falls within the trial's last five days.
            s.ID = new TrialStart(s).ID(DateTime.Now.AddDays(-26));
            s.SaveSettings();
            AddinModule addin = null;
            // TrialExpiresIn5Days must appear during Start. The licence stays valid, and the flag
            // saved to disk records that the warning was given.
            Answer(() => addin = h.Start(), On<TrialExpiresIn5Days>(f => Click(f, "btnOK")));
            Assert.True(addin.License.Is_valid());
            cSettings saved = new cSettings();
            saved.LoadSettings(true);
            Assert.True(saved.Warned_about_5_days_left);
        }

        [Fact]
        public void An_expired_trial_shows_the_dialog_and_mail_goes_out_unstamped()
        {
            cSettings s = h.Seed("anna@firm.example");
            // A start 31 days back lies past the trial's end, so Start shows TrialExpiredForm and
            // the licence becomes invalid.
            s.ID = new TrialStart(s).ID(DateTime.Now.AddDays(-31));
            s.SaveSettings();
            AddinModule addin = null;
            Answer(() => addin = h.Start(), On<TrialExpiredForm>(f => Click(f, "btnOK")));
            Assert.False(addin.License.Is_valid());

            Outlook.MailItem mail = h.App.CreateItem(Outlook.OlItemType.olMailItem);
            mail.Display();
            // With the licence invalid, the mail still goes out, but no "Sent as" property is
            // written to it.
            mail.Send();
            Assert.True(mail.Sent);
            Assert.Null(mail.UserProperties.Find("Sent as"));
        }
    }
}
