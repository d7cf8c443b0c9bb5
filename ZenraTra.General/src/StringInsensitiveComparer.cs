using System;
using System.Collections.Generic;
using System.Globalization;

namespace ZenraTra.General
{
  /// <summary>
  /// A string comparer that ignores case when making comparisons.
  /// </summary>
  /// <remarks>
  /// <para>
  /// This class is used to test for equality in dictionary to look up
  /// values by string, and to sort strings without regard to case.
  /// </para>
  /// </remarks>
  public class StringInsensitiveComparer : IEqualityComparer<string>, IComparer<string>
  {
    public StringInsensitiveComparer() { }
    #region IEqualityComparer<string> Members
    bool IEqualityComparer<string>.Equals(string x, string y)
    {
      // Culture-aware comparison ignoring case; two nulls are equal, and null is never equal to a
      // string.
      return 0 == String.Compare(x, y, true);
    }
    int IEqualityComparer<string>.GetHashCode(string obj)
    {
      // The hash follows the same culture rules with case ignored, so strings that Equals finds
      // equal hash alike; null hashes to -1.
      if (null == obj)
        return -1;
      else
        return CultureInfo.CurrentCulture.CompareInfo.GetHashCode(obj, CompareOptions.IgnoreCase);
    }
    #endregion // End of IEqualityComparer<string> Members
    #region IComparer<string> Members
    int IComparer<string>.Compare(string x, string y)
    {
      // Sort order follows the current culture with case ignored; null sorts before any string.
      return String.Compare(x, y, true);
    }
    #endregion // End of IComparer<string> Members
  }
}
