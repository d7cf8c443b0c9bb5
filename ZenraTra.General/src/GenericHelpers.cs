using System;
using System.Collections;

namespace ZenraTra.General
{
  /// <summary>
  /// A collection of generic helper functions.
  /// </summary>
  /// <remarks>
  /// <para>
  /// We abuse class template with static function templates.
  /// </para>
  /// <para>
  /// ArrayOf is a function that allows us to allocate an
  /// array of objects of type constrained to have default constructors.
  /// This avoids casting to type objects, though we could do this with
  /// downcast.
  /// </para>
  /// <para>
  /// Convert converts an ArrayList to an array of objects and back.
  /// The ArrayList Add and simple iteration are more than satisfactory.
  /// </para>
  /// </remarks>
  public static class GenericHelpers
  {
    #region Array Algorithms
    /// <summary>
    /// Allocate an array of a given type.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Used in
    /// <code>
    /// DRow[] adrw = GenericHelpers.ArrayOf&lt;DRow&gt;(10);
    /// </code>
    /// to allocated an array of ten DRow objects.  DRow must have a 
    /// default constructor.  Compare to
    /// <code>
    /// DRow[] adrw = new DRow[10];
    /// for(int i = 0; i &lt; 10; i++)
    ///   adrw[i] = new DRow();
    /// </code>
    /// </para>
    /// </remarks>
    /// <typeparam name="T"></typeparam>
    /// <param name="iCount"></param>
    /// <returns></returns>
    public static T[] ArrayOf<T>(int iCount) where T: new()
    {
      // A count of 0 gives an empty array; a negative count throws OverflowException.
      T[] atResult = new T[iCount];
      for (int i = 0; i < iCount; i++)
        atResult[i] = new T();
      return atResult;
    }
    /// <summary>
    /// Allocate an array of objects and assign to them the elements of
    /// an ArrayList.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="alst"></param>
    /// <returns></returns>
    public static T[] Convert<T>(ArrayList alst)
    {
      // The result has exactly Count elements, in the list's enumeration order.
      T[] atResult = new T[alst.Count];
      int iCount = 0;
      // foreach casts each element to T, so an element of another type throws
      // InvalidCastException.
      foreach (T t in alst)
      {
        atResult[iCount++] = t;
      }
      return atResult;
    }
    /// <summary>
    /// Place the contents of an array into an ArrayList.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="atin">Input array.</param>
    /// <returns>A collection of the objects in the input array.</returns>
    public static ArrayList Convert<T>(T[] atin)
    {
      ArrayList aloutput = new ArrayList();
      foreach (T t in atin)
      {
        aloutput.Add(t);
      }
      return aloutput;
    }
    #endregion // End of Array Algorithms
    #region C#-specific Algorithms
    /// <summary>
    /// Return a contained enumeration as a string.
    /// </summary>
    /// <typeparam name="EnumType"></typeparam>
    /// <param name="et"></param>
    /// <returns></returns>
    /// <remarks>
    /// <para>
    /// This is a method that I frequently use along with an extension
    /// method to support an enum.  When used in extension methods in which
    /// 'this' refers to the contained enum, the consumer of the extension
    /// method can call the extented GetName method without necessity to
    /// box the enumeration.  That nastiness is done inside this method.
    /// </para>
    /// </remarks>
    public static string EnumName<EnumType>(EnumType et)
    {
      // et is boxed here; Enum.GetName returns null when no named member has this value.
      return Enum.GetName(typeof(EnumType), et);
    }
    /// <summary>
    /// Given a string, find an enum in our enum-type that it describes.
    /// </summary>
    /// <typeparam name="EnumType">Must be of enum type.</typeparam>
    /// <param name="sEnum">The string to be tested.</param>
    /// <returns></returns>
    public static EnumType EnumFromString<EnumType>(string sEnum)
    {
      // Enum.GetValues throws ArgumentException when EnumType is not an enum.
      Array enums = Enum.GetValues(typeof(EnumType));
      // With no match the result is default(EnumType), the value 0, whether or not 0 is a named
      // member. A miss therefore looks like a name for 0.
      EnumType etResult = default(EnumType);
      foreach (EnumType et in enums)
      {
        string sEt = Enum.GetName(typeof(EnumType), et);
        if (StandardHelpers.StringsEqual(sEt, sEnum))
        {
          etResult = et;
          break;
        }
      }
      return etResult;
    }
    #endregion // End of C#-specific Algorithms
    #region Class Pair
    /// <summary>
    /// A simple object to hold a (typed) pair of objects.
    /// </summary>
    /// <typeparam name="L"></typeparam>
    /// <typeparam name="R"></typeparam>
    public class Pair<L, R>
    {
      private L left;
      private R right;
      public Pair()
      {
        // The parameterless constructor leaves null for reference types; the setters reject null,
        // the constructors do not.
        left = default(L);
        right = default(R);
      }
      public Pair(L l, R r)
      {
        left = l;
        right = r;
      }
      public L Left
      {
        get
        {
          return left;
        }
        set
        {
          // For a value-type L this comparison is always false, so the throw can only happen for
          // reference or nullable types.
          if (null == value)
            throw new ApplicationException(string.Format(
              "Pair: left assigned null ({0})", this.GetType().ToString()));
          left = value;
        }
      }
      public R Right
      {
        get
        {
          return right;
        }
        set
        {
          if (null == value)
            throw new ApplicationException(string.Format(
              "Pair: right assigned null ({0})", this.GetType().ToString()));
          right = value;
        }
      }
    }
    #endregion // End of Class Pair
    #region Class Triple
    /// <summary>
    /// A simple object to hold a triple of objects.
    /// </summary>
    /// <typeparam name="L"></typeparam>
    /// <typeparam name="M"></typeparam>
    /// <typeparam name="R"></typeparam>
    public class Triple<L, M, R>
    {
      private L left;
      private M middle;
      private R right;
      public Triple()
      {
        // As in Pair, the constructors bypass the null checks the setters make.
        left = default(L);
        middle = default(M);
        right = default(R);
      }
      public Triple(L l, M m, R r)
      {
        left = l;
        middle = m;
        right = r;
      }
      public L Left
      {
        get
        {
          return left;
        }
        set
        {
          if (null == value)
            throw new ApplicationException(string.Format(
              "Triple: left assigned null ({0})", this.GetType().ToString()));
          left = value;
        }
      }
      public M Middle
      {
        get
        {
          return middle;
        }
        set
        {
          if (null == value)
            throw new ApplicationException(string.Format(
              "Triple: middle assigned null ({0})", this.GetType().ToString()));
          middle = value;
        }
      }
      public R Right
      {
        get
        {
          return right;
        }
        set
        {
          if (null == value)
            throw new ApplicationException(string.Format(
              "Triple: right assigned null ({0})", this.GetType().ToString()));
          right = value;
        }
      }
    }
    #endregion // End of Class Triple
  }
}
