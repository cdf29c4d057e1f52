/*
 * Tests saving and loading of cSettings, what a load does with a hand-edited file or with a
 * licence ID in the registry that does not match, and export and import of the admin config file.
 * A load after tampering prompts with FormNeedCFG. LoadCancellingTheConfigPrompt cancels that
 * prompt, so the asserts see the state the load leaves behind.
 */
using System;
using System.IO;
using System.Linq;
using ChangeSenderAdminConfig;
using Microsoft.Win32;
using Xunit;
using static ChangeSender.Tests.Harness;

namespace ChangeSender.Tests
{
    public class SettingsTests : IDisposable
    {
        readonly Harness h = new Harness();

        public void Dispose()
        {
            h.Dispose();
        }

        static cSettings LoadCancellingTheConfigPrompt()
        {
            cSettings s = new cSettings();
            Answer(() => s.LoadSettings(true), On<FormNeedCFG>(f => Click(f, "btnCancel")));
            return s;
        }

        [Fact]
        public void Saved_settings_load_back_and_tampering_resets_licence_senders_and_profiles()
        {
            cSettings s = h.Seed("anna@firm.example", "sales@firm.example");
            s.ID = "MYID";
            s.Code = "CODE";
            s.fixedSender = "sales@firm.example";
            s.SaveSettings();

            cSettings loaded = new cSettings();
            loaded.LoadSettings(true);
            Assert.Equal(new[] { "anna@firm.example", "sales@firm.example" }, loaded.Profiles.ToArray().Select(p => p.ToString()));
            Assert.Equal("sales@firm.example", loaded.fixedSender);
            Assert.Equal("CODE", loaded.Code);

            // The file edited by hand: its validation code no longer fits.
            string file = Path.Combine(h.AppData, "ChangeSender.config");
            // Changing one profile address breaks the validation code. The load drops profiles,
            // fixed sender and licence code and disables the add-in, but keeps the ID.
            File.WriteAllText(file, File.ReadAllText(file).Replace(">sales@", ">boss@"));
            cSettings tampered = LoadCancellingTheConfigPrompt();
            Assert.Empty(tampered.Profiles);
            Assert.Equal("", tampered.fixedSender);
            Assert.Equal("", tampered.Code);
            Assert.Equal("MYID", tampered.ID);
            Assert.True(tampered.Disable_Addin);

            // A file copied from another user: the registry holds another licence ID.
            s.SaveSettings();
            // Saving again first makes the file valid. Then the registry value under the user's
            // name is set to a different ID, and the load clears the ID as well.
            Registry.CurrentUser.OpenSubKey(@"Software\SeldenixCSC", true).SetValue(Environment.UserName, "OTHER");
            cSettings copied = LoadCancellingTheConfigPrompt();
            Assert.Empty(copied.Profiles);
            Assert.Equal("", copied.Code);
            Assert.Equal("", copied.ID);
        }

        [Fact]
        public void An_exported_admin_config_imports_with_its_profiles()
        {
            // The profile is hidden and its name contains an ampersand, which must survive the
            // export and import.
            cChangeSenderAdminConfig cfg = new cChangeSenderAdminConfig { allowProfileEdit = true, default_email = "anna@firm.example", fixedSenderNewEmail = "sales@firm.example" };
            cfg.Mailprofiles.Add(new cMailprofile { emailaddress = "sales@firm.example", decorative_name = "Sales & Co", display_in_options = false, signature = "Sales" });
            string path = Path.Combine(h.AppData, "anna@firm.example.cfg");
            cfg.Export_to_Cfg(path);

            cChangeSenderAdminConfig back = new cChangeSenderAdminConfig();
            Assert.True(back.Import_from_Cfg(path));
            Assert.True(back.allowProfileEdit);
            Assert.Equal("anna@firm.example", back.default_email);
            // fixedSender was never set, so it comes back empty.
            Assert.Equal("", back.fixedSender);
            Assert.Equal("sales@firm.example", back.fixedSenderNewEmail);
            cMailprofile p = (cMailprofile)Assert.Single(back.Mailprofiles);
            Assert.Equal("\"Sales & Co\" <sales@firm.example>", p.combined_string());
            Assert.False(p.display_in_options);
            Assert.Equal("Sales", p.signature);
            // A missing file gives false rather than an exception.
            Assert.False(new cChangeSenderAdminConfig().Import_from_Cfg(path + ".missing"));

            // Written by hand, under a short root tag.
            File.WriteAllText(path, "<cs><profile><section name=\"admin\"><entry name=\"default_email\">bob@firm.example</entry></section></profile></cs>");
            // Only default_email is present, and the import still succeeds, taking the value from
            // the admin section.
            Assert.True(back.Import_from_Cfg(path));
            Assert.Equal("bob@firm.example", back.default_email);
        }
    }
}
