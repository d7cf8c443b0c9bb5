/*
 * Small extension and helper methods for null checks, typed iteration over generic and non-generic
 * sequences, and dictionary walks. Others cover list rotation, last-element access, string
 * reversal, a fixed default date, and shortening a file path for display. Most stand alone; the
 * checked ForEach overloads use ThrowIfNull, and the rotate-to-element methods repeat the
 * single-step rotations.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using ZenraTra.General;

namespace ZenraTra.General
{
    /// <summary>
    /// LINQ Helpers that should have been included within either the Framework or C# language.
    /// If they existed, I'd have no need to write this ;)
    /// </summary>
    public static class LinqHelpers
    {
        /// <summary>
        /// For a value-type T the check never fires, since a boxed value is never null.
        /// </summary>
        public static void ThrowIfNull<T>(this T arg, string sParamName)
        {
            if (arg == null)
                throw new ArgumentNullException(sParamName);
        }
        /// <summary>
        /// OfType drops elements that are null or not TOut, so any dropped element makes the
        /// lengths differ. For example, object[] { 1, "a" } converted to int gives one element
        /// against two, and the call throws.
        /// </summary>
        public static TOut[] Convert<TOut>(this Array ar)
        {
            var arOut = ar.OfType<TOut>().Select(s => s).ToArray();
            if (arOut.Length != ar.Length)
                throw new ApplicationException("Array conversion failed (some element unconvertible)");
            return arOut;
        }
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            source.ThrowIfNull("source");
            action.ThrowIfNull("action");
            foreach (T eachObj in source)
                action(eachObj);
        }

        public static void ForEachNonNull<T>(this IEnumerable<T> source, Action<T> action)
        {
            source.ThrowIfNull("source");
            action.ThrowIfNull("action");
            foreach (T eachObj in source)
            {
                if (eachObj == null)
                    continue;
                action(eachObj);
            }
        }

        /// <summary>
        /// Unlike the generic overloads, this one makes no argument checks, and an element that is
        /// not a T throws InvalidCastException from the cast.
        /// </summary>
        public static void ForEach<T>(this IEnumerable enumable, Action<T> action)
        {
            T obj;
            foreach (object eachObj in enumable)
            {
                obj = (T)eachObj;
                action(obj);
            }
        }
        public static void ForEach<T>(this IEnumerator enumable, Action<T> action)
        {
            // Reset throws for many enumerators, including those made by iterator methods; those
            // are walked on from where they stand.
            try
            {
                enumable.Reset();
            }
            catch (NotSupportedException)
            {
            }
            while (enumable.MoveNext())
            {
                T obj = (T)(enumable.Current);
                action(obj);
            }
        }
        /// <summary>
        /// An empty list gives default(T), which cannot be told apart from a stored default value.
        /// </summary>
        public static T GetLast<T>(this List<T> lst)
        {
            if (lst.Count < 1)
                return default(T);
            return lst[lst.Count - 1];
        }
        public static void RemoveLast<T>(this List<T> lst)
        {
            if (lst.Count < 1)
                return;
            lst.RemoveAt(lst.Count - 1);
        }
        public static int Tally<T>(this IEnumerable<T> iet, Predicate<T> test)
        {
            int itally = 0;
            foreach (T element in iet)
                if (test(element))
                    itally++;
            return itally;
        }
        public static void ForEachKey<K, V>(this Dictionary<K, V> dict, Action<K> action)
        {
            foreach (K key in dict.Keys)
            {
                action(key);
            }
        }
        public static void ForEachValue<K, V>(this Dictionary<K, V> dict, Action<V> action)
        {
            foreach (V value in dict.Values)
            {
                action(value);
            }
        }
        public static void ForEachPair<K,V>(this Dictionary<K,V> dict, Action<K,V> action) 
        {
            foreach (KeyValuePair<K,V> pair in dict)
                action(pair.Key, pair.Value);
        }
        /// <summary>
        /// Lazy: the predicate runs only as the result is enumerated, and changing the dictionary
        /// meanwhile makes the enumeration throw.
        /// </summary>
        public static IEnumerable<KeyValuePair<K, V>> FindAll<K, V>(this Dictionary<K, V> dict, Predicate<KeyValuePair<K,V>> pred)
        {
            foreach (KeyValuePair<K, V> pair in dict)
                if (pred(pair))
                    yield return pair;
        }

        /// <summary>
        /// Rotates left until t is at the front, comparing with Equals; [1, 2, 3] with t = 3
        /// becomes [2, 3, 1] and then [3, 1, 2]. Returns false and leaves the list unchanged when t
        /// is absent.
        /// </summary>
        public static bool RotateFirst<T>(this List<T> lstt, T t) where T : IComparable<T>
        {
            if (!lstt.Contains(t))
                return false;
            while (!t.Equals(lstt[0]))
            {
                RotateLeft(lstt);
            }
            return true;
        }
        /// <summary>
        /// Rotates right until t is last; [1, 2, 3] with t = 1 becomes [3, 1, 2] and then [2, 3,
        /// 1].
        /// </summary>
        public static bool RotateLast<T>(this List<T> lstt, T t) where T : IComparable<T>
        {
            if (!lstt.Contains(t))
                return false;
            while (!t.Equals(lstt[lstt.Count - 1]))
            {
                RotateRight(lstt);
            }
            return true;
        }
        public static void RotateLeft<T>(this List<T> lstt)
        {
            if (lstt.Count < 2)
                return;
            T temp = lstt[0];
            lstt.RemoveAt(0);
            lstt.Add(temp);
        }
        public static void RotateRight<T>(this List<T> lstt)
        {
            if (lstt.Count < 2)
                return;
            T temp = lstt[lstt.Count - 1];
            lstt.RemoveAt(lstt.Count - 1);
            lstt.Insert(0, temp);
        }
        /// <summary>
        /// Null gives an empty string; characters are reversed one UTF-16 unit at a time.
        /// </summary>
        public static string Reverse(this string s)
        {
            if (String.IsNullOrEmpty(s))
                return String.Empty;
            StringBuilder sb = new StringBuilder();
            int i = s.Length;
            while (--i >= 0)
            {
                sb.Append(s[i]);
            }
            return sb.ToString();
        }
    }

    public static class GeneralDefaults
    {
        public static DateTime DateVoid { get { return dtVoid; } }
        public readonly static DateTime dtVoid = new DateTime(1900, 1, 1);
    }
	
	public static class TextHelpers
    {
        /// <summary>
        /// Keeps the leading folders that fit, replaces the rest with "...", and keeps the file
        /// name. Example with a backslash separator: "C:\a\bb\ccc\file.txt" with cchMax 15 reserves
        /// 12 for "...", the separator and "file.txt", which leaves 3. "C:\" uses all 3 and "a\"
        /// does not fit, so the result is "C:\...\file.txt".
        /// </summary>
        public static String TruncatePath(String sPath, int cchMax)
        {
            Char cFilePathSeparator = System.IO.Path.DirectorySeparatorChar;
            if (String.IsNullOrEmpty(sPath))
                return String.Empty;
            if (sPath.Length <= cchMax)
                return sPath;

            String[] sas = sPath.Split(new Char[] { cFilePathSeparator });
            // A path with no separator is returned whole, even if it exceeds cchMax.
            if (sas.Length < 2)
                return sPath;

            String sFile = sas[sas.Length - 1];

            // Space kept for the "..." marker, the file name and the separator between them; each
            // kept segment pays for its own separator below.
            int cchNeed = "...".Length + sFile.Length + 1; // included path sep
            int cchLeft = cchMax - cchNeed;

            int i=0;
            StringBuilder sbPath = new StringBuilder();
            for (i = 0; i < sas.Length - 1; i ++)
            {
                String sthis = sas[i];
                int idx = sthis.Length+1;
                if ((cchLeft - idx) < 0)
                {
                    break;
                }
                sbPath.Append(sthis);
                sbPath.Append(cFilePathSeparator);
                cchLeft -= idx;
            }
            // The marker is left out only when no folder fit and the file name alone overran the
            // budget. The result is then just the file name, which can be longer than cchMax.
            if ((i < sas.Length - 1) && ((cchLeft >= 0) || (sbPath.Length > 0)))
            {
                sbPath.Append("...");
                sbPath.Append(cFilePathSeparator);
            }
            sbPath.Append(sFile);
            return sbPath.ToString();
        }
    }
}
