/*
 * Looks up the logged-on Windows user in Active Directory and returns their display name and SMTP
 * addresses. It reads the domain's default naming context from rootDSE and searches for a
 * person/user object whose samAccountName equals Environment.UserName. It then collects the mail
 * attribute followed by each proxy address with an "smtp:" prefix in any case, with the prefix
 * removed.
 */
using System; 
using System.Windows.Forms;
using System.DirectoryServices;

using symeDor;

namespace Seldenix
{
  public class AD_Utilities
  {
    public static void GetCurrentUsersEmailsFromAD(ref System.Collections.Specialized.StringCollection Emails,
        ref String Full_Name)
    {
      Emails = new System.Collections.Specialized.StringCollection();

      try
      {
        string strUsername = System.Environment.UserName;
        string rootAddress;
        using (DirectoryEntry rootEntry = new DirectoryEntry("LDAP://rootDSE"))
          rootAddress = rootEntry.Properties["defaultNamingContext"].Value.ToString();
        string ldapPath = @"LDAP://" + rootAddress;

        string strFilter = "(&(samAccountName=" + EscapeLdapFilterValue(strUsername) + ")(objectCategory=person)(objectClass=user))";

        SearchResult result = null;
        using (DirectoryEntry entry = new DirectoryEntry(ldapPath))
        {
          using (DirectorySearcher mySearcher = new DirectorySearcher(entry))
          {
            mySearcher.Filter = strFilter;

            // If no account matches, result stays null and the property access below throws. That
            // and any other failure end in the catch, which sets Emails to null; Full_Name keeps
            // its previous value unless it was already assigned.
            using (SearchResultCollection mycontacts = mySearcher.FindAll())
              result = (mycontacts.Count == 0) ? null : mycontacts[0];

            Full_Name = result.Properties["displayName"][0] as String;
            String mail = result.Properties["mail"][0] as String;
            Emails.Add(mail);
            foreach (string proxyaddress in result.Properties["proxyaddresses"])
            {
              if (proxyaddress.ToLower().StartsWith("smtp:"))
              {
                Emails.Add(proxyaddress.Substring(5));
              }
            }
          }
        }
      }
      catch
      {
        Emails = null;
      }

        return;
    }

    private static String EscapeLdapFilterValue(String value)
    {
      if (value == null)
        return "";
      // Backslash is replaced first, so the backslashes added for the other characters are not
      // escaped again; for example, "a*b" becomes "a\2ab".
      return value.Replace("\\", "\\5c").Replace("*", "\\2a").Replace("(", "\\28").Replace(")", "\\29").Replace("\0", "\\00");
    }

    public AD_Utilities( )
    {
    }

  }

}
