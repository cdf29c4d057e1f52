/*
 * Provides a small character-by-character XML reader and writer used as a settings store.
 * symeDor_File holds one root symeDor_Element and exposes GetValue and SetValue by section and
 * entry. Values live at profile, then a child named section name="…", then a child named entry
 * name="…". An element's Name holds the whole tag text, including attributes, so lookups must
 * match that text exactly apart from case. Writing indents each level by two spaces and
 * HTML-encodes leaf values; reading decodes them.
 */
using System; 
using System.Collections.Generic;
using System.IO; 
using System.Web;

namespace symeDor
{
  public class symeDor_File
  {
    /// <summary>
    /// Root element. Read_from_file sets its Name to the first tag that is not an XML declaration,
    /// and its children hold the rest of the document.
    /// </summary>
    symeDor_Element Element; 
    public symeDor_File()
    {
      Element=new symeDor_Element();
    }
    public symeDor_File( string import_from_filename)
    {
      Element=new symeDor_Element();
      Read_from_file( import_from_filename);
    }
    /// <summary>
    /// Returns false when the file is missing or when the stream ends before the root element is
    /// fully closed; true only after the root's closing tag has been read.
    /// </summary>
    public bool Read_from_file( string filename)
    {
      if (File.Exists( filename))
      {
        int get;
        using (StreamReader infile=new StreamReader( filename))
        {
          string buf;
          do
          {
            get=infile.Read();
            if (get<0)
              return false;
            else
            {
              char c=(char) get;

              if (c=='<')
              {
                buf="";
                do
                {
                  get=infile.Read();
                  if (get<0)
                    return false;
                  c=(char) get;
                  if (c!='>')
                    buf=buf+c;
                } while (c!='>');
                buf=buf.Trim();
                // Tags starting with "?xml" are skipped; the first other tag ends the scan and
                // becomes the root's Name.
                if (!buf.StartsWith("?xml"))
                  break;
              }
            }
          } while (true);

          Element.Name=buf;
          return Element.Read_from_file( infile);
        }
      }
      else
        return false;
    }
    public void Write_to_file( string filename)
    {
      using (StreamWriter outfile=new StreamWriter( filename))
      {
        // StreamWriter writes UTF-8 by default.
        outfile.WriteLine( "<?xml version = \"1.0\" encoding = \"UTF-8\" standalone = \"yes\" ?>");
        Element.Write_to_file( outfile, 0);
        outfile.Close();
      }
    }

    /// <summary>
    /// Returns null as soon as any level is missing. For example, section "General" and entry
    /// "Width" look for a child "profile", then "section name=\"General\"", then "entry
    /// name=\"Width\"".
    /// </summary>
    symeDor_Element ccGetProfileValue( string section, string entry)
    {
      symeDor_Element profilee=Element.find_subelement( "profile");
      if (profilee==null)
        return null;

      symeDor_Element sectione=profilee.find_subelement( "section name=\""+section+"\"");
      if (sectione==null)
        return null;

      symeDor_Element entrye=sectione.find_subelement( "entry name=\""+entry+"\"");
      if (entrye==null)
        return null;

      return entrye;
    }
    public string ccGetProfileString( string section, string entry, string defaultvalue)
    {
      symeDor_Element entrye=ccGetProfileValue( section, entry);
      if (entrye==null)
        return defaultvalue;
      else
        return entrye.tostring();
    }

    /// <summary>
    /// Int32.Parse throws FormatException when a stored value is not a whole number, instead of
    /// returning the default.
    /// </summary>
    public int ccGetProfileInt( string section, string entry, int defaultvalue)
    {
      symeDor_Element entrye=ccGetProfileValue( section, entry);
      if (entrye==null)
        return defaultvalue;
      else
        return entrye.toint();
    }
    public bool ccGetProfileBool( string section, string entry, bool defaultvalue)
    {
      symeDor_Element entrye=ccGetProfileValue( section, entry);
      if (entrye==null)
        return defaultvalue;
      else
        return entrye.tobool();
    }

    /// <summary>
    /// Unlike the lookup above, this creates each missing level (profile, section, entry) and
    /// appends it, so later writes reuse the same nodes.
    /// </summary>
    symeDor_Element ccMakeProfileValue( string section, string entry)
    {
      symeDor_Element profilee=Element.find_subelement( "profile");
      if (profilee==null)
      {
        profilee=new symeDor_Element( "profile");
        Element.Add( profilee);
      }

      symeDor_Element sectione=profilee.find_subelement( "section name=\""+section+"\"");
      if (sectione==null)
      {
        sectione=new symeDor_Element( "section name=\""+section+"\"");
        profilee.Add( sectione);
      }

      symeDor_Element entrye=sectione.find_subelement( "entry name=\""+entry+"\"");
      if (entrye==null)
      {
        entrye=new symeDor_Element( "entry name=\""+entry+"\"");
        sectione.Add( entrye);
      }

      return entrye;
    }
    public void ccSetProfileValue( string section, string entry, string stringvalue)
    {
      symeDor_Element entrye=ccMakeProfileValue( section, entry);
      entrye.set_value( stringvalue);
    }
    public void ccSetProfileValue( string section, string entry, int intvalue)
    {
      symeDor_Element entrye=ccMakeProfileValue( section, entry);
      entrye.set_value( intvalue);
    }
    public void ccSetProfileValue( string section, string entry, bool boolvalue)
    {
      symeDor_Element entrye=ccMakeProfileValue( section, entry);
      entrye.set_value( boolvalue);
    }

    /// <summary>
    /// The SetValue and GetValue overloads only forward to the matching ccSetProfileValue and
    /// ccGetProfile methods, chosen by the value's type.
    /// </summary>
    public void SetValue( string section, string entry, string stringvalue)
    { 
      ccSetProfileValue( section, entry, stringvalue);
    }
    public void SetValue( string section, string entry, int intvalue)
    { 
      ccSetProfileValue( section, entry, intvalue);
    }
    public void SetValue( string section, string entry, bool boolvalue)
    { 
      ccSetProfileValue( section, entry, boolvalue);
    }

    public string GetValue( string section, string entry, string defaultval)
    { 
      return ccGetProfileString( section, entry, defaultval);
    }
    public int GetValue( string section, string entry, int defaultval)
    { 
      return ccGetProfileInt( section, entry, defaultval);
    }
    public bool GetValue( string section, string entry, bool defaultval)
    { 
      return ccGetProfileBool( section, entry, defaultval);
    }
  };

  /// <summary>
  /// One node of the tree: Name is the full tag text, Value the decoded text read before the node's
  /// closing tag, and sub_elements its children in file order.
  /// </summary>
  class symeDor_Element
  {
    public string Name;
    string Value;
    List<symeDor_Element> sub_elements;

    public symeDor_Element( )
    { 
      Name="";
      Value="";
      sub_elements=new List<symeDor_Element>();
    }
    public symeDor_Element( string newName, string newValue)
    { 
      Name=newName;
      set_value( newValue);
      sub_elements=new List<symeDor_Element>();
    }
    public symeDor_Element( string newName, int newValue)
    { 
      Name=newName;
      set_value( newValue);
      sub_elements=new List<symeDor_Element>();
    }
    public symeDor_Element( string newName, bool newValue)
    { 
      Name=newName;
      set_value( newValue);
      sub_elements=new List<symeDor_Element>();
    }
    public symeDor_Element( string newName)
    { 
      Name=newName;
      Value="";
      sub_elements=new List<symeDor_Element>();
    }
    /// <summary>
    /// The new element shares the source's child list rather than copying it, so adding a child to
    /// either one changes both; CopyFrom behaves the same way.
    /// </summary>
    public symeDor_Element( symeDor_Element from)
    {
      Name=from.Name;
      Value=from.Value;
      sub_elements=from.sub_elements;
    }

    public void CopyFrom( symeDor_Element from)
    {
      Name=from.Name;
      Value=from.Value;
      sub_elements=from.sub_elements;
    }

    public symeDor_Element this [string index]
    {
      get
      {
        return find_subelement( index);
      }
      set
      {
        find_subelement( index);
      }
    }

    /// <summary>
    /// Resolves a slash-separated path case-insensitively. The first segment may match this element
    /// itself or one of its direct children, and the rest is resolved from there. For example,
    /// "profile/section name=\"A\"" called on an element named "profile" continues with "section
    /// name=\"A\"" on itself and returns the matching child. Returns null when a segment is not
    /// found.
    /// </summary>
    public symeDor_Element find_subelement( string index)
    {
      string left=index;
      if (index.IndexOf( '/')>-1)
      {
        left=index.Substring( 0, index.IndexOf("/"));
        index=index.Substring( left.Length+1);
      }
      else
        index="";

      if (Name.ToLower()==left.ToLower())
      {
        if (index!="")
          return find_subelement( index);
        else
          return this;
      }
      else
      {
        foreach (symeDor_Element e in sub_elements)
          if (e.Name.ToLower()==left.ToLower())
          {
            if (index!="")
              return e.find_subelement( index);
            else
              return e;
          }
      }
      return null;
    }
    public void Add( symeDor_Element addthis)
    {
      sub_elements.Add( addthis);
    }
    /// <summary>
    /// An element with children writes opening and closing lines around them. An element without
    /// children writes one line containing its HTML-encoded Value. An element with an empty Name
    /// writes only its children.
    /// </summary>
    public void Write_to_file( StreamWriter outfile, int indent)
    {
      string prefix="";
      int i;
      for (i=0; i<indent; i++) 
        prefix+=" ";

      string end_name;
      // The closing tag uses only the name before the first space, so "entry name=\"x\"" closes as
      // "</entry>".
      if (Name.IndexOf(" ")<0)
        end_name=Name;
      else
        end_name=Name.Substring( 0, Name.IndexOf(" "));

      if ((sub_elements.Count)>0)
      {
        if (Name!="")
          outfile.WriteLine( prefix+"<"+Name+">");
        foreach (symeDor_Element e in sub_elements)
          e.Write_to_file( outfile, indent+2);
        if (Name!="")
          outfile.WriteLine( prefix+"</"+end_name+">");
      }
      else
        outfile.WriteLine( prefix+"<"+Name+">"+HttpUtility.HtmlEncode(Value)+"</"+end_name+">");
    }
    /// <summary>
    /// Reads text up to each next tag. A tag that is not this element's own closing tag starts a
    /// child, which reads itself recursively and is then added. The loop stops at "/" plus this
    /// element's name, compared case-insensitively. Returns false if the stream ends first.
    /// </summary>
    public bool Read_from_file( StreamReader infile)
    {
      string tag;
      string tag_name;
      string own_name;
      do
      {
        int get;

        string text="";

        char c;
        do
        {
          get=infile.Read();
          if (get<0)
            return false;
          else
          {
            c=(char) get;
            if (c!='<')
              text=text+c;
          }
        } while (c!='<');
	text.Replace("\r","");
	text.Replace("\n","");
	text=text.Trim();


        tag="";
        do
        {
          get=infile.Read();
          if (get<0)
            return false;
          else
          {
            c=(char) get;
            if (c!='>')
              tag=tag+c;
          }
        } while (c!='>');
        tag=tag.Trim();

        // Value is overwritten for every tag, so the value kept is the text just before the
        // closing tag.
        Value=HttpUtility.HtmlDecode( text);

        if (tag.IndexOf(" ")<0)
          tag_name=tag;
        else
          tag_name=tag.Substring( 0, tag.IndexOf(" "));
        
        if (Name.IndexOf(" ")<0)
          own_name=Name;
        else
          own_name=Name.Substring( 0, Name.IndexOf(" "));

        if (tag_name.ToLower()!="/"+own_name.ToLower())
        {
          // The child gets the whole tag text, attributes included, as its Name; that is the form
          // find_subelement matches against.
          symeDor_Element add_new=new symeDor_Element( tag);
          if (!add_new.Read_from_file( infile))
            return false;
          Add( add_new);
        }
      } while (tag_name.ToLower()!="/"+own_name.ToLower());

      return true;
    }
    public int toint()
    {
      return Int32.Parse( Value);
    }
    public bool tobool()
    {
      // Any value other than "false" in some casing counts as true, including an empty string;
      // set_value(bool) writes "True" or "False".
      return (Value.ToLower()!="false");
    }
    public string tostring()
    {
      return Value;
    }

    /// <summary>
    /// Each added copy shares its source's child list, as the copy constructor does.
    /// </summary>
    public void copy_all_subelements( ref symeDor_Element to)
    {
      symeDor_Element e;
      foreach (symeDor_Element sub in sub_elements)
      {
        e=new symeDor_Element( sub);
        to.Add( e);
      }
    }

    public void set_value( string newval)
    {
      Value=newval;
    }
    public void set_value( int newval)
    {
      Value=newval.ToString();
    }
    public void set_value( bool newval)
    {
      if (newval)
        Value="True";
      else
        Value="False";
    }
  };

}
