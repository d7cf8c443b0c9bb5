/*
 * Small string helpers: case-insensitive equality, a substring test under a chosen comparison, and
 * splitting of PascalCase names into words.
 */
using System;
using System.Text;

namespace ZenraTra.General
{ 
  public static class StandardHelpers
  {
    public static bool StringsEqual (string sa, string sb)
    {
      return 0 == string.Compare(sa, sb, true);
    }

    /// <summary>
    /// "PascalCase" gives "Pascal Case". A run of capitals stays together, so "IOError" stays
    /// "IOError", unless bSplitAllCaps is set, which gives "I O Error".
    /// </summary>
    public static string SplitPascalCase (string sName, bool bSplitAllCaps = false)
    {
      StringBuilder sb = new StringBuilder();
      bool bUpperCase = false;

      foreach (char c in sName) {
        if (char.IsUpper(c)) { // a capital!!
          if (sb.Length > 0 && (bSplitAllCaps || !bUpperCase))
            sb.Append(' ');
          bUpperCase = true;
        } else {
          bUpperCase = false;
        }
        sb.Append(c);
      }
      return sb.ToString();
    }

    public static bool Contains(this string source, string toCheck, StringComparison comp)
    { 
      return source.IndexOf(toCheck, comp) >= 0;
    }
  }
}
