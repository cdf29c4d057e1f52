// Stand-in for the Outlook program: registers an add-in assembly as regasm would (/regserver,
// /unregserver PATH), loads the add-ins registered under Outlook's Addins key, fills the Inbox
// from a folder of .eml files and shows the explorer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Extensibility;

namespace Microsoft.Office.Interop.Outlook
{
    public static class Program
    {
        public const string AddinsKey = @"Software\Microsoft\Office\Outlook\Addins";

        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length == 2 && (args[0] == "/regserver" || args[0] == "/unregserver"))
            {
                Register(args[1], args[0] == "/regserver");
                return;
            }
            Application app = new Application();
            if (args.Length > 0) LoadInbox(app, args[0]);
            LoadAddins(app);
            System.Windows.Forms.Application.Run(app.ActiveExplorer());
        }

        /// <summary>Calls the assembly's [ComRegisterFunction] (or [ComUnregisterFunction]) methods with their types.</summary>
        public static void Register(string path, bool register)
        {
            // Only the registration methods are run here; regasm also writes the COM class entries
            // to the registry, which this stub skips.
            Type attribute = register ? typeof(ComRegisterFunctionAttribute) : typeof(ComUnregisterFunctionAttribute);
            foreach (Type t in Assembly.LoadFrom(path).GetTypes())
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.IsDefined(attribute, false)) m.Invoke(null, new object[] { t });
        }

        /// <summary>Creates each add-in registered with LoadBehavior 3 by its ProgId, connects it, then completes start-up.</summary>
        public static List<IDTExtensibility2> LoadAddins(Application app)
        {
            List<IDTExtensibility2> addins = new List<IDTExtensibility2>();
            RegistryKey key = Registry.CurrentUser.OpenSubKey(AddinsKey);
            foreach (string progId in key == null ? new string[0] : key.GetSubKeyNames())
            {
                RegistryKey a = key.OpenSubKey(progId);
                // Only LoadBehavior 3 loads here. Other values, such as Outlook's load-on-demand
                // ones, leave the add-in unloaded.
                if ((int)a.GetValue("LoadBehavior", 0) != 3) continue;
                // Outlook creates the add-in through COM from its ProgId. This stub instead loads
                // the assembly from the key's CodeBase value and picks the exported class whose
                // generated ProgId matches.
                Assembly assembly = Assembly.LoadFrom((string)a.GetValue("CodeBase"));
                Type t = Array.Find(assembly.GetExportedTypes(), x => x.IsClass && string.Equals(Marshal.GenerateProgIdForType(x), progId, StringComparison.OrdinalIgnoreCase));
                IDTExtensibility2 addin = (IDTExtensibility2)Activator.CreateInstance(t);
                addin.OnConnection(app);
                addins.Add(addin);
            }
            foreach (IDTExtensibility2 addin in addins) addin.OnStartupComplete();
            app.ActiveExplorer().BuildMenu();
            return addins;
        }

        /// <summary>Each .eml becomes a received mail: its header block (CRLF) as transport headers, To and CC as recipients.</summary>
        public static void LoadInbox(Application app, string folder)
        {
            string[] files = Directory.GetFiles(folder, "*.eml");
            Array.Sort(files);
            foreach (string path in files)
            {
                string text = File.ReadAllText(path).Replace("\r\n", "\n");
                int end = text.IndexOf("\n\n");
                if (end < 0) end = text.Length;
                string head = text.Substring(0, end), body = text.Substring(Math.Min(end + 2, text.Length));
                MailItem m = app.CreateItem(OlItemType.olMailItem);
                m.TransportHeaders = head.Replace("\n", "\r\n") + "\r\n";
                m.Sent = true;
                m.Parent = app.Inbox;
                m.Subject = Header(head, "Subject");
                m.SenderEmailAddress = Header(head, "From") == "" ? "" : new MailAddress(Header(head, "From")).Address;
                m.Recipients.AddList(Header(head, "To"));
                m.Recipients.AddList(Header(head, "CC"));
                m.HTMLBody = Header(head, "Content-Type").StartsWith("text/html") ? body : "<html><body>" + WebUtility.HtmlEncode(body) + "</body></html>";
                app.Inbox.Items.Add(m);
            }
        }

        static string Header(string head, string name)
        {
            foreach (string line in head.Split('\n'))
                if (line.StartsWith(name + ":", StringComparison.OrdinalIgnoreCase)) return line.Substring(name.Length + 1).Trim();
            return "";
        }
    }
}
