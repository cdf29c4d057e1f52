using System;
using System.Collections.Generic;

namespace Base26Calculations {
    /// <summary>
    /// A whole number written with the letters A (0) to Z (25), the most significant digit first.
    /// A string is read digit by digit: a letter counts as itself in either case, any other
    /// character as its code modulo 26. Sums of such numbers sign the settings and licence codes.
    /// </summary>
    public class Base26 {
        private static Random random = new Random();
        // Least significant digit first.
        private List<int> digits = new List<int>();

        public Base26() {
        }
        public Base26(string value) {
            if (value == null) return;
            for (int i = value.Length - 1; i >= 0; i--) {
                char c = Char.ToUpperInvariant(value[i]);
                digits.Add(c >= 'A' && c <= 'Z' ? c - 'A' : c % 26);
            }
        }

        public static Base26 operator +(Base26 a, Base26 b) {
            Base26 sum = new Base26();
            int carry = 0;
            for (int i = 0; i < a.digits.Count || i < b.digits.Count || carry > 0; i++) {
                int d = carry + (i < a.digits.Count ? a.digits[i] : 0) + (i < b.digits.Count ? b.digits[i] : 0);
                sum.digits.Add(d % 26);
                carry = d / 26;
            }
            return sum;
        }

        public static explicit operator string(Base26 b) {
            return b.ToString();
        }

        /// <summary>Replaces the number with length random digits.</summary>
        public void Random(int length) {
            digits.Clear();
            for (int i = 0; i < length; i++)
                digits.Add(random.Next(26));
        }

        public override string ToString() {
            char[] back = new char[digits.Count];
            for (int i = 0; i < digits.Count; i++)
                back[digits.Count - 1 - i] = (char)('A' + digits[i]);
            return new string(back);
        }
    }
}
