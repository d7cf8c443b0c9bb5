using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;


namespace SoftKeyboard
{
  /// <summary>
  /// implement a soft keyboard for touchscreens!
  /// </summary>
  public class SoftKeyboard : UserControl, IEnumerable<SoftKeyboard.KeyDef>
  {
    public bool AutoResize
    {
      get { return bAutoResize; }
      set
      {
        bAutoResize = value;
        Redo();
      }
    }
    private bool bAutoResize;
    protected bool bShifted;

    // define types here - we need them for class-init, sigh...
    public enum EButnSize { Small, Large, Giant }

    /// <summary>
    /// KeyDef
    /// an entry per key in our keyboard.
    /// </summary>
    public class KeyDef
    {
      public KeyDef(int iRow, int iCol, string[] asText, EButnSize eSize)
      {
        this.iRow    = iRow;
        this.iCol    = iCol;
        this.asText  = asText;
        this.eSize   = eSize;
        this.sName   = asText[0];
      }
      public KeyDef(int iRow, int iCol, string[] asText, EButnSize eSize, Keys ky)
      {
        this.iRow    = iRow;
        this.iCol    = iCol;
        this.asText  = asText;
        this.eSize   = eSize;
        this.sName   = asText[0];
        this.ky      = ky;
      }
      public KeyDef(int iRow, int iCol, string[] asText, EButnSize eSize, Keys ky, string sName)
      {
        this.iRow    = iRow;
        this.iCol    = iCol;
        this.asText  = asText;
        this.eSize   = eSize;
        this.ky      = ky;
        this.sName   = sName;
      }

      public string[] asText;
      public EButnSize eSize;
      public Keys ky;
      public int iRow = -1;
      public int iCol = -1;
      public string sName;
      public Button butn;
    }

    // size of control is fixed
    public Size KeyboardSize { get { return szKeyboard; } }

    public Size ButtonGap
    {
      get { return szGap; }
      set
      {
        szGap = value;
        Redo();
      }
    }
    private Size szOriginal = new Size(0, 0);
    private Size szLast = new Size(0, 0);

    // layout params - defaults values
    public Point LeftCorner
    {
      get { return ptLeft; }
      set
      {
        ptLeft = value;
        Redo();
      }
    }
    private Point ptLeft = ptLeftInit;
    private static readonly Point ptLeftInit = new Point(10, 10);

    // layout params - size of buttons for different key types
    public Size ButtonSizeSmall
    {
      get { return szButnSmall; }
      set
      {
        szButnSmall = value;
        Redo();
      }
    }
    public Size ButtonSizeLarge
    {
      get { return szButnLarge; }
      set
      {
        szButnLarge = value;
        Redo();
      }
    }
    public Size ButtonSizeGiant
    {
      get { return szButnGiant; }
      set
      {
        szButnGiant = value;
        Redo();
      }
    }
    private Size szButnSmall = szButnSmallInit;
    private Size szButnLarge = szButnLargeInit;
    private Size szButnGiant = szButnGiantInit;
    private static readonly Size szButnSmallInit = new Size(35, 23);
    private static readonly Size szButnLargeInit = new Size(55, 23);
    private static readonly Size szButnGiantInit = new Size(350, 23);


    /// <summary>
    /// key color
    /// </summary>
    public Color KeyColor { get { return clrKey; }
      set
      {
        // Recolors the existing buttons without rebuilding them.
        clrKey = value;
        HandleChange();
      }
    }
    protected Color clrKey = Color.Moccasin;

    /// <summary>
    /// Font for the keys
    /// </summary>
    public override Font Font
    {
      get
      {
        return base.Font;
      }
      set
      {
        // Restyles the existing buttons in place without re-layout, so a larger font does not grow
        // the keys.
        base.Font = value;
        HandleChange();
      }
    }

    private Size szGap = szGapInit;     // gap between keys in dimensions of pixel
    private static readonly Size szGapInit = new Size(10, 10);

    /// <summary>
    /// Stays -1x-1 until the first Populate; the constructor's Redo sets it.
    /// </summary>
    private Size szKeyboard = new Size(-1, -1);

    // keyboard definition
    protected KeyDef[] aKeyDef = {
      new KeyDef( 0,  0, new string[] {"`", "~" }, EButnSize.Small),
      new KeyDef( 0,  1, new string[] {"1", "!" }, EButnSize.Small),
      new KeyDef( 0,  2, new string[] {"2", "@" }, EButnSize.Small),
      new KeyDef( 0,  3, new string[] {"3", "#" }, EButnSize.Small),
      new KeyDef( 0,  4, new string[] {"4", "$" }, EButnSize.Small),
      new KeyDef( 0,  5, new string[] {"5", "%" }, EButnSize.Small),
      new KeyDef( 0,  6, new string[] {"6", "^" }, EButnSize.Small),
      new KeyDef( 0,  7, new string[] {"7", "&&"}, EButnSize.Small),
      new KeyDef( 0,  8, new string[] {"8", "*" }, EButnSize.Small),
      new KeyDef( 0,  9, new string[] {"9", "(" }, EButnSize.Small),
      new KeyDef( 0, 10, new string[] {"0", ")" }, EButnSize.Small),
      new KeyDef( 0, 11, new string[] {"-", "_" }, EButnSize.Small),
      new KeyDef( 0, 12, new string[] {"=", "+" }, EButnSize.Small),
      new KeyDef( 1,  0, new string[] {"q", "Q" }, EButnSize.Small),
      new KeyDef( 1,  1, new string[] {"w", "W" }, EButnSize.Small),
      new KeyDef( 1,  2, new string[] {"e", "E" }, EButnSize.Small),
      new KeyDef( 1,  3, new string[] {"r", "R" }, EButnSize.Small),
      new KeyDef( 1,  4, new string[] {"t", "T" }, EButnSize.Small),
      new KeyDef( 1,  5, new string[] {"y", "Y" }, EButnSize.Small),
      new KeyDef( 1,  6, new string[] {"u", "U" }, EButnSize.Small),
      new KeyDef( 1,  7, new string[] {"i", "I" }, EButnSize.Small),
      new KeyDef( 1,  8, new string[] {"o", "O" }, EButnSize.Small),
      new KeyDef( 1,  9, new string[] {"p", "P" }, EButnSize.Small),
      new KeyDef( 1, 10, new string[] {"[", "{" }, EButnSize.Small),
      new KeyDef( 1, 11, new string[] {"]", "}" }, EButnSize.Small),
      new KeyDef( 1, 12, new string[] {"\\","|" }, EButnSize.Small),
      new KeyDef( 2,  1, new string[] {"a", "A" }, EButnSize.Small),
      new KeyDef( 2,  2, new string[] {"s", "S" }, EButnSize.Small),
      new KeyDef( 2,  3, new string[] {"d", "D" }, EButnSize.Small),
      new KeyDef( 2,  4, new string[] {"f", "F" }, EButnSize.Small),
      new KeyDef( 2,  5, new string[] {"g", "G" }, EButnSize.Small),
      new KeyDef( 2,  6, new string[] {"h", "H" }, EButnSize.Small),
      new KeyDef( 2,  7, new string[] {"j", "J" }, EButnSize.Small),
      new KeyDef( 2,  8, new string[] {"k", "K" }, EButnSize.Small),
      new KeyDef( 2,  9, new string[] {"l", "L" }, EButnSize.Small),
      new KeyDef( 2, 10, new string[] {";", ":" }, EButnSize.Small),
      new KeyDef( 2, 11, new string[] {"'", "\""}, EButnSize.Small),
      new KeyDef( 3,  0, new string[] {"Shift","SHIFT"}, EButnSize.Large, Keys.ShiftKey),
      new KeyDef( 3,  1, new string[] {"z", "Z" }, EButnSize.Small),
      new KeyDef( 3,  2, new string[] {"x", "X" }, EButnSize.Small),
      new KeyDef( 3,  3, new string[] {"c", "C" }, EButnSize.Small),
      new KeyDef( 3,  4, new string[] {"v", "V" }, EButnSize.Small),
      new KeyDef( 3,  5, new string[] {"b", "B" }, EButnSize.Small),
      new KeyDef( 3,  6, new string[] {"n", "N" }, EButnSize.Small),
      new KeyDef( 3,  7, new string[] {"m", "M" }, EButnSize.Small),
      new KeyDef( 3,  8, new string[] {",", "<" }, EButnSize.Small),
      new KeyDef( 3,  9, new string[] {".", ">" }, EButnSize.Small),
      new KeyDef( 3, 10, new string[] {"/", "?" }, EButnSize.Small),
      new KeyDef( 3, 11, new string[] {"Shift","SHIFT"}, EButnSize.Large, Keys.ShiftKey),
      new KeyDef( 4,  2, new string[] {" ", " " }, EButnSize.Giant),

      new KeyDef( 4,  3, new string[] {"Bksp","Bksp"}, EButnSize.Large, Keys.Back),
      new KeyDef( 4,  4, new string[] {"Del","Del"}, EButnSize.Small, Keys.Delete)
    };

    /// <summary>
    /// constructor
    /// </summary>
    public SoftKeyboard()
    {
      InitializeComponent();

      // AutoResize starts false, so this first layout keeps the designer size.
      Redo();
    }

    /// <summary>
    /// re-layout and draw the keyboard
    /// </summary>
    public void Redo()
    {
      SuspendLayout();
      if (szLast.Height != this.Size.Height || szLast.Width != this.Size.Width)
      {
        if (bAutoResize)
        {
          RecalculateSizes();
          szLast = this.Size;
        }
      }
      Populate();
      // The new keys carry unshifted labels; this shows the current shift state on them.
      HandleChange();

      if (bAutoResize)
      {
        this.Size = szKeyboard;
      }

      ResumeLayout(true);
    }

    /// <summary>
    /// recalc button and layout sizes if our size changes
    /// </summary>
    protected void RecalculateSizes()
    {
      // exit if no change
      if (Size.Width == szOriginal.Width && Size.Height == szOriginal.Height)
        return;

      // Only traces the new size; no button or gap size is changed here.
      Trace.WriteLine(string.Format("SoftKeyboard: recalculate sizes for resize: {0}x{1}", Size.Width, Size.Height));
    }

    /// <summary>
    /// clear the current contents and rewrite
    /// </summary>
    protected void Populate()
    {
      // The old keys are disposed, so their window handles and click handlers go with them.
      foreach (KeyDef kd in aKeyDef)
        if (kd.butn != null)
          kd.butn.Dispose();
      this.Controls.Clear();

      // start lay-out
      int iRow = -1;
      int iTabIndex = 0;
      Point pt = new Point(-1, -1), ptMax = pt;
      foreach (KeyDef kd in aKeyDef)
      {
        // clear array item
        kd.butn = null;

        // handle new lines
        if (iRow < kd.iRow)
        {
          // Only the first key of a row uses iCol: it starts at iCol small-key pitches from the
          // left corner, e.g. row 2 col 1 gives X = 1*(10+35)+10 = 55 and Y = 2*(10+23)+10 = 76.
          // Later keys in the row follow the previous one, so their iCol is not used.
          pt.X = (kd.iCol * (szGap.Width + szButnSmall.Width)) + ptLeft.X;
          pt.Y = (kd.iRow * (szGap.Height + szButnSmall.Height)) + ptLeft.Y;
          iRow = kd.iRow;
        }

        // button size?
        Size sz;
        switch (kd.eSize)
        {
          default: sz = szButnSmall; break;
          case EButnSize.Large: sz = szButnLarge; break;
          case EButnSize.Giant: sz = szButnGiant; break;
        }
        string sName = string.Format("butn_{0}_{1}", kd.iRow, kd.iCol);

        // create button
        MakeButton(sName, pt, sz, kd, iTabIndex);

        // add to control items
        this.Controls.Add(kd.butn);

        // position next guy
        pt.X += (sz.Width + szGap.Width);
        if (pt.X > ptMax.X)
          ptMax.X = pt.X;         // move max to right
        // Tab order follows the aKeyDef order, not row and column.
        iTabIndex++;
      }

      // remember our size - make it accommodate all the keys
      szKeyboard = new Size(ptMax.X, pt.Y + szButnSmall.Height + szGap.Height);
    }

    /// <summary>
    /// MakeButton - fact transform this one
    /// </summary>
    protected void MakeButton(string sName, Point pt, Size sz, KeyDef kd, int iTabIndex)
    {
      Button butn = new Button();
      butn.Location = pt;
      butn.Dock = DockStyle.None;
      butn.Name = sName;
      butn.Size = sz;
      butn.TabIndex = iTabIndex;
      // The label always starts unshifted; HandleChange applies the shifted text.
      butn.Text = kd.asText[0];
      butn.Tag  = kd;
      kd.butn = butn;

      butn.Visible = true;
      butn.BackColor = clrKey;
      butn.Font = Font;
      butn.UseVisualStyleBackColor = true;
      butn.Click += butnClickHandler;
    }

    /// <summary>
    /// HandleChange
    /// recolor all the keys based on shifting and color changes
    /// </summary>
    private void HandleChange()
    {
      int iSubIndex = bShifted ? 1 : 0;

      foreach (Control ctl in Controls)
      {
        Button butn = ctl as Button;
        if (butn != null)
        {
          // Every Button in Controls must carry a KeyDef in Tag, or this cast throws.
          KeyDef kd = (KeyDef)butn.Tag;
          butn.Font = Font;             // chane font in case?
          butn.Text = kd.asText[iSubIndex];
          butn.BackColor = clrKey;
        }
      }
    }

    /// <summary>
    /// HandleShift
    /// invert our shifted state
    /// </summary>
    private void HandleShift()
    {
      // Shift is a toggle rather than one-shot: no other key clears bShifted.
      bShifted = !bShifted;
      HandleChange();
    }

    /// <summary>
    /// KeystrokeEvent
    /// notify parent of what we just typed
    /// </summary>
    public class KeystrokeEventArgs : EventArgs
    {
      public string sName;
      public string sTyped;
      public Keys ky;
      public bool bShifted;
    }
    public delegate void KeystrokeEvent(object sender, KeystrokeEventArgs e);
    public event KeystrokeEvent Keystroke;
    private void RaiseKeystrokeEvent(KeystrokeEventArgs kyargs)
    {
      if (Keystroke == null)
        return;
      // Handlers run in turn on the same args object. A handler that throws stops the later ones,
      // and a field changed by one handler is seen by the next.
      Delegate[] adlg = Keystroke.GetInvocationList();
      foreach (Delegate dlg in adlg)
      {
        KeystrokeEvent kevtcur = (KeystrokeEvent)dlg;
        kevtcur(this, kyargs);
      }
    }

    /// <summary>
    /// HandleKey
    /// monkey with the button and pass it on
    /// </summary>
    private void HandleKey(KeyDef kd)
    {
      KeystrokeEventArgs kyargs = new KeystrokeEventArgs();
      kyargs.bShifted = this.bShifted;
      kyargs.sName = kd.sName;
      Keys ky = kd.ky;
      // Character keys report their label in sTyped and leave ky as None. Other keys report only
      // ky, so sTyped stays null. Shift never gets here. A label's "&&" shows one '&', which is
      // what is typed.
      if (ky == Keys.None)
        kyargs.sTyped = kd.asText[bShifted ? 1 : 0].Replace("&&", "&");
      else
        kyargs.ky = kd.ky;
      RaiseKeystrokeEvent(kyargs);
    }

    /// <summary>
    /// butnClickHandler
    /// handle the click
    /// </summary>
    private void butnClickHandler(object sender, EventArgs e)
    {
      Button butn = (Button)sender;
      KeyDef kd = butn.Tag as KeyDef;
      Keys ky = kd.ky;
      // Only Keys.ShiftKey is handled locally; every other key goes to the host through Keystroke.
      switch (ky)
      {
        case Keys.ShiftKey: HandleShift(); break;
        default: HandleKey(kd); break;
      }
    }

    /// <summary>
    /// SoftKeyboard_Load
    /// we can get sizes now
    /// </summary>
    private void SoftKeyboard_Load(object sender, EventArgs e)
    {
      // Both start from the loaded size, so the first Redo after Load sees no change.
      szLast = szOriginal = this.Size;
      HandleChange();
    }

    /// <summary>
    /// SoftKeyboard_Resize
    /// re-layout on resize
    /// </summary>
    private void SoftKeyboard_Resize(object sender, EventArgs e)
    {
      Redo();
    }

    /// <summary>
    /// KeyDefEnumerator
    /// exposing our keydefs
    /// </summary>
    protected class KeyDefEnumerator : IEnumerator<KeyDef>
    {
      protected SoftKeyboard skbd;
      protected int ikdCurrent = -1;

      public KeyDefEnumerator(SoftKeyboard skbd)
      { this.skbd = skbd; }

      KeyDef IEnumerator<KeyDef>.Current { get { return CommonCurrent(); } }

      private KeyDef CommonCurrent()
      {
        // This reads the live aKeyDef array, so buttons assigned by Populate show through kd.butn.
        if (ikdCurrent < 0 || skbd == null || ikdCurrent >= skbd.aKeyDef.Length)
          throw new ApplicationException("invalid enumerator call");
        return skbd.aKeyDef[ikdCurrent];
      }
      void IDisposable.Dispose()
      {
        // After Dispose, MoveNext always returns false and Current throws.
        skbd = null;
        ikdCurrent = -1;
      }

      object System.Collections.IEnumerator.Current { get { return CommonCurrent(); } }

      bool System.Collections.IEnumerator.MoveNext()
      {
        // Keeps counting past the end. Current then throws until Reset is called.
        ikdCurrent++;
        return
          skbd != null && skbd.aKeyDef.Length > ikdCurrent;
      }

      void System.Collections.IEnumerator.Reset()
      {
        ikdCurrent = -1;
      }
    }
    IEnumerator<KeyDef> IEnumerable<KeyDef>.GetEnumerator() { return new KeyDefEnumerator(this); }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return new KeyDefEnumerator(this);
    }
    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    private IContainer components = null;
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.SuspendLayout();
      // 
      // SoftKeyboard
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Name = "SoftKeyboard";
      this.Size = new System.Drawing.Size(609, 277);
      this.Load += new System.EventHandler(this.SoftKeyboard_Load);
      this.Resize += new System.EventHandler(this.SoftKeyboard_Resize);
      this.ResumeLayout(false);

    }

    #endregion
  }
}
