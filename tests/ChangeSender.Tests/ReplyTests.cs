/*
 * Checks which profile a reply is sent as, both for replies opened in an inspector and for inline
 * replies in the explorer. Three .eml files are loaded into the inbox and selected one at a time,
 * and the expected sender for each shows the order in which the rules apply.
 */
using System;
using System.IO;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace ChangeSender.Tests
{
    /// <summary>Replies to the mail selected in the explorer, read through MAPI's transport headers.</summary>
    public class ReplyTests : IDisposable
    {
        readonly Harness h = new Harness();

        public void Dispose()
        {
            h.Dispose();
        }

        [Fact]
        public void A_reply_is_sent_as_the_profile_in_To_or_CC_else_the_x_header_else_the_first_recipient()
        {
            h.Seed("anna@firm.example", "sales@firm.example", "support@firm.example");
            string inbox = Path.Combine(h.AppData, "inbox");
            Directory.CreateDirectory(inbox);
            // No profile is in To, but the support profile is in CC with different case, so the
            // reply is sent as support.
            File.WriteAllText(Path.Combine(inbox, "1.eml"), "Return-Path: <c@partner.example>\r\nFrom: c@partner.example\r\nTo: \"Team\" <team@partner.example>\r\nCC: Support <Support@firm.example>\r\nSubject: Driver\r\n\r\nBody\r\n");
            // Neither To nor CC holds a profile, and the x-changesender-recipients header names
            // the sales profile.
            File.WriteAllText(Path.Combine(inbox, "2.eml"), "Return-Path: <d@list.example>\r\nFrom: d@list.example\r\nTo: news@list.example\r\nx-changesender-recipients: sales@firm.example\r\nSubject: News\r\n\r\nBody\r\n");
            // The To holds the first seeded profile, and the mail has no other recipient headers.
            File.WriteAllText(Path.Combine(inbox, "3.eml"), "To: anna@firm.example\r\nFrom: e@x.example\r\nSubject: Hi\r\n\r\nBody\r\n");
            h.Start();
            Outlook.Program.LoadInbox(h.App, inbox);
            Outlook.Explorer explorer = h.App.ActiveExplorer();
            explorer.ShowFolder(h.App.Inbox);
            string[] expected = { "support@firm.example", "sales@firm.example", "anna@firm.example" };
            for (int i = 0; i < 3; i++)
            {
                explorer.Select(i);
                // The reply is displayed before Send as is read. ReplyInline on the same selection
                // must give the same sender.
                Outlook.MailItem reply = ((Outlook.MailItem)explorer.Selection.Item(1)).Reply();
                h.App.Display(reply);
                Assert.Equal(expected[i], reply.UserProperties.Find("Send as").Value);
                Assert.Equal(expected[i], explorer.ReplyInline().UserProperties.Find("Send as").Value);
            }
        }
    }
}
