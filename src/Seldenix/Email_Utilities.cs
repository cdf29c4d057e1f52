/*
 * Checks and extracts email addresses from free text in two ways. IsValidEmail matches a whole
 * string against a regular expression. The parsing methods instead scan characters one by one.
 * Parse_Mailaddresses and Parse_Mailaddress share the same scan: skip characters not allowed at a
 * start, collect allowed characters, trim trailing characters not allowed at a start, lowercase,
 * then check the @ position and the edges of the local and domain parts.
 * ExtractAddressfromEmailString and ExtractDomain are built on those two parsers, and
 * ExtractDisplaynamefromEmailString reads quoted text.
 */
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
            // Returns the first address found, already lowercased by the parser, or "" when the
            // text holds none.
            ArrayList addresses = Parse_Mailaddresses(instr);
            if (addresses.Count == 0) return "";
            return addresses[0].ToString().ToLower();
        }

        /// <summary>
        /// Treats the character as one inside an address, so only the first set of exclusions
        /// applies.
        /// </summary>
        public static bool char_ok_in_mailaddress(char achar) {
            return char_ok_in_mailaddress(achar, false);
        }

        /// <summary>
        /// Characters at or below 32 (controls and space) and above 126 are always rejected. The
        /// first switch lists separators rejected anywhere. With firstchar set, a further set of
        /// symbols is rejected too, so any character allowed at a start is also allowed inside. The
        /// parsers rely on this.
        /// </summary>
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
            string rest = instr.Substring(instr.IndexOf("\"") + 1);
            if (rest.IndexOf("\"") < 0) return "";
            return rest.Substring(0, rest.IndexOf("\""));

        }

        public static ArrayList Parse_Mailaddresses(string instr) {
            string address;
            string remainder = instr;
            remainder = remainder.ToLower();
            ArrayList back = new ArrayList();
            while (remainder.Length > 0) {
                address = "";
                while (remainder.Length > 0 && !char_ok_in_mailaddress(remainder[0], true))
                    remainder = remainder.Substring(1);
                while (remainder.Length > 0 && char_ok_in_mailaddress(remainder[0])) {
                    address += remainder[0];
                    remainder = remainder.Substring(1);
                }
                while (address.Length > 0 && !char_ok_in_mailaddress(address.Substring(address.Length - 1)[0], true))
                    address = address.Substring(0, address.Length - 1);

                address = address.ToLower();
                // The @ must be neither the first nor the last character.
                if (address.IndexOf("@", 0) > 0 && address.IndexOf("@", 0) < address.Length - 1) {
                    string domainpart = address.Substring(address.IndexOf("@", 0) + 1);
                    // The domain must contain no second @ and must have a dot after its first
                    // character. It must not start or end with an underscore, hyphen or dot.
                    if (domainpart.IndexOf("@", 0) < 0
                        && domainpart.IndexOf(".", 0) > 0
                        && domainpart.Substring(0, 1) != "_" && domainpart.Substring(domainpart.Length - 1) != "_"
                        && domainpart.Substring(0, 1) != "-" && domainpart.Substring(domainpart.Length - 1) != "-"
                        && domainpart.Substring(0, 1) != "." && domainpart.Substring(domainpart.Length - 1) != ".") {
                        string localpart = address.Substring(0, address.IndexOf("@", 0));
                        // The local part may start with an underscore but not end with one. It may
                        // not start or end with a hyphen or dot.
                        if (localpart.Length >= 1 &&
                            localpart.Substring(localpart.Length - 1) != "_" &&
                            localpart.Substring(0, 1) != "-" && localpart.Substring(localpart.Length - 1) != "-" &&
                            localpart.Substring(0, 1) != "." && localpart.Substring(localpart.Length - 1) != ".")
                            back.Add(address);
                    }

                }
            }
            return back;
        }

        public static bool Parse_Mailaddress(string instr, out string fulladdress, out string localpart,
                                            out string domainpart) {
            string address;
            string remainder = instr;
            remainder = remainder.ToLower();
            fulladdress = ""; localpart = ""; domainpart = "";
            address = "";
            while (remainder.Length > 0 && !char_ok_in_mailaddress(remainder[0], true))
                remainder = remainder.Substring(1);
            while (remainder.Length > 0 && char_ok_in_mailaddress(remainder[0])) {
                address += remainder[0];
                remainder = remainder.Substring(1);
            }
            while (address.Length > 0 && !char_ok_in_mailaddress(address.Substring(address.Length - 1)[0], true))
                address = address.Substring(0, address.Length - 1);

            address = address.ToLower();
            // These checks follow the same rules as Parse_Mailaddresses, one rule per early
            // return.
            if (address.IndexOf("@", 0) <= 0) return false;
            if (address.IndexOf("@", 0) >= address.Length - 1) return false;
            string p_domainpart = address.Substring(address.IndexOf("@", 0) + 1);
            if (p_domainpart.IndexOf("@", 0) >= 0) return false;
            if (p_domainpart.IndexOf(".", 0) <= 0) return false;
            if (p_domainpart.Substring(0, 1) == "_") return false;
            if (p_domainpart.Substring(p_domainpart.Length - 1) == "_") return false;
            if (p_domainpart.Substring(0, 1) == "-") return false;
            if (p_domainpart.Substring(p_domainpart.Length - 1) == "-") return false;
            if (p_domainpart.Substring(0, 1) == ".") return false;
            if (p_domainpart.Substring(p_domainpart.Length - 1) == ".") return false;
            string p_localpart = address.Substring(0, address.IndexOf("@", 0));
            if (p_localpart.Length < 1) return false;
            if (p_localpart.Substring(p_localpart.Length - 1) == "_") return false;
            if (p_localpart.Substring(0, 1) == "-") return false;
            if (p_localpart.Substring(p_localpart.Length - 1) == "-") return false;
            if (p_localpart.Substring(0, 1) == ".") return false;
            if (p_localpart.Substring(p_localpart.Length - 1) == ".") return false;
            fulladdress = address; localpart = p_localpart; domainpart = p_domainpart;
            return true;

        }

        /// <summary>
        /// Returns the lowercased domain part, or "" whenever Parse_Mailaddress rejects the input,
        /// including when the address is not the first run.
        /// </summary>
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
