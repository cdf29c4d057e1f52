namespace ChangeSender
{
  [System.Diagnostics.DebuggerNonUserCode]
  [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
  internal class Licensestrings
  {
    private static System.Resources.ResourceManager resourceMan;

    private static System.Globalization.CultureInfo resourceCulture;

    internal Licensestrings()
    {
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static System.Resources.ResourceManager ResourceManager
    {
      get
      {
        if (object.ReferenceEquals(resourceMan, null))
        {
          System.Resources.ResourceManager temp = new System.Resources.ResourceManager("ChangeSender.Licensestrings", typeof(Licensestrings).Assembly);
          resourceMan = temp;
        }
        return resourceMan;
      }
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static System.Globalization.CultureInfo Culture
    {
      get
      {
        return resourceCulture;
      }
      set
      {
        resourceCulture = value;
      }
    }

    internal static string strLicensestate0
    {
      get
      {
        return ResourceManager.GetString("strLicensestate0", resourceCulture);
      }
    }

    internal static string strLicensestate1
    {
      get
      {
        return ResourceManager.GetString("strLicensestate1", resourceCulture);
      }
    }

    internal static string strLicensestate2
    {
      get
      {
        return ResourceManager.GetString("strLicensestate2", resourceCulture);
      }
    }

    internal static string strLicensestate3
    {
      get
      {
        return ResourceManager.GetString("strLicensestate3", resourceCulture);
      }
    }
  }
}
