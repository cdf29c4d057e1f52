/*
 * Tests licence activation through ConfigureForm against a local licence server, and what WebFetch
 * returns when nothing answers. The server listens on the port named in the http_proxy variable
 * and keeps the last request line, which the test compares with the URL the failure dialog shows.
 */
using System;
using System.Windows.Forms;
using Seldenix;
using Xunit;
using static ChangeSender.Tests.Harness;

namespace ChangeSender.Tests
{
    /// <summary>Activation against the licence server stand-in, which refuses every licence.</summary>
    public class LicenceTests : IDisposable
    {
        readonly Harness h = new Harness();

        public void Dispose()
        {
            h.Dispose();
        }

        [Fact]
        public void A_refused_activation_keeps_the_trial_and_the_entered_code()
        {
            h.Seed("anna@firm.example");
            AddinModule addin = h.Start();
            LicenceServer.Program.Serve(new Uri(Environment.GetEnvironmentVariable("http_proxy")).Port);
            string url = null, state = null;
            // Enter license opens activatelicense. Its OK sends the code, name and email; the
            // refusal opens activationfailed, whose url field holds the request, and
            // ConfigureForm's licensestate label is read after that.
            Answer(() => new ConfigureForm().ShowDialog(),
                On<ConfigureForm>(f => Click(f, "btnEnterlicense")),
                On<activatelicense>(f => { Fill(f, "tbLicensecode", "ABCDE-12345"); Fill(f, "tbLicensee", "Anna"); Fill(f, "tbEmail", "anna@firm.example"); Click(f, "btnOK"); }),
                On<activationfailed>(f => { url = ((activationfailed)f).url; Click(f, "btnCancel"); }),
                On<ConfigureForm>(f => { state = f.Controls.Find("licensestate", true)[0].Text; Click(f, "btnCancel"); }));

            Assert.Equal("GET " + url + " HTTP/1.1", LicenceServer.Program.LastRequest);
            // The query carries the product code, the entered code, the settings' Init value, the
            // licensee name and the email.
            Assert.Contains("activate.aspx?product=CHGSNDRA&code=ABCDE-12345&init=" + addin.Settings.Init + "&licensename=Anna&email=anna@firm.example", url);
            Assert.Equal("Trial version", state);
            Assert.Equal(1, addin.License.Licensestate());
            cSettings saved = new cSettings();
            saved.LoadSettings(true);
            // The entered code is saved even though activation failed. The activation code stays
            // empty and the trial remains.
            Assert.Equal("ABCDE-12345", saved.Code);
            Assert.Equal("", saved.Activationcode);
        }

        [Fact]
        public void WebFetch_gives_an_empty_page_when_nothing_listens()
        {
            // GetWebPage returns an empty string rather than throwing when the connection fails.
            Assert.Equal("", WebFetch.GetWebPage("http://127.0.0.1:9/"));
        }
    }
}
