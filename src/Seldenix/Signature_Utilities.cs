using System;
using System.IO;

namespace Seldenix {
    /// <summary>Outlook's signatures: one &lt;name&gt;.htm file each in %APPDATA%\Microsoft\Signatures.</summary>
    public class Signature_Utilities {
        private static string Folder() {
            return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Microsoft\\Signatures";
        }

        /// <summary>The signature names, sorted; null when there is none.</summary>
        public static string[] SignatureList() {
            if (!Directory.Exists(Folder())) return null;
            string[] names = Directory.GetFiles(Folder(), "*.htm");
            if (names.Length == 0) return null;
            for (int i = 0; i < names.Length; i++)
                names[i] = Path.GetFileNameWithoutExtension(names[i]);
            Array.Sort(names);
            return names;
        }

        /// <summary>The HTML of the named signature, "" when it does not exist.</summary>
        public static string ReadSignature(string name) {
            string filename = Folder() + "\\" + name + ".htm";
            if (!File.Exists(filename)) return "";
            return File.ReadAllText(filename);
        }
    }
}
