using System;
using System.Collections;

namespace ZenraTra.General
{
  /// <summary>
  /// A command-line parser for command line conventions based on the Unix model.
  /// </summary>
  /// <remarks>
  /// <para>
  /// Overall design:  We are trying to eliminate the need for other classes to
  /// do a lot of case analysis in pursuit of arguments and options.  The class
  /// CmdLineItem is a root of two arms that adapt its generic behaviors to
  /// arguments or options.
  /// </para>
  /// <para>
  /// The class CmdParser::Items is a hash table of CmdLineItem objects keyed
  /// on command line placement order for arguments and key character for
  /// options.
  /// </para>
  /// <para>
  /// The nature of options under this protocol is as follows:
  /// <list type="number">
  /// <item>
  /// An item appearing in the command line beginning with one of the characters
  /// in the OptionSignals character set is an option.
  /// </item>
  /// <item>
  /// Such an option consists of a single character, with the exception that
  /// an option may have an colon-preceded tail attached.
  /// </item>
  /// <item>
  /// The general structure of an option, including the option character is:
  /// <code>{option-signal-character}{key-character}{tail-character}{tail-string}</code>
  /// <para>
  /// {option-signal-character} may have more than one value, recognized as
  /// signals by the current program as constituting a part of a command line
  /// consisting of one or more options.  On Windows/Dos, we recognize '/' as
  /// the option signal.  On Unix, we recognize '-'.
  /// </para>
  /// <para>
  /// {key-character} is whatever is being used to flag an option.  The classes
  /// mentioned above look up options reached in the command line by a key bound
  /// to the corresponding option.  For example, if the key is bound to the
  /// character 'w', then the user may appear to write either '-w' or '/w'
  /// in the command line to assert the behavior that has been bound to 'w'.
  /// </para>
  /// <para>
  /// {tail-character} is the TailMarker character.  Its value does not
  /// name the option, but it both recognizes a tail and separates it from the
  /// head of the option (the {option-signal-character}{key-character}
  /// combination).  On Windows/Dos and Unix, we recognize ':' as the tail
  /// character.
  /// </para>
  /// <para>
  /// {tail-string} is any sequence of characters with the following restrictions:
  /// <list type="bullet">
  /// <item>
  /// {tail-string} must begin with a {tail-character}.
  /// </item>
  /// <item>
  /// {tail-string} must end with a space ' ' or be terminated with
  /// the end of the line.
  /// </item>
  /// </list>
  /// </para>
  /// </item>
  /// </list>
  /// </item>
  /// <item>
  /// All other items in the command line are arguments.  Parse() can
  /// be passed a parameter determining the maximum number of arguments
  /// permitted in that particular command line.  No option applies to any
  /// particular argument.
  /// </item>
  /// <item>
  /// The command line items are placed in a hash table keyed on placement
  /// order in the command for arguments (beginning with zero) and key
  /// character for options (converted to upper case whenever
  /// IgnoreOptionCase is true).
  /// </item>
  /// <item>
  /// Items appear in the table as CmdLineItem and the appropriate subclass
  /// object having a clear interface for OptionPresent(), Option() and the
  /// corresponding operations for arguments.
  /// </item>
  /// </list>
  /// </para>
  /// <para>
  /// Beware the use in this class of IndexOf(char) and IndexOfAny(char[]).
  /// </para>
  /// </remarks>
  public class CmdParser
  {
    // ---
    // Public interface
    // ---
    /// <summary>
    /// If Parse() fails, this explains why it failed.
    /// </summary>
    public string ErrorMessage
    {
      get
      {
        return sError;
      }
    }
    /// <summary>
    /// The character that appends an extension to an option given on the command
    /// line.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Default value is ':'.
    /// </para>
    /// </remarks>
    public char TailMarker
    {
      get
      {
        return chTailMarker;
      }
      set
      {
        chTailMarker = value;
      }
    }
    /// <summary>
    /// The character that flags an argument on the command line as an option.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Typical values are '-' on Unix and '/' on Windows/Dos.
    /// </para>
    /// </remarks>
    public char[] OptionSignals
    {
      get
      {
        return chOptionSignals;
      }
      set
      {
        chOptionSignals = value;
      }
    }
    /// <summary>
    /// Option in the command line ignore case of option names when this bool
    /// is <b>true.</b>.
    /// </summary>
    public bool IgnoreOptionCase
    {
      get
      {
        return bIgnoreOptionCase;
      }
      set
      {
        bIgnoreOptionCase = value;
      }
    }
    /// <summary>
    /// Number of arguments in the command line, excluding options.
    /// </summary>
    public int ArgumentCount
    {
      get
      {
        return cArg;
      }
    }
    /// <summary>
    /// Number of options in the command line, excluding other items that
    /// are not Unix-like options.
    /// </summary>
    public int OptionCount
    {
      get
      {
        return cOpt;
      }
    }
    /// <summary>
    /// Hash table of items in the command line, keyed on argument placement
    /// order and option character.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This hash table is made available to outside classes because there
    /// are a few convenient iterative behaviors that other classes may wish
    /// to have.  Outside classes should access Items for consultation
    /// purposes only.
    /// </para>
    /// </remarks>
    public Hashtable Items
    {
      get
      {
        return htblItems;
      }
    }
    /// <summary>
    /// Normalize a character to the individual case required by
    /// IgnoreOptionCase.
    /// </summary>
    /// <remarks>
    /// <para>
    /// This method chooses upper-case normalization.  Any other method will
    /// work if it is used consistently throughout this class.
    /// </para>
    /// </remarks>
    /// <param name="ch"></param>
    /// <returns></returns>
    protected char Normalize(char ch)
    {
      // char.ToUpper uses the current culture. Lookups after Parse need the same IgnoreOptionCase
      // setting that Parse used.
      return bIgnoreOptionCase ? char.ToUpper(ch) : ch;
    }
    /// <summary>
    /// Normalize a string to the individual case required by
    /// IgnoreOptionCase.
    /// </summary>
    /// <remarks>
    /// <para>
    /// We use ToUpper to normalize the string.  Any other method will
    /// work if it is used consistently throughout this class.
    /// </para>
    /// </remarks>
    /// <param name="s"></param>
    /// <returns></returns>
    protected string Normalize(string s)
    {
      // A null s throws when case is ignored; IndexOf checks for null before calling this.
      return bIgnoreOptionCase ? s.ToUpper() : s;
    }
    /// <summary>
    /// Check an option for presence in the command line.
    /// </summary>
    /// <param name="ch"></param>
    /// <returns></returns>
    public bool OptionPresent(char ch)
    {
      // Checking presence goes through Option, so it also marks a present option legitimate.
      CmdLineOption opt = Option(ch);
      return null != opt;
    }
    /// <summary>
    /// Return a command line argument as a string.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The argument is returned exactly as it appeared in the command line.
    /// </para>
    /// </remarks>
    /// <param name="i"></param>
    /// <returns></returns>
    public string GetArgument(int i)
    {
      CmdLineArgument argument = Argument(i);
      if (null == argument)
        return null;
      else
        return argument.sItem;
    }
    /// <summary>
    /// Return a command line option.
    /// </summary>
    /// <remarks>
    /// <para>
    /// If the indicated character is present as an option, then the indicated
    /// option is returned and marked legitimate.  The options themselves are
    /// processed by other objects such as streams.
    /// </para>
    /// </remarks>
    /// <param name="ch"></param>
    /// <returns></returns>
    public CmdLineOption Option(char ch)
    {
      // Options are keyed by boxed char and arguments by boxed int. A char key never equals an int
      // key, so '-A' and argument 65 cannot collide.
      CmdLineOption opt = Items[Normalize(ch)] as CmdLineOption;
      if (null != opt)
        opt.bLegitimate = true;
      return opt;
    }
    /// <summary>
    /// Return a command line argument.
    /// </summary>
    /// <param name="i"></param>
    /// <returns></returns>
    public CmdLineArgument Argument(int i)
    {
      // The bound is the count of all items, options included. With 2 arguments and 3 options,
      // Argument(4) passes here and gets null from the lookup.
      if (i < 0 || i >= Items.Values.Count)
        return null;
      // A Hashtable returns null for a missing key, and the as-cast yields null for an option.
      return Items[i] as CmdLineArgument;
    }
    /// <summary>
    /// Return a command line argument as a string.
    /// </summary>
    /// <param name="i"></param>
    /// <returns></returns>
    public string ArgumentString(int i)
    {
      CmdLineArgument argument = Argument(i);
      if (null == argument)
        return null;
      else
        return argument.sItem;
    }
    /// <summary>
    /// Declare some options to be legitimate for future checks of
    /// command-line validity.
    /// </summary>
    /// <remarks>
    /// <para>
    /// If a program does not use this method to declare which options
    /// are expected in a command line, then no command line will
    /// be entirely legitimate since options are legitimized by their
    /// presence or absence elsewhere in this program.  (Option chars
    /// that are both present and checked by program behavior are legitimate.)
    /// </para>
    /// <para>
    /// Use this method after the program is finished checking individual
    /// options, but before checking the overall validity of the command
    /// line with IllegitimateOptions().
    /// </para>
    /// </remarks>
    /// <param name="sOptChars">
    /// Concatenation of all option characters present in the command
    /// callable from the program.
    /// </param>
    public void LegitimateOptions(string sOptChars)
    {
      // Legitimacy set earlier by Option lookups stays; the listed characters are added to it.
      // A null or empty list adds none.
      if (null == sOptChars || 0 == sOptChars.Length)
        return;
      foreach (char ch in sOptChars)
      {
        // Option normalizes the character; listed characters that are absent from the command line
        // are ignored.
        CmdLineOption clo = Option(ch);
        if (null != clo)
          clo.bLegitimate = true;
      }
    }
    /// <summary>
    /// Return the number of options found in the command line that were 
    /// not declared legitimate with LegitimateOptions(string) or did not
    /// appear in any other module of this program as a test for
    /// option presence.
    /// </summary>
    /// <returns></returns>
    public int IllegitimateOptions()
    {
      int cIllegal = 0;
      foreach (CmdLineItem cli in Items.Values)
      {
        CmdLineOption clo = cli as CmdLineOption;
        if (null != clo && !clo.bLegitimate)
          cIllegal++;
      }
      return cIllegal;
    }
    /// <summary>
    /// Validate the existence of illegitimate options and arguments.
    /// </summary>
    /// <param name="cMaxArgs">
    /// Maximum number of possible arguments for this program.  If
    /// ArgumentCount is greater than this number of arguments,
    /// then the program is receiving more input than it can use, and
    /// the command line is considered invalid.  Some programs set this
    /// value to zero or 1, restricting to one input file on the command
    /// line at all.  Other programs set this number to MaxInt, a practical
    /// maximum number of arguments that is considered unlimited.
    /// </param>
    /// <returns>
    /// False if the command line contains illegitimate options or too many
    /// arguments.  True otherwise.
    /// </returns>
    /// <remarks>
    /// <para>
    /// Before calling this method, the user must call LegitimateOptions(string)
    /// so that any illegitimate options can indeed be found.  In the absence
    /// of that method, the user should consider all options to be illegal
    /// since none will have been designated as legitimate options.
    /// </para>
    /// </remarks>
    public bool Valid(int cMaxArgs)
    {
      // Argument count is checked first, so sError reports only the first failure found.
      if (ArgumentCount > cMaxArgs)
      {
        sError = "too many arguments present";
        return false;
      }
      else if (IllegitimateOptions() > 0)
      {
        sError = "unknown options found";
        return false;
      }
      else
        return true;
    }
    // ---
    // Implementation for public interface:  data...
    // ---
    /// <summary>
    /// Explain any error, when false is returned by Valid() or Parse().
    /// </summary>
    private string sError = null;
    /// <summary>
    /// hash table of command line items.
    /// </summary>
    protected Hashtable htblItems = new Hashtable();
    protected int cArg = 0;
    protected int cOpt = 0;
    protected char chTailMarker = chTailMarkerDefault;
    protected char[] chOptionSignals = chOptionSignalsDefault;
    protected bool bIgnoreOptionCase = true;
    /// <summary>
    /// Public constructor...
    /// </summary>
    public CmdParser()
    {
    }
    // ---
    // Static default values...
    // ---
    /// <summary>
    /// Default tail character is ':'.
    /// </summary>
    protected static readonly char chTailMarkerDefault = ':';
    /// <summary>
    /// Default option signal characters are '-' and '/'.
    /// </summary>
    protected static readonly char[] chOptionSignalsDefault = new char[] {'-', '/'};
    // ---
    // Public interface:  response to a command line
    // ---
    /// <summary>
    /// Parse a command-line, finding options and arguments.
    /// </summary>
    /// <param name="args">Command line as array of strings.</param>
    /// <param name="sLegitimateOptions">A string of option
    /// characters expected in this command line for a successful parse.
    /// </param>
    /// <param name="cArgsAllowed">Maximum number of arguments allowed.</param>
    /// <returns>True, if parse is successful, false otherwise.</returns>
    /// <remarks>
    /// <para>
    /// Options not named in sLegitimateOptions are still legitimized when
    /// the program looks them up with Option(char) or OptionPresent(char);
    /// Valid(int) can then be called again to check the command line.
    /// </para>
    /// </remarks>
    public bool Parse(string[] args, string sLegitimateOptions,
      int cArgsAllowed)
    {
      CmdLineOption opt;
      CmdLineArgument arg;
      // Entries from an earlier Parse on this instance are dropped.
      Items.Clear();
      sError = null;
      cOpt = 0;
      cArg = 0;
      // Position among all non-empty items, options and arguments alike.
      int iOrderBase = 0;
      foreach (string sArg in args)
      {
        // Empty strings are skipped and do not advance iOrderBase.
        if (0 == sArg.Length)
        { ; } // Not an error, but go on...
        else
        {
          // IndexOfAny finds a signal anywhere, and only position 0 makes an option. "-w:5" gives
          // 0 and is an option; "file-1" gives 4 and is an argument.
          int iOptionSignalPlace = sArg.IndexOfAny(chOptionSignals);
          // ---
          // If it is an option, save as an option.
          // If not, consider it an argument.
          // ---
          if (0 == iOptionSignalPlace)
          {
            // A lone signal such as "-" or "/" is stored as neither option nor argument, but it
            // still advances iOrderBase.
            if (sArg.Length > 1)
            {
              opt = new CmdLineOption(this);
              opt.sItem = sArg;
              opt.iOrderBase = iOrderBase;
              // The key is the second character, normalized, so "-W" and "/w" share one key when
              // IgnoreOptionCase is true.
              opt.chOpt = Normalize(sArg[1]);
              // sOpt is everything after the key, tail marker included, in its original case.
              // "-w:5" gives sOpt ":5"; "-wx:abc" gives "x:abc".
              if (sArg.Length > 2)
                opt.sOpt = sArg.Substring(2);
              else
                opt.sOpt = null;
              // The duplicate test uses the normalized key, so "-w -W" is a duplicate when case is
              // ignored. Items added before the duplicate stay in the table.
              if (Items.Contains(opt.chOpt))
              {
                sError = string.Format("command line contains duplicate option specification: '{0}'",
                  opt.chOpt);
                return false;
              }
              Items.Add(opt.chOpt, opt);
              cOpt++;
            }
          }
          else
          {
            arg = new CmdLineArgument(this);
            arg.sItem = sArg;
            arg.iOrderBase = iOrderBase;
            // Order counts arguments only, from 0. For "a -x b", a has order 0 and base 0, -x has
            // base 1, and b has order 1 and base 2.
            arg.iOrder = cArg++;
            Items.Add(arg.iOrder, arg);
          }
          iOrderBase++;
        }
      }
      // Legitimacy is set from the list; later Option calls can legitimize more before calling
      // Valid again.
      LegitimateOptions(sLegitimateOptions);
      return Valid(cArgsAllowed);
    }
    /// <summary>
    /// Base class for an option or argument that occurs in the command line.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The Items property of CmdParser is a HashTable of CmdLineItem objects.
    /// Command-line items are stored in an instance of this class or a
    /// subclass.  Inserting a CmdLineItem instance into an
    /// instance of CmdParser.Items is the main purpose of CmdParser.Parse().
    /// An additional purpose is to assign the appropriate key to the item
    /// (order or character) when placing it.
    /// </para>
    /// <para>
    /// CmdLineItem methods do not do any actual Parse().  The CmdParser object is
    /// used simply as a parameter to which access is granted.
    /// </para>
    /// <para>
    /// CmdParser::Parse() makes use of the internal fields in these classes
    /// to share such data members as private as it can.
    /// Otherwise, relationships to one another are those that one would
    /// expect in C++ to be those of the friend.
    /// </para>
    /// </remarks>
    public class CmdLineItem
    {
      internal CmdParser parser = null;
      internal string sItem = null;
      /// <summary>
      /// -1 until Parse assigns a position.
      /// </summary>
      internal int iOrderBase = -1;
      internal bool bLegitimate = false;
      public CmdLineItem(CmdParser parser)
      {
        this.parser = parser;
      }
      public CmdParser Parser
      {
        get
        {
          return parser;
        }
      }
      public string Item
      {
        get
        {
          return sItem;
        }
      }
      public int OrderBase
      {
        get
        {
          return iOrderBase;
        }
      }
      public bool Legitimate
      {
        get
        {
          return bLegitimate;
        }
      }
    }
    /// <summary>
    /// Class derived from a generic command-line item that represents an
    /// argument that appears in the command line;
    /// (In the minority of cases, an argument must appear in a specific order.  
    /// These cases constitute one of the principal distinctions between
    /// an argument and an option.)
    /// </summary>
    /// <remarks>
    /// <para>
    /// Note that the internal data members iOrderBase and iOrder indicate where
    /// this CmdLineArgument was discovered in the command line.
    /// </para>
    /// </remarks>
    public class CmdLineArgument : CmdLineItem
    {
      internal int iOrder = -1;
      public CmdLineArgument(CmdParser parser)
        : base(parser)
      {
      }
      public int Order
      {
        get
        {
          return iOrder;
        }
      }
    }
    /// <summary>
    /// Class derived from a generic command-line item that represents an
    /// option that appears in the command line;
    /// a program can query the command line about the presence of an option
    /// or the program achieves configuration for itself by responding to
    /// command-line options.  (Contrast command-line arguments in the majority of
    /// cases appear in a specific order).
    /// </summary>
    /// <remarks>
    /// <para>
    /// Note that the internal data members iOrderBase bookkeeps the location
    /// in the command line of the corresponding option.
    /// </para>
    /// </remarks>
    public class CmdLineOption : CmdLineItem
    {
      internal char chOpt = '\0';
      internal string sOpt = null;
      public CmdLineOption(CmdParser parser)
        : base(parser)
      {
      }
      public char Character
      {
        get
        {
          return chOpt;
        }
      }
      public string Option
      {
        get
        {
          return sOpt;
        }
      }
      internal bool HasChar(char ch, bool bTail)
      {
        return IndexOf(ch, bTail) >= 0;
      }
      /// <summary>
      /// True if the indicated character is present in the head of this
      /// option, the part that precedes the tail.
      /// </summary>
      /// <param name="ch"></param>
      /// <returns></returns>
      public bool HasHeadChar(char ch)
      {
        return HasChar(ch, false);
      }
      /// <summary>
      /// True if the indicated character is present in the tail.
      /// </summary>
      /// <param name="ch"></param>
      /// <returns></returns>
      public bool HasTailChar(char ch)
      {
        return HasChar(ch, true);
      }
      /// <summary>
      /// Searching the head or the tail of this option.
      /// </summary>
      /// <param name="ch"></param>
      /// <param name="bTail">When true, search in the tail.  When false, search
      /// in the head.</param>
      /// <returns></returns>
      public int IndexOf(char ch, bool bTail)
      {
        string s = bTail ? Tail() : Head();
        if (null == s)
          return -1;
        // The text and the character are normalized alike, so the search ignores case when
        // IgnoreOptionCase is true.
        s = parser.Normalize(s);
        char[] ach = new char[] { parser.Normalize(ch) };
        return s.IndexOfAny(ach);
      }
      /// <summary>
      /// The part of the option that follows the TailMarker.  Returns a
      /// string if found.  Otherwise, return a null value.
      /// </summary>
      /// <returns></returns>
      public string Tail()
      {
        int iPlace = TailMark();
        if (iPlace < 0)
          return null;
        // sOpt is non-null here because TailMark found a marker.
        string sTail = sOpt.Substring(iPlace+1);
        // A marker with nothing after it, as in "-w:", reports no tail, the same as no marker.
        if (null == sTail || 0 == sTail.Length)
          return null;
        else
          return sTail;
      }
      /// <summary>
      /// Return the position of the tail marker in the option text, or -1.
      /// </summary>
      /// <returns></returns>
      internal int TailMark()
      {
        if (null == sOpt)
          return -1;
        char ch = parser.Normalize(parser.TailMarker);
        // The first marker splits head from tail; later markers stay in the tail, so "-d:a:b" has
        // tail "a:b".
        return sOpt.IndexOf(ch);
      }
      /// <summary>
      /// Return the part of an option that precedes the tail.
      /// </summary>
      /// <returns></returns>
      public string Head()
      {
        int iTail = TailMark();
        if (iTail < 0)
        {
          // With no marker the whole sOpt is the head, which is null for a bare "-w".
          return sOpt;
        }
        else
          return sOpt.Substring(0, iTail);
      }
      /// <summary>
      /// When a tail is present, it may be numeric.
      /// </summary>
      /// <remarks>
      /// <para>
      /// Successfully obtaining a numeric output test leaves 'true' as the
      /// return value.  Return value is false if Tail() is not present.
      /// </para>
      /// </remarks>
      /// <param name="iTail"></param>
      /// <returns></returns>
      public bool NumericTail(out int iTail)
      {
        bool rt = false;
        // iTail stays -1 on failure; only the return value tells a parsed -1 from a failure.
        iTail = -1;
        string s = Tail();
        if (null == s)
          return rt;
        try
        {
          // Parsing uses the current culture; format and overflow errors are swallowed and give
          // false.
          iTail = System.Convert.ToInt32(s);
          rt = true;
        }
        catch
        {
        }
        return rt;
      }
      /// <summary>
      /// When a tail is present, it may be a date and time.
      /// </summary>
      /// <remarks>
      /// <para>
      /// Successfully obtaining a date/time output test leaves 'true' as the
      /// return value.  Return value is false if Tail() is not present.
      /// </para>
      /// </remarks>
      /// <param name="dt"></param>
      /// <returns></returns>
      public bool DateTimeTail(out DateTime dt)
      {
        bool rt = false;
        // dt holds the current time when parsing fails; read it only when the result is true.
        dt = DateTime.Now;
        string s = Tail();
        if (null == s)
          return rt;
        try
        {
          // Parsing uses the current culture's date and time formats.
          dt = System.Convert.ToDateTime(s);
          rt = true;
        }
        catch
        {
        }
        return rt;
      }
    } // End of the class CmdLineOption
  }
}
