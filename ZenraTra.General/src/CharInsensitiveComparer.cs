using System;
using System.Collections.Generic;

namespace ZenraTra.General
{
  /// <summary>
  /// Implement a character comparer that ignores case.
  /// </summary>
  /// <remarks>
  /// <para>
  /// This class is used to look something up in a dictionary, so the
  /// GetHashCode method hashes the upper-case form of a character.
  /// </para>
  /// </remarks>
  public class CharInsensitiveComparer : IEqualityComparer<char>
  {
    public CharInsensitiveComparer()
    {
    }
    #region IEqualityComparer<char> Members
    bool IEqualityComparer<char>.Equals(char x, char y)
    {
      // char.ToUpper uses the current culture.
      return char.ToUpper(x) == char.ToUpper(y);
    }
    int IEqualityComparer<char>.GetHashCode(char obj)
    {
      // Hashing the upper-case form gives characters that Equals treats as equal the same hash.
      return char.ToUpper(obj);
    }
    #endregion // End of IEqualityComparer<char> Members
  }
}
