using System;
using System.Text.RegularExpressions;
using System.Collections;

namespace Seldenix {
    // Email Validity Check
    public class Email_Utilities {
        public static bool IsValidEmail(string email) {
            string strRegex = @"^[a-zA-Z0-9]([\w\.-]*[a-zA-Z0-9])?@[a-zA-Z0-9][\w\.-]*[a-zA-Z0-9]\.[a-zA-Z][a-zA-Z\.]*[a-zA-Z]$";
            Regex re = new Regex(strRegex, RegexOptions.IgnorePatternWhitespace);
            bool IsValid = false;
            if (string.IsNullOrEmpty(email)) {
                IsValid = false;
            }
            else {
                IsValid = re.IsMatch(email);
            }

            return IsValid;
        }

        // experimental ---------------------------------------------
        public static string ExtractAddressfromEmailString(string instr) {
            ArrayList foo = Parse_Mailaddresses(instr);
            if (foo.Count == 0) return "";
            return foo[0].ToString().ToLower();
        }

        public static bool char_ok_in_mailaddress(char achar) {
            return char_ok_in_mailaddress(achar, false);
        }

        public static bool char_ok_in_mailaddress(char achar, bool firstchar) {
            if (achar <= 32) return false;
            if (achar > 126) return false;
            switch (achar) {
                case '"':
                case '(':
                case ')':
                case ',':
                case ':':
                case ';':
                case '<':
                case '>':
                case '?':
                case '[':
                case '\\':
                case ']':
                case '|':
                    return false;
            }
            if (firstchar)
                switch (achar) {
                    case '!':
                    case '#':
                    case '$':
                    case '%':
                    case '&':
                    case '\'':
                    case '*':
                    case '+':
                    case '/':
                    case '=':
                    case '?':
                    case '~':
                        return false;
                }
            return true;
        }

        public static string ExtractDisplaynamefromEmailString(string instr) {
            if (instr.IndexOf("\"") < 0) return "";
            string foo = instr.Substring(instr.IndexOf("\"") + 1);
            if (foo.IndexOf("\"") < 0) return "";
            return foo.Substring(0, foo.IndexOf("\""));

        }

        public static ArrayList Parse_Mailaddresses(string instr) {
            string foo;
            string remainder = instr;
            remainder = remainder.ToLower();
            ArrayList back = new ArrayList();
            while (remainder.Length > 0) {
                foo = "";
                while (remainder.Length > 0 && !char_ok_in_mailaddress(remainder[0], true))
                    remainder = remainder.Substring(1);
                while (remainder.Length > 0 && char_ok_in_mailaddress(remainder[0])) {
                    foo += remainder[0];
                    remainder = remainder.Substring(1);
                }
                while (foo.Length > 0 && !char_ok_in_mailaddress(foo.Substring(foo.Length - 1)[0], true))
                    foo = foo.Substring(0, foo.Length - 1);

                foo = foo.ToLower();
                if (foo.IndexOf("@", 0) > 0 && foo.IndexOf("@", 0) < foo.Length - 1) {
                    string domainpart = foo.Substring(foo.IndexOf("@", 0) + 1);
                    if (domainpart.IndexOf("@", 0) < 0
                        && domainpart.IndexOf(".", 0) > 0
                        && domainpart.Substring(0, 1) != "_" && domainpart.Substring(domainpart.Length - 1) != "_"
                        && domainpart.Substring(0, 1) != "-" && domainpart.Substring(domainpart.Length - 1) != "-"
                        && domainpart.Substring(0, 1) != "." && domainpart.Substring(domainpart.Length - 1) != ".") {
                        string localpart = foo.Substring(0, foo.IndexOf("@", 0));
                        if (localpart.Length >= 1 &&
                            localpart.Substring(localpart.Length - 1) != "_" &&
                            localpart.Substring(0, 1) != "-" && localpart.Substring(localpart.Length - 1) != "-" &&
                            localpart.Substring(0, 1) != "." && localpart.Substring(localpart.Length - 1) != ".")
                            back.Add(foo);
                    }

                }
            }
            return back;
        }

        public static bool Parse_Mailaddress(string instr, out string fulladdress, out string localpart,
                                            out string domainpart) {
            string foo;
            string remainder = instr;
            remainder = remainder.ToLower();
            fulladdress = ""; localpart = ""; domainpart = "";
            foo = "";
            while (remainder.Length > 0 && !char_ok_in_mailaddress(remainder[0], true))
                remainder = remainder.Substring(1);
            while (remainder.Length > 0 && char_ok_in_mailaddress(remainder[0])) {
                foo += remainder[0];
                remainder = remainder.Substring(1);
            }
            while (foo.Length > 0 && !char_ok_in_mailaddress(foo.Substring(foo.Length - 1)[0], true))
                foo = foo.Substring(0, foo.Length - 1);

            foo = foo.ToLower();
            if (foo.IndexOf("@", 0) <= 0) return false;
            if (foo.IndexOf("@", 0) >= foo.Length - 1) return false;
            string p_domainpart = foo.Substring(foo.IndexOf("@", 0) + 1);
            if (p_domainpart.IndexOf("@", 0) >= 0) return false;
            if (p_domainpart.IndexOf(".", 0) <= 0) return false;
            if (p_domainpart.Substring(0, 1) == "_") return false;
            if (p_domainpart.Substring(p_domainpart.Length - 1) == "_") return false;
            if (p_domainpart.Substring(0, 1) == "-") return false;
            if (p_domainpart.Substring(p_domainpart.Length - 1) == "-") return false;
            if (p_domainpart.Substring(0, 1) == ".") return false;
            if (p_domainpart.Substring(p_domainpart.Length - 1) == ".") return false;
            string p_localpart = foo.Substring(0, foo.IndexOf("@", 0));
            if (p_localpart.Length < 1) return false;
            if (p_localpart.Substring(p_localpart.Length - 1) == "_") return false;
            if (p_localpart.Substring(0, 1) == "-") return false;
            if (p_localpart.Substring(p_localpart.Length - 1) == "-") return false;
            if (p_localpart.Substring(0, 1) == ".") return false;
            if (p_localpart.Substring(p_localpart.Length - 1) == ".") return false;
            fulladdress = foo; localpart = p_localpart; domainpart = p_domainpart;
            return true;

        }

        public static string ExtractDomain(string in_address) {
            string dummy1;
            string dummy2;
            string back;
            if (!Parse_Mailaddress(in_address, out dummy1, out dummy2, out back)) return "";
            return back;
        }
        // experimental END------------------------------------------
    }
}
