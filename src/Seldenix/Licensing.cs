/*
 * Tracks a trial period and activation state kept in a Settings_with_Licensing object. On first
 * start, At_Program_Start stores today's date as eight digits, year-month-day, transformed by
 * Primitive_Encrypt_String, in Settings.ID, along with a random Init value. Later calls decode
 * that date and accept the program when Activationcode equals the string form of Base26 sums of a
 * product name, Code and Init, or when no more than 30 days have passed. Licensestate reduces this
 * to a number from 0 to 3, used by Is_valid and the trial warning. The Licensing subclass adds
 * dialogs, online activation and online validation.
 */
using System;
using System.Collections.Generic;
using Base26Calculations;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Seldenix {
    public class LicensingWithoutUI
    {
        /// <summary>
        /// The lock object is an instance field, so it only serializes log calls made on the same
        /// instance.
        /// </summary>
        private object fileLock = new object();
        /// <summary>
        /// Rewrites the log on each call. The file is renamed to ".old", recreated and refilled
        /// with the last old lines, then the timestamped comment is appended. IOExceptions are
        /// swallowed so logging cannot stop the caller.
        /// </summary>
        public void log(string Comment) {
            const string logName = @"\SeldenixLoader.log";
            const int maxlines = 1000;
            string appdir, filename, oldfilename;
            lock (fileLock) {
                try {
                    appdir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                    filename = appdir + logName;
                    oldfilename = filename + ".old";
                    if (!Directory.Exists(appdir))
                        Directory.CreateDirectory(appdir);
                    // Creating an empty file first lets File.Move succeed the first time the log
                    // is written.
                    if (!File.Exists(filename))
                        File.CreateText(filename).Close();
                    if (File.Exists(oldfilename))
                        File.Delete(oldfilename);
                    File.Move(filename, oldfilename);
                    File.CreateText(filename).Close();

                    // A first pass counts the old lines so the copy pass knows where to begin.
                    int numlines = 0;
                    StreamReader sr0 = new StreamReader(oldfilename);
                    while (sr0.ReadLine() != null) numlines++;
                    sr0.Close();

                    StreamWriter sw = File.AppendText(filename);
                    int i = 0;
                    StreamReader sr = new StreamReader(oldfilename); ;
                    string line;
                    while ((line = sr.ReadLine()) != null) {
                        // Keeps old lines whose index is above numlines minus 1000. With 1500
                        // lines, indexes 501 to 1499 survive (999 lines), and with the new entry
                        // the file holds 1000 lines.
                        if (i > numlines - maxlines)
                            sw.WriteLine(line);
                        i++;
                    }
                    sr.Close();
                    File.Delete(oldfilename);
                    sw.WriteLine(System.DateTime.Now.ToString() + ":" + Comment);
                    sw.Flush();
                    sw.Close();
                } catch (IOException) {
                }
            }
        }
        /// <summary>
        /// swname_pro stays empty when the one-name constructor is used.
        /// </summary>
        protected string swname_standard="";
        protected string swname_pro = "";

        protected Settings_with_Licensing Settings;

        public LicensingWithoutUI(string softwarename, Settings_with_Licensing inSettings) {
            this.swname_standard = softwarename;
            this.swname_pro = "";
            this.Settings = inSettings;
        }
        public LicensingWithoutUI(string softwarename_standard, string softwarename_pro, Settings_with_Licensing inSettings) {
            this.swname_standard = softwarename_standard;
            this.swname_pro = softwarename_pro;
            this.Settings = inSettings;
        }

        /// <summary>
        /// Returns true when the stored activation code matches either product name or the trial is
        /// still running. It logs each step, and also creates the ID and Init on first use.
        /// </summary>
        public bool At_Program_Start() {
            log("APS");
            string code = "";
            string init = "";
            string activationcode = "";
            this.Settings.LoadSettings(true);
            string strdate = this.Settings.ID;
            if (strdate == null) strdate = "";
            // init is still empty here, so first start is detected by an empty ID alone.
            if (strdate == "" && init == "") { // No ID - program first called
                log("T=0, I=0");
                DateTime now = DateTime.Now;
                // The date is zero-padded to four year digits and two each for month and day,
                // giving the eight-digit form that Timestring_to_DateTime parses.
                strdate = String.Format("{0}{1}{2}", now.Year.ToString("D4"), now.Month.ToString("D2"), now.Day.ToString("D2"));
                strdate = Primitive_Encrypt_String(strdate, "a3lkjdf987DXdfH");
                this.Settings.ID = strdate;
                code = "";
                Base26Calculations.Base26 foobib26 = new Base26Calculations.Base26();
                foobib26.Random(7);
                init = foobib26.ToString();
                this.Settings.Code = code;
                this.Settings.Init = init;
                this.Settings.Activationcode = activationcode;
                this.Settings.SaveSettings();
            }
            // Decoding the ID returns the digits. An unreadable result makes
            // Timestring_to_DateTime fall back to its fixed early date, so the trial counts as
            // long over.
            strdate = Primitive_Decrypt_String(strdate, "a3lkjdf987DXdfH");
            DateTime t0 = Timestring_to_DateTime(strdate);

            // Settings are reloaded so values saved just above, and the stored Code, Init and
            // activation code, are read from the same source.
            this.Settings.LoadSettings(true);
            code = this.Settings.Code;
            init = this.Settings.Init;
            activationcode = this.Settings.Activationcode;

            // An ID without an Init gets a new random Init, which is saved before codes are
            // compared.
            if (init == "") {
                log("I=0");
                Base26Calculations.Base26 foobib26 = new Base26Calculations.Base26();
                foobib26.Random(7);
                init = foobib26.ToString();
                this.Settings.Init = init;
                this.Settings.SaveSettings();
            }

            // The standard product name is tried first, then the pro name.
            if ((String)(new Base26(swname_standard) + new Base26(code) + new Base26(init)) == activationcode) {
                log("reg-std");
                return true;
            }
            if ((String)(new Base26(swname_pro) + new Base26(code) + new Base26(init)) == activationcode) {
                log("reg-pro");
                return true;
            }

            // TimeSpan.Days truncates, so 30 days and 23 hours still counts as 30 and passes,
            // while 31 full days fails.
            TimeSpan t = DateTime.Now - t0;
            log("span:" + t.Days.ToString());
            return (t.Days <= 30);
        }

        /// <summary>
        /// Returns 2 when activated with no end date and 3 when activated and the end date has not
        /// passed. It returns 0 when activated but past the end date, or when the trial is over,
        /// and 1 during the first 30 days of trial. An expired activation does not fall back to the
        /// trial.
        /// </summary>
        public int Licensestate() {
            this.Settings.LoadSettings(false);
            string strdate = this.Settings.ID;
            strdate = Primitive_Decrypt_String(strdate, "a3lkjdf987DXdfH");
            DateTime t0 = Timestring_to_DateTime(strdate);
            DateTime lic_until = Timestring_to_DateTime(this.Settings.LicensedUntil);
            string code = this.Settings.Code;
            string init = this.Settings.Init;
            string activationcode = this.Settings.Activationcode;
            if ((String)(new Base26(swname_standard) + new Base26(code) + new Base26(init)) == activationcode ||
                (String)(new Base26(swname_pro) + new Base26(code) + new Base26(init)) == activationcode) {
                    if (this.Settings.LicensedUntil == null || this.Settings.LicensedUntil == "")
                        return 2;
                    // lic_until is midnight at the start of the stored day, so the license already
                    // counts as expired during that day.
                    if (DateTime.Now <= lic_until)
                        return 3;
                    return 0;
            }
            TimeSpan t = DateTime.Now - t0;
            if (t.Days <= 30) return 1;
            return 0;
        }

        /// <summary>
        /// True only when the activation code matches the pro product name.
        /// </summary>
        public bool Licensed_as_PRO() {
            this.Settings.LoadSettings(false);
            string strdate = this.Settings.ID;
            strdate = Primitive_Decrypt_String(strdate, "a3lkjdf987DXdfH");
            DateTime t0 = Timestring_to_DateTime(strdate);
            DateTime lic_until = Timestring_to_DateTime(this.Settings.LicensedUntil);
            string code = this.Settings.Code;
            string init = this.Settings.Init;
            string activationcode = this.Settings.Activationcode;
            return ((String)(new Base26(swname_pro) + new Base26(code) + new Base26(init)) == activationcode);
        }
        
        /// <summary>
        /// The base class does nothing here; Licensing overrides it to show a dialog.
        /// </summary>
        public virtual void do_warn_about_5_days_trial_left()
        {
            // Pseudo virtual.
        }

        
        /// <summary>
        /// Shows the trial warning at most once. It does nothing unless the state is trial (1) and
        /// the Warned flag is unset. It also waits until at least 25 days have passed, which leaves
        /// five days of the 30. After warning it sets the flag and saves it.
        /// </summary>
        public void Maybe_warn_about_5_days_trial_left()
        {

            if (Licensestate() != 1) return; // Not on trial
            if (this.Settings.Warned_about_5_days_left) return; // Already warned

            this.Settings.LoadSettings(false);
            string strdate = this.Settings.ID;
            strdate = Primitive_Decrypt_String(strdate, "a3lkjdf987DXdfH");
            DateTime t0 = Timestring_to_DateTime(strdate);

            TimeSpan t = DateTime.Now - t0;
            if (t.Days < 25) return; // This is green days.

            this.do_warn_about_5_days_trial_left();

            this.Settings.Warned_about_5_days_left = true;
            this.Settings.SaveSettings();
        }

        /// <summary>
        /// Any state from 1 to 3 (trial, unlimited or dated activation) counts as valid.
        /// </summary>
        public bool Is_valid() {
            return Licensestate() > 0;
        }

        /// <summary>
        /// Removes only the ASCII space; tabs and other whitespace are kept.
        /// </summary>
        protected string NoSpaces(string instr) {
            string back = "";
            for (int i = 0; i < instr.Length; i++)
                if (instr[i] != ' ')
                    back += instr[i];
            return back;
        }
        /// <summary>
        /// Maps each character to a number from 1 to 62: digits to 1–10, A–Z to 11–36, a–z to
        /// 37–62, anything else to 0. For example, "aZ9" becomes 37, 36, 10.
        /// </summary>
        protected void String_to_Array(string str, ref List<byte> strnum) {
            strnum.Clear();
            for (int i = 0; i < str.Length; i++)
                if (str[i] >= '0' && str[i] <= '9')
                    strnum.Add((byte)(str[i] - '0' + 1));
                else if (str[i] >= 'A' && str[i] <= 'Z')
                    strnum.Add((byte)(str[i] - 'A' + 11));
                else if (str[i] >= 'a' && str[i] <= 'z')
                    strnum.Add((byte)(str[i] - 'a' + 37));
                else strnum.Add(0);
        }
        /// <summary>
        /// The inverse of String_to_Array: 0 turns into a space, so any character that is not a
        /// letter or digit comes back as a space.
        /// </summary>
        protected string Array_to_String(List<byte> inarray) {
            string back = "";
            for (int i = 0; i < inarray.Count; i++)
                if (inarray[i] == 0)
                    back = back + " ";
                else if (inarray[i] < 11)
                    back = back + (char)(inarray[i] - 1 + '0');
                else if (inarray[i] < 37)
                    back = back + (char)(inarray[i] - 11 + 'A');
                else back = back + (char)(inarray[i] - 37 + 'a');
            return back;
        }
        /// <summary>
        /// Adds b cyclically modulo 63, repeating b when it is shorter. For example, 10 plus 60
        /// gives 70 % 63 = 7. b must be non-empty.
        /// </summary>
        protected void Add_Array(ref List<byte> addto, List<byte> b) {
            int j = 0;
            for (int i = 0; i < addto.Count; i++) {
                addto[i] = (byte)((addto[i] + b[j]) % 63);
                j = (j + 1) % b.Count;
            }
        }
        /// <summary>
        /// Byte subtraction wraps below zero, and a result above 128 marks a negative difference,
        /// which is moved back into 0–62. For example, 7 minus 60 gives byte 203, and 203 − 256 +
        /// 63 = 10, undoing the Add_Array example.
        /// </summary>
        protected void Sub_Array(ref List<byte> subfrom, List<byte> b) {
            int j = 0;
            for (int i = 0; i < subfrom.Count; i++) {
                subfrom[i] = (byte)(subfrom[i] - b[j]);
                if (subfrom[i] > 128)
                    subfrom[i] = (byte)(subfrom[i] - 256 + 63);
                j = (j + 1) % b.Count;
            }
        }
        /// <summary>
        /// The output has the same length as the input. Primitive_Decrypt_String undoes it by
        /// subtracting in the reverse order, so input made only of letters and digits comes back
        /// unchanged.
        /// </summary>
        protected string Primitive_Encrypt_String(string unencrypted, string key) {
            List<byte> arr = new List<byte>();
            String_to_Array(unencrypted, ref arr);
            List<byte> constvec = new List<byte>();
            const string constkey = "Crackers: be creative yourselfes!";
            String_to_Array(constkey, ref constvec);
            List<byte> key_in_arr = new List<byte>();
            String_to_Array(key, ref key_in_arr);

            Add_Array(ref arr, constvec);
            Add_Array(ref arr, key_in_arr);

            return Array_to_String(arr);
        }
        protected string Primitive_Decrypt_String(string encrypted, string key) {
            List<byte> arr = new List<byte>();
            String_to_Array(encrypted, ref arr);
            List<byte> constvec = new List<byte>();
            const string constkey=  "Crackers: be creative yourselfes!";
            String_to_Array(constkey, ref constvec);
            List<byte> key_in_arr = new List<byte>();
            String_to_Array(key, ref key_in_arr);

            // The key is subtracted before the constant vector, the reverse of the order in which
            // encryption added them.
            Sub_Array(ref arr, key_in_arr);
            Sub_Array(ref arr, constvec);

            return Array_to_String(arr);
        }
        /// <summary>
        /// Text that does not parse gives 0, which fails the range check below and becomes the
        /// fallback date.
        /// </summary>
        public static DateTime Timestring_to_DateTime(string timestring) {
            long timenum = 0;
            if (timestring != null && timestring != "") {
                try {
                    timenum = Int32.Parse(timestring);
                } catch (Exception) {
                    timenum = 0;
                }
            }
            int y, m, d;
            // Splits the number by division: year = n / 10000, month = (n mod 10000) / 100, day =
            // n mod 100. For example, 12345678 gives year 1234, which is out of range, so the
            // fallback applies.
            y = (int)(timenum / 10000);
            m = (int)((timenum - 10000L * y) / 100);
            d = (int)(timenum % 100);
            if (y < 2000 || y > 3000 || m < 1 || m > 12 || d < 1 || d > 31) {
                d = 1;
                m = 1;
                y = 1980;
            }
            DateTime t0 = new DateTime(y, m, d, 0, 0, 0);
            return t0;
        }

        /// <summary>
        /// Replaces double quote, ampersand, semicolon, question mark and apostrophe with "-" so a
        /// value cannot break the query string. Spaces and all other characters are left as they
        /// are.
        /// </summary>
        public static string AdjustStringForHTTP(string original_string) {
            // Would be better yo use System.Web.HttpUtility.UrlEncode(original_string), but this is
            // botter for the end user!
            string tmp = original_string;
            tmp = tmp.Replace("\"", "-");
            tmp = tmp.Replace("&", "-");
            tmp = tmp.Replace(";", "-");
            tmp = tmp.Replace("?", "-");
            tmp = tmp.Replace("'", "-");

            return tmp;
        }
    };

    /// <summary>
    /// Adds the dialogs that the base class leaves out.
    /// </summary>
    public class Licensing : LicensingWithoutUI{
        public Licensing(string softwarename, Settings_with_Licensing inSettings)
            : base(softwarename, inSettings) {
        }
        public Licensing(string softwarename_standard, string softwarename_pro, Settings_with_Licensing inSettings)
            : base(softwarename_standard, softwarename_pro, inSettings) {
        }

        /// <summary>
        /// Blocks until the user closes the warning dialog.
        /// </summary>
        public override void do_warn_about_5_days_trial_left()
        {
            TrialExpiresIn5Days TE5 = new TrialExpiresIn5Days();
            TE5.ShowDialog();
        }

        /// <summary>
        /// After the license dialog returns OK, it shows a progress form and saves the entered
        /// code. It then sends product, optional pro product, code, Init, licensee and email to the
        /// activation service and reads the text between the retcode tags in the reply.
        /// </summary>
        public void Activate() {
            activatelicense ac = new activatelicense();
            if (ac.ShowDialog() == DialogResult.OK) {
                activatingform act = new activatingform();
                act.Show(); act.label1.Show(); act.Refresh();
                this.Settings.Code = ac.Licensecode;
                this.Settings.SaveSettings();
                string altproduct_str = "";
               if (this.swname_pro != "") 
                    altproduct_str = "&altproduct="+this.swname_pro;
               string url = "http://www.seldenix.example/seldenix_ordersystem/activate.aspx?product={0}" + altproduct_str + "&code={1}&init={2}&licensename={3}&email={4}";
               url = String.Format(url, this.swname_standard, AdjustStringForHTTP(ac.Licensecode), this.Settings.Init,
                    AdjustStringForHTTP(ac.Licensee), AdjustStringForHTTP(ac.Email));

               // The progress form is closed only after the request returns.
               string ret = WebFetch.GetWebPage(url);
               act.Close();
                 
               string retcode = "";
               // 9 is the length of "<retcode>".
               if (ret.IndexOf("<retcode>") >= 0 && ret.IndexOf("</retcode>") > 0)
                   retcode = ret.Substring(ret.IndexOf("<retcode>") + 9, ret.IndexOf("</retcode>") - ret.IndexOf("<retcode>") - 9);
               // The loop runs until Licensestate reaches 2 or more. An empty code, an "ERROR"
               // reply, or a stored code that still fails the check leads to the failure dialog,
               // which receives the URL. Cancelling that dialog stops the loop, and OK retries
               // with the code the dialog supplies.
               do {
                   if (retcode == "" || retcode.IndexOf("ERROR") >= 0) {
                       activationfailed af = new activationfailed();
                       af.url = url;
                       if (af.ShowDialog() != DialogResult.OK)
                           break;
                       retcode = af.retcode;
                   }
                   else {
                       this.Settings.Activationcode = retcode;
                       // A ten-character code beginning "TE" carries a day count in its third and
                       // fourth letters. For example, "TEBF" gives 10 × 1 + 5 = 15 days. Any count
                       // over 100 becomes 0, which sets the end date to today, a day Licensestate
                       // already treats as expired.
                       if (this.Settings.Code.Length == 10 && this.Settings.Code.Substring(0, 2) == "TE") {
                           int d = 10 * (this.Settings.Code[2] - 'A') + (this.Settings.Code[3] - 'A');
                           if (d > 100)
                               d = 0;
                           DateTime invaliddate = DateTime.Now + new TimeSpan(d, 0, 0, 0);
                           this.Settings.LicensedUntil = String.Format("{0}{1}{2}", invaliddate.Year.ToString("D4"), invaliddate.Month.ToString("D2"), invaliddate.Day.ToString("D2"));
                       }
                       else this.Settings.LicensedUntil = "";

                       this.Settings.SaveSettings();
                       retcode = "";
                   }
               } while (this.Licensestate() < 2);
            }
        }
        public bool Validate_license_online() {
            // Trial or expired states (below 2) return true without any network call.
            if (Licensestate() < 2) return true;
            try {
                string product = this.swname_standard;
                if (this.Licensed_as_PRO())
                    product = this.swname_pro;
                string URL = "http://www.seldenix.example/seldenix_ordersystem/validate.aspx?product={0}&code={1}&init={2}&computername={3}&username={4}";
                URL = String.Format(URL, product, this.Settings.Code, this.Settings.Init,
                    AdjustStringForHTTP(Environment.MachineName), AdjustStringForHTTP(Environment.UserName));
                string ret = WebFetch.GetWebPage(URL);

                string retcode = "";
                // The result is false only when the reply has retcode tags and the code inside is
                // not "OK". A missing tag or any exception falls through to true.
                if (ret.IndexOf("<retcode>") >= 0 && ret.IndexOf("</retcode>") > 0)
                {
                    retcode = ret.Substring(ret.IndexOf("<retcode>") + 9, ret.IndexOf("</retcode>") - ret.IndexOf("<retcode>") - 9);
                    return (retcode == "OK");
                }
            } catch (Exception) {
            }
            return true;
        }
    }
}
