using System;
using System.Text;
using System.Collections;

namespace ZenraTra.General
{
  /// <summary>
  /// A class to assist in creating Rich Text.
  /// </summary>
  /// <remarks>
  /// <para>
  /// Assumes the 16-color rich text definition below.  Any other number
  /// of colors is probably not going to work with this code.
  /// </para>
  /// <para>
  /// Note that ToString() restores the builder to the state it had on entry.
  /// </para>
  /// </remarks>
  public class RTFBuilder
  {
    /// <summary>
    /// Terminator for color clause.
    /// </summary>
    private const string sRtfFgClrEnd = "}";
    /// <summary>
    /// The base 16-color palette selection for our rich text.
    /// </summary>
    private const string sColorStart = @"{\colortbl;\red0\green0\blue0;\red0\green0\blue255;\red0\green255\blue255;\red0\green255\blue0;\red255\green0\blue255;\red255\green0\blue0;\red255\green255\blue0;\red255\green255\blue255;\red0\green0\blue128;\red0\green128\blue128" +
    @";\red0\green128\blue0;\red128\green0\blue128;\red128\green0\blue0;\red128\green128\blue0;\red128\green128\blue128;\red192\green192\blue192;}";
    /// <summary>
    /// Indices of colors in the palette of our rich text.
    /// </summary>
    public enum EColor
    {
      /// <summary>
      /// Values are 1-based positions in sColorStart; position 0 is the empty default entry before
      /// the first ';' of the table, so no member uses 0.
      /// </summary>
      Black = 1,
      Blue,
      Cyan,
      Green,
      Magenta,
      Red,
      Violet = 12,
      White = 8
    }
    /// <summary>
    /// These are tags showing what we have seen so far in our rich text.
    /// </summary>
    private enum EStack
    {
      None = 0,
      Bold,
      Color,
      Mark
    }
    /// <summary>
    /// Rich text is to be assembled in this buffer.
    /// </summary>
    private StringBuilder sbld = null;
    /// <summary>
    /// A running list of what we have seen in our rich text.
    /// </summary>
    private ArrayList alStack = new ArrayList();
    /// <summary>
    /// Construct an empty rich text builder.
    /// </summary>
    public RTFBuilder() { }
    /// <summary>
    /// Convert rich text to a string.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The returned text closes out every open tag.  After this is called,
    /// the builder keeps the buffer and tags it had before the call.
    /// </para>
    /// </remarks>
    /// <returns>Rich text as a string.</returns>
    public override string ToString()
    {
      Init();
      // Pop removes entries and appends closing tags, so the stack is copied first and put back
      // afterwards.
      ArrayList alStackSave = (ArrayList)alStack.Clone();
      // Text before any closing tags; the builder is rebuilt from this so later appends land
      // inside the still-open groups.
      string sRtf = sbld.ToString();
      while (Pop() != EStack.None);
      // Closes the {\rtf1 group opened in Reinit.
      sbld.Append("}");
      string sRtftotal = sbld.ToString();
      // Restoring both stack and buffer makes ToString repeatable: two calls with no appends
      // between them return the same text.
      this.alStack = alStackSave;
      this.sbld = new StringBuilder(sRtf);
      return sRtftotal;
    }
    /// <summary>
    /// Reset this builder to its initial, empty state.
    /// </summary>
    public void Reset()
    {
      Reinit();
    }
    /// <summary>
    /// Append a TAB to our rich text buffer.
    /// </summary>
    public void Tab()
    {
      Append(@"\tab ");
    }
    /// <summary>
    /// Append a NL to our rich text buffer.
    /// </summary>
    public void NewLine()
    {
      Append(@"\par ");
      Append(Environment.NewLine);
    }
    /// <summary>
    /// Apply a bold tag and keep track of it.
    /// </summary>
    public void Bold()
    {
      Append(@"\b ");
      Push(EStack.Bold);
    }
    /// <summary>
    /// Apply a color tag and keep track of it.
    /// </summary>
    /// <param name="clr">One of the values in RTF colors.</param>
    public void Color(int clr)
    {
      // "{{" is a literal '{' in a format string, so Color(6) appends "{\cf6 " and opens a group
      // that Pop closes with sRtfFgClrEnd.
      AppendFormat(@"{{\cf{0} ", clr);
      Push(EStack.Color);
    }
    public void Color(EColor eclr)
    {
      Color((int)eclr);
    }
    /// <summary>
    /// Place a progress mark on the tag stack.
    /// </summary>
    public void Mark()
    {
      Push(EStack.Mark);
    }
    /// <summary>
    /// Undo everything since the last mark on the stack.
    /// </summary>
    public void Unmark()
    {
      // Pops through the nearest Mark and removes it too; with no Mark on the stack this closes
      // every open tag.
      EStack estk = EStack.None;
      do
      {
        estk = Pop();
      } while (estk != EStack.Mark && estk != EStack.None);
    }
    /// <summary>
    /// Find what is on top.
    /// </summary>
    /// <returns></returns>
    private EStack StackTop()
    {
      if (alStack.Count == 0)
        return EStack.None;
      int i = alStack.Count - 1;
      return (EStack)alStack[i];
    }
    /// <summary>
    /// Remove something from the stack.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Take what is on top of the stack, if there is anything, and
    /// show its closing tag in the buffer.
    /// </para>
    /// </remarks>
    /// <returns></returns>
    private EStack Pop()
    {
      if (alStack.Count == 0)
        return EStack.None;
      int i = alStack.Count - 1;
      EStack estk = (EStack)alStack[i];
      alStack.RemoveAt(i);
      switch(estk)
      {
          case EStack.Bold:
            Append(@"\b0 ");
            break;
          case EStack.Color:
            Append(sRtfFgClrEnd);
            break;
      }
      return estk;
    }
    /// <summary>
    /// Append a string to the rich text buffer.
    /// </summary>
    /// <param name="s"></param>
    public RTFBuilder Append(string s)
    {
      Init();
      sbld.Append(s);
      return this;
    }
    /// <summary>
    /// Append a formatted string to the rich text buffer.
    /// </summary>
    /// <param name="sFmt"></param>
    /// <param name="args"></param>
    public RTFBuilder AppendFormat(string sFmt, params object[] args)
    {
      Init();
      sbld.AppendFormat(sFmt, args);
      return this;
    }
    /// <summary>
    /// Append a string with backslashes and braces properly escaped.
    /// </summary>
    /// <param name="s"></param>
    public RTFBuilder AppendEscaped(string s)
    {
      Init();
      // This local shadows the field; the field is reached through this.sbld below.
      StringBuilder sbld = new StringBuilder();
      foreach (char ch in s)
      {
        // Backslashes and braces are escaped; all other characters pass through as given.
        switch (ch)
        {
          case '\\':
          case '{':
          case '}':
            sbld.Append('\\');
            sbld.Append(ch);
            break;
          default:
            sbld.Append(ch);
            break;
        }
      }
      this.sbld.Append(sbld.ToString());
      return this;
    }
    /// <summary>
    /// Push an object on the stack.
    /// </summary>
    /// <param name="estk"></param>
    private void Push(EStack estk)
    {
      // Init must come before Add: a first-time Init runs Reinit, which clears the stack and would
      // drop the tag just pushed.
      Init();
      alStack.Add(estk);
    }
    /// <summary>
    /// Create our string buffer, if it doesn't exist.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Public methods start by calling this method to set up a
    /// buffer for accumulating what RTF is being generated.
    /// </para>
    /// </remarks>
    private void Init()
    {
      // The buffer is created lazily on first use; Reset always rebuilds it.
      if (null == sbld)
      {
        Reinit();
      }
    }
    /// <summary>
    /// Reinitialize the builder to its empty state.
    /// </summary>
    private void Reinit()
    {
      sbld = new StringBuilder();
      // Header and color table go first so every later \cfN index refers to sColorStart.
      sbld.Append(@"{\rtf1\ansi ");
      sbld.Append(sColorStart);
      alStack.Clear();
    }
  }
}
