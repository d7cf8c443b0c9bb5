using System;
using System.Collections.Specialized;
using System.Security.Cryptography;

namespace QuaveTec.DataWallet
{
/// <summary>
/// All members are static, so the character set, length limits and issued-password dictionary are
/// shared by every caller in the process.
/// </summary>
public class GenPassword
   {
   // this is the source of all the alphabetic characters we assemble passwords with
   protected static string sCharSet = "abcdefhijklmnopqrstuvwxyz!@#$%^&*()_+{}:<>?";
   // these are invalid characters in passwords
   private static readonly char[] achInvalid = new char[]{'|', ' ', '"', '\''};

   // this (useless) dictionary ensures we don't generate any duplicate passwords
   // since this class is completely static, there is just one such dictionary
   // for the entire program
   protected static StringDictionary dictPasswords = null;

   // the random number generator for generating passwords
   protected static Random rnd = null;
   
   // these parameters control the password generation
   protected static int ichMin = 6;
   protected static int ichMax = 10;
   protected static readonly int cchCharSetMin = 20;

   // a random number generator backed by a cryptographic source
   private class CryptoRandom : Random
      {
      private readonly RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();

      /// <summary>
      /// Maps four random bytes onto [0, 1) by dividing by 2^32, so Next(a, b) draws from the
      /// cryptographic source instead of a seeded sequence.
      /// </summary>
      protected override double Sample()
         {
         byte[] ab = new byte[4];
         rng.GetBytes(ab);
         return BitConverter.ToUInt32(ab, 0) / ((double)uint.MaxValue + 1);
         }
      }

      /// <summary>
      /// Runs once before first use, so the dictionary and generator exist before any Password
      /// call.
      /// </summary>
      static GenPassword()
      {
      dictPasswords = new StringDictionary();
      rnd = new CryptoRandom();
      }

   // no allocations allowed
   protected GenPassword()
      {
      }

   /// <summary>
   /// Only checks the set and the lower bounds; MinChars and MaxChars already keep min no greater
   /// than max.
   /// </summary>
   public static bool Ready
      {
      get
         {
         return ValidCharSet(sCharSet)    &&
             ichMin >= 2                  &&
             ichMax >= 4;
         }
      }

   public static char[] InvalidChars()
   {
      // Returns a copy so callers cannot edit the shared invalid-character table.
      return (char[])(achInvalid.Clone());
   }

   public static string CharSet
      {
      get {return sCharSet;}
      set
         {
         if (sCharSet == value)
            return;

         // The current set stays unchanged when the new one is rejected.
         if (!ValidCharSet(value))
            throw new Exception("Invalid password generation character set assigned");

         // the incoming string is valid, accept it
         sCharSet = value;
         }
      }

   public static int MinChars
      {
      get {return ichMin;}
      // When a new minimum exceeds the maximum, the minimum is clamped down to the maximum rather
      // than raising it.
      set 
         {
         ichMin = value;
         if (ichMin > ichMax)
            ichMin = ichMax;
         }
      }

   public static int MaxChars
      {
      get {return ichMax;}
      // Lowering the maximum below the minimum pulls the minimum down with it, so min <= max
      // always holds after either setter.
      set 
         {
         ichMax = value;
         if (ichMin > ichMax)
            ichMin = ichMax;
         }
      }

   /// <summary>
   /// Throws on a null string. A set must have at least 20 characters, none from the invalid table,
   /// and no repeats.
   /// </summary>
   public static bool ValidCharSet(string schset)
      {
      // is the string long enough?
      if (schset.Length < cchCharSetMin)
         return false;

      // is there an invalid character inthe set?
      if (schset.IndexOfAny(achInvalid) >= 0)
         return false;

      // are there duplicate characters in the string?
      while (schset.Length > 1)
         {
         // Takes off the first character and looks for it in the rest, one by one, so this costs
         // O(n^2), which is fine for short sets.
         char ch = schset[0];
         schset = schset.Remove(0, 1);
         if (schset.IndexOf(ch, 0, schset.Length) >= 0)
               return false;
         }

      // the incoming string is valid
      return true;
      }

    public static bool  ValidPassword(string spw)
        {
        return spw.IndexOfAny(achInvalid) < 0;
        }
        
   public static string Password()
      {
      return Password(MinChars, MaxChars);
      }

   /// <summary>
   /// The target length runs from ichMin to ichMax: with 6 and 10 that gives 6 to 10 characters.
   /// </summary>
   public static string Password(int ichMin, int ichMax)
      {
      string sPassword = "";
      do
         {
         sPassword = GenerateRandomWord();
         int ichNeeded = rnd.Next(ichMin, ichMax + 1);
         // Trims or pads the random word to the chosen length, because GenerateRandomWord uses the
         // class-wide limits, not the ones passed in.
         while (sPassword.Length > ichNeeded)
            {
            sPassword = DeleteRandomChar(sPassword);
            }
         while (sPassword.Length < ichNeeded)
            {
            sPassword = AddRandomChar(sPassword);
            }

         // avoid duplicates
         while (dictPasswords.ContainsKey(sPassword))
            {
            // Swapping one character for another keeps the length the same while it looks for a
            // password not issued before.
            sPassword = AddRandomChar(DeleteRandomChar(sPassword));
            }
         }
      while (sPassword.Length < ichMin  ||  sPassword.Length > ichMax);

      // Records the result so later calls in this process never return it again.
      dictPasswords[sPassword] = sPassword;
      return sPassword;
      }

   protected static string GenerateRandomWord()
      {
      string sPassword = "";
      int ichNeeded = rnd.Next(MinChars, MaxChars + 1);
      while (sPassword.Length < ichNeeded)
         {
         int i = rnd.Next(sCharSet.Length);
         char chNext = sCharSet[i];
         sPassword += chNext;
         }

      return sPassword;
      }

   protected static string DeleteRandomChar(string sin)
      {
      if (sin.Length == 0)
         return sin;

      int i = rnd.Next(sin.Length);
      return sin.Remove(i, 1);
      }

   protected static string AddRandomChar(string sin)
      {
      int i = rnd.Next(sCharSet.Length);
      return sin + sCharSet[i];
      }
   }
}
