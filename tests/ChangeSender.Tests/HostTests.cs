/*
 * Drives the add-in's forms inside inspector windows: the FormSendAs pane of a compose window, the
 * FormSentAs pane of a read window, and the options dialogs opened from the pane. NewMail creates
 * and displays a mail, then pumps pending messages once before Pane looks up the form. Pane
 * requires exactly one form of the type among the inspector's controls. Dialog chains are answered
 * with Harness.Answer, whose steps run in order, each on the next visible form of its type.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;
using static ChangeSender.Tests.Harness;

namespace ChangeSender.Tests
{
    /// <summary>The add-in's panes and dialogs in the stand-in Outlook's windows.</summary>
    public class HostTests : IDisposable
    {
        readonly Harness h = new Harness();

        public void Dispose()
        {
            h.Dispose();
        }

        static T Pane<T>(Outlook.Inspector inspector) where T : Form
        {
            // Single throws when the pane is missing or present twice, and that fails the test.
            return inspector.Controls.OfType<T>().Single();
        }

        Outlook.MailItem NewMail(out Outlook.Inspector inspector)
        {
            Outlook.MailItem mail = h.App.CreateItem(Outlook.OlItemType.olMailItem);
            inspector = h.App.Display(mail);
            // Lets the messages queued by Display run, so the pane exists by the time the test
            // looks for it.
            Application.DoEvents();
            return mail;
        }

        [Fact]
        public void Options_from_the_pane_add_a_profile_refuse_a_duplicate_and_OK_saves()
        {
            cSettings s = h.Seed("anna@firm.example", "sales@firm.example");
            s.Admin_allowProfileEdit = true;
            // No signatures to choose from: editing keeps the profile's signature.
            ((cMailprofile)s.Profiles[0]).signature = "Anna";
            s.SaveSettings();
            AddinModule addin = h.Start();
            Outlook.Inspector inspector;
            NewMail(out inspector);
            FormSendAs pane = Pane<FormSendAs>(inspector);

            // An edit is undone when the options are cancelled.
            Answer(() => Click(pane, "SendAsProperties"),
                On<ConfigureForm>(f => Click(f, "bEdit")), On<FormMailprofile>(f => { Fill(f, "tbName", "Desk"); Click(f, "btnOK"); }),
                On<ConfigureForm>(f => Click(f, "btnCancel")));
            // Desk was entered and confirmed, but cancelling ConfigureForm brings back the
            // decorative name that Seed set.
            Assert.Equal("anna", ((cMailprofile)addin.Settings.Profiles[0]).decorative_name);

            // Run twice, addHelp adds the same address a second time. That opens
            // FormEmailAlreadyExists, and its OK leads back to ConfigureForm.
            Action<Form> addHelp = f => { Fill(f, "tbName", "Help"); Fill(f, "tbEmail", "help@firm.example"); Click(f, "btnOK"); };
            // Editing without changes and confirming must keep the signature. The second add is
            // refused, so only one help profile is added, and ConfigureForm's OK saves.
            Answer(() => Click(pane, "SendAsProperties"),
                On<ConfigureForm>(f => Click(f, "bEdit")), On<FormMailprofile>(f => Click(f, "btnOK")),
                On<ConfigureForm>(f => Click(f, "bAdd")), On<FormMailprofile>(addHelp),
                On<ConfigureForm>(f => Click(f, "bAdd")), On<FormMailprofile>(addHelp), On<FormEmailAlreadyExists>(f => Click(f, "btnOK")),
                On<ConfigureForm>(f => Click(f, "btnOK")));

            cSettings saved = new cSettings();
            saved.LoadSettings(true);
            // The saved order is the seeded profiles followed by the added one. The pane's sender
            // list now holds all three.
            Assert.Equal(new[] { "anna@firm.example", "sales@firm.example", "help@firm.example" }, saved.Profiles.ToArray().Select(p => p.ToString()));
            Assert.Equal("Anna", ((cMailprofile)saved.Profiles[0]).signature);
            Assert.Equal(3, ((ComboBox)pane.Controls.Find("cbSendas", true)[0]).Items.Count);
        }

        [Fact]
        public void Choosing_a_sender_in_the_pane_writes_Send_as_and_the_sent_mail_shows_it()
        {
            h.Seed("anna@firm.example", "sales@firm.example");
            AddinModule addin = h.Start();
            Outlook.Inspector inspector, other, closed;
            // The first mail keeps the default sender, and only the second gets the change.
            Outlook.MailItem first = NewMail(out other);
            Outlook.MailItem mail = NewMail(out inspector);
            // With no inspector active, the pane still writes to its own mail.
            NewMail(out closed);
            closed.Close();
            ((ComboBox)Pane<FormSendAs>(inspector).Controls.Find("cbSendas", true)[0]).SelectedIndex = 1;
            // Selecting index 1 writes the second profile into the pane's own mail, and leaves the
            // first mail alone.
            Assert.Equal("sales@firm.example", mail.UserProperties.Find("Send as").Value);
            Assert.Equal("anna@firm.example", first.UserProperties.Find("Send as").Value);

            mail.Send();
            // The sent copy opens with a FormSentAs pane showing the decorative name and address,
            // and with no FormSendAs pane.
            Outlook.Inspector read = h.App.Display(h.App.SentItems.Items.Single());
            Application.DoEvents();
            Assert.Equal("\"sales\" <sales@firm.example>", Pane<FormSentAs>(read).Controls.Find("lblSentas", true)[0].Text);
            Assert.Empty(read.Controls.OfType<FormSendAs>());

            // A default sender that is no profile's, with the first profile hidden: the pane shows
            // the first displayed profile, and that is the sender.
            addin.Settings.fixedSenderNewEmail = "old@firm.example";
            ((cMailprofile)addin.Settings.Profiles[0]).display_in_options = false;
            // NewMail reads the settings as they are in memory, so these changes take effect
            // without being saved.
            Assert.Equal("sales@firm.example", NewMail(out inspector).UserProperties.Find("Send as").Value);
        }

        [Fact]
        public void The_chosen_profiles_signature_goes_into_a_new_mail_once_and_another_choice_replaces_it()
        {
            cSettings s = h.Seed("anna@firm.example", "sales@firm.example");
            ((cMailprofile)s.Profiles[0]).signature = "Anna";
            ((cMailprofile)s.Profiles[1]).signature = "Sales";
            s.SaveSettings();
            // Each profile's signature name selects the .htm file of the same name in this folder
            // under the app-data folder.
            string folder = Path.Combine(h.AppData, "Microsoft", "Signatures");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "Anna.htm"), "<html><body lang=EN><p>Anna Berg</p></body></html>");
            File.WriteAllText(Path.Combine(folder, "Sales.htm"), "<html><body><p>Sales team</p></body></html>");
            h.Start();
            Outlook.Inspector inspector;
            Outlook.MailItem mail = NewMail(out inspector);
            // The signature's body content is placed between marker paragraphs anchored _cssigs
            // and _cssige, after a paragraph holding a non-breaking space.
            Assert.Contains("<body><p class=MsoNormal><a name=\"_cssigs\"></a>&nbsp;</p><p>Anna Berg</p><p class=MsoNormal><a name=\"_cssige\"></a></p>", mail.HTMLBody);

            ((ComboBox)Pane<FormSendAs>(inspector).Controls.Find("cbSendas", true)[0]).SelectedIndex = 1;
            // Choosing the second profile replaces the text between the markers with the Sales
            // signature. A single _cssigs anchor remains, so the markers are not doubled.
            Assert.Contains("<p>Sales team</p>", mail.HTMLBody);
            Assert.DoesNotContain("Anna Berg", mail.HTMLBody);
            Assert.Single(Regex.Matches(mail.HTMLBody, "_cssigs"));
        }
    }
}
