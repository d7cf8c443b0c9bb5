using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace QuaveTec.DataWallet
{
/// <summary>
/// The same PrintDocument prints either one set or every set in a file, depending on which
/// constructor is used.
/// </summary>
public class PrintSafe : PrintDocument
   {
   // this allows the user to control some of our parameters
   public class PrintParams
      {
      // members
      protected ListView lvw;
      protected bool bShading = false;
      protected bool bGrid = false;
      protected Font fntPrint;
      protected Font fntHeaderFooter;

      // methods
      public PrintParams(ListView lvw)
         {
         this.lvw = lvw;
         // The print font is a clone of the list view's font, so changing it here leaves the
         // control's display as it is.
         fntPrint = (Font)lvw.Font.Clone();
         fntHeaderFooter = new Font("Tahoma", 8.25f);
         }

      public ListView GetListView
         {
         get {return lvw;}
         }

      public Font PrintFont
         {
         get {return fntPrint;}
         set {fntPrint = value;}
         }

      public Font HeaderFooterFont
         {
         get {return fntHeaderFooter;}
         set {fntHeaderFooter = value;}
         }

      public bool UseShading
         {
         get {return bShading;}
         set {bShading = value;}
         }

      public bool UseGrid
         {
         get {return bGrid;}
         set {bGrid = value;}
         }
      }

   // members
   protected SafeFile sfPrint;
   protected SafeSet ssPrint;
   /// <summary>
   /// Starts at -1 so the first increment in OnPrintPage selects set 0.
   /// </summary>
   protected int iSet = -1;        // the set we're currently on
   protected int iLastRow;         // the index of the last row of data (if we're partway through the set)

   // these are references to the parts we're printing: which font to use, the ListView control in which 
   // those fonts are, etc.
   protected PrintParams pparms;

   protected float fyRow;          // the height of a row of text
   protected int iPage;            // the current page number
   /// <summary>
   /// Set from the list view's Graphics. Screen pixel sizes are divided by this to turn them into
   /// hundredths of an inch.
   /// </summary>
   protected SizeF szfCtrlDpi = new SizeF(-1, -1);
   protected DateTime dtPrint = DateTime.Now;

   // methods
   public PrintSafe(SafeFile sf, PrintParams prms)
      {
      sfPrint = sf;
      ssPrint = null;
      pparms = prms;

      SetResolution();
      }

   public PrintSafe(SafeSet sset, PrintParams prms)
      {
      ssPrint = sset;
      sfPrint = null;
      pparms = prms;

      SetResolution();
      }

   /// <summary>
   /// Throws when the params carry no ListView. The row height is measured once here, in print
   /// units, from the control's font.
   /// </summary>
   protected void SetResolution()
      {
      // get the control this printout will be based on
      ListView lv = pparms.GetListView;
      if (lv == null)
         throw new Exception("invalid print parameters in PrintSafe");

      using (Graphics g = lv.CreateGraphics())
         {
         // get the DPI
         szfCtrlDpi.Height = g.DpiY;
         szfCtrlDpi.Width = g.DpiX;

         // determine how big a row of text is - this will be the height of the parallelogram
         // that we fill with text
         SizeF szf = g.MeasureString("Test", lv.Font);
         szf = ScreenSizeToPrintSize(szf);
         fyRow = szf.Height;
         }
      }

   public float StandardUnitsPerInch
      {
      get {return 100;}
      }

   public float ConvertToInches(float f)
      {
      return f / StandardUnitsPerInch;
      }

   public float ConvertFromInches(float f)
      {
      return f * StandardUnitsPerInch;
      }

   /// <summary>
   /// Resets the paging state so the same document can be printed again, for example after a
   /// preview.
   /// </summary>
   protected override void OnBeginPrint(PrintEventArgs ev)
      {
      base.OnBeginPrint(ev);

      // ready at the first line of our print job
      iLastRow = 0;
      iSet = -1;
      dtPrint = DateTime.Now;

      iPage = 1;
      }

   /// <summary>
   /// In file mode, ssPrint set to null means "move to the next set". Every set starts on a new
   /// page, and the job ends once iSet passes the last set.
   /// </summary>
   protected override void OnPrintPage(PrintPageEventArgs ev)
      {
      base.OnPrintPage(ev);

      // are we printing a file (a series of sets) or just one? we may be given an empty file, which we
      // don't care to print
      if (sfPrint != null)
         {
         if (ssPrint == null)
            {
            // start on next set
            iLastRow = 0;
            if (++iSet >= sfPrint.Sets.Count)
               ev.HasMorePages = false;
            else
               ssPrint = (SafeSet)sfPrint.Sets[iSet];
            }
                              
         if (ssPrint != null)
            {
            PrintNextSetPage(ev, ssPrint);

            if (!ev.HasMorePages)
               {
               ssPrint = null;
               // When the current set is finished but more sets remain, HasMorePages is forced
               // back on so the next set gets a fresh page.
               if (iSet + 1 < sfPrint.Sets.Count)
                  {
                  // there are more sets to print
                  ev.HasMorePages = true;
                  }
               }
            }
         }
      else
         {
         PrintNextSetPage(ev, ssPrint);
         }

      iPage++;
      }

   protected void PrintNextSetPage(PrintPageEventArgs ev, SafeSet sset)
      {
      // print the header
      RectangleF rText = PrintHeaderFooter(ev, sset);

      // how many rows (plus one for the header) can we print?
      float fyAvailable = rText.Height;
      float fxAvailable = rText.Width;
      float fRows = fyAvailable / fyRow;
      // One row goes to the column header. With 900 units available and 18-unit rows, 50 rows fit,
      // so 49 data rows are printed. A part row is not printed.
      int cRowsAvailable = (int)fRows - 1;

      // print the column names
      float fyY = rText.Top;
      RectangleF rPageBounds = new RectangleF(rText.Left, fyY, fxAvailable, fyY + fyRow);
      PrintColumnHeader(sset, ev.Graphics, rPageBounds);
      fyY += fyRow;

      // iLastRow holds the next unprinted row, so each page continues from where the one before
      // stopped.
      int cRows = sset.Rows.Count - iLastRow;
      if (cRows > cRowsAvailable)
         cRows = cRowsAvailable;

      // draw these rows
      rPageBounds = new RectangleF(rText.Left, fyY, fxAvailable, fyAvailable - fyY);
      iLastRow = PrintRows(sset, ev.Graphics, rPageBounds, cRows, iLastRow);

      // are there more rows to print?
      ev.HasMorePages = iLastRow < sset.Rows.Count;
      }

   private int PrintRows(SafeSet sset, Graphics g, RectangleF rPageBounds, int cRows, int iRow)
      {
      float fy = rPageBounds.Top;
      while (cRows-- > 0)
         {
         RectangleF rectf = new RectangleF(rPageBounds.Left, fy, rPageBounds.Width, fy + fyRow);

         SafeRow srow = (SafeRow)sset.Rows[iRow++];
         PrintRow(sset, srow, g, rectf);

         fy += fyRow;
         }

      return iRow;
      }

   private RectangleF PrintHeaderFooter(PrintPageEventArgs ev, SafeSet sset)
      {
      // Footers go inside the bottom margin. The text area leaves a band of twice the set-name
      // height at both top and bottom.
      RectangleF rectfMarginBounds = (RectangleF)ev.MarginBounds;
      Graphics g = ev.Graphics;

      // get the strings we're going to print
      string sSet = sset.Name;
      if (sSet == null)
         sSet = "<unnamed>";
      string sDate = dtPrint.ToShortDateString();
      string sPage = "Page " + iPage.ToString();
      string sFile = sset.Parent.FileName;
      if (sFile == null)
         sFile = "<unsaved>";

      // measure those string
      SizeF szfSet = g.MeasureString(sSet, pparms.HeaderFooterFont);
      SizeF szfDate = g.MeasureString(sDate, pparms.HeaderFooterFont);
      SizeF szfPage = g.MeasureString(sPage, pparms.HeaderFooterFont);
      SizeF szfFile = g.MeasureString(sFile, pparms.HeaderFooterFont);

      StringFormat fmt = new StringFormat(StringFormatFlags.NoWrap);

      // print the long string centered along the top margin
      float x = rectfMarginBounds.Width/2 + rectfMarginBounds.Left;
      x -= szfSet.Width / 2;
      float y = rectfMarginBounds.Top;
      float cyHeader = szfSet.Height * 2;     // twice the text height, folks!
      RectangleF rectf = new RectangleF(x, y, szfSet.Width, szfSet.Height);
      g.DrawString(sSet, pparms.HeaderFooterFont, Brushes.Black, rectf, fmt);

      // print the date in the lower left corner, within the margins
      y = rectfMarginBounds.Bottom - szfDate.Height;
      x = rectfMarginBounds.Left;
      rectf = new RectangleF(x, y, szfDate.Width, szfDate.Height);
      g.DrawString(sDate, pparms.HeaderFooterFont, Brushes.Black, rectf, fmt);

      // print the file name lower center
      x = rectfMarginBounds.Width/2 + rectfMarginBounds.Left;
      x -= szfFile.Width / 2;
      rectf = new RectangleF(x, y, szfFile.Width, szfFile.Height);
      g.DrawString(sFile, pparms.HeaderFooterFont, Brushes.Black, rectf, fmt);

      // print the page number in the lower right corner, within the margins
      x = rectfMarginBounds.Right - szfPage.Width;
      rectf = new RectangleF(x, y, szfPage.Width, szfPage.Height);
      g.DrawString(sPage, pparms.HeaderFooterFont, Brushes.Black, rectf, fmt);
      fmt.Dispose();

      // return the rectangle text can use on this page. For this first cut, the header is determined
      // as the height of the set name plus 2 times the height of the footer (which is all text stuff, too).
      // Text will be printed beginning after the header and before the footer
      return new RectangleF(rectfMarginBounds.X, rectfMarginBounds.Y + cyHeader, 
         rectfMarginBounds.Width, rectfMarginBounds.Height - cyHeader - cyHeader);
      }

   private void PrintRow(SafeSet sset, SafeRow srow, Graphics g, RectangleF rectf)
      {
      PrintStringRow(sset, srow.Fields, g, rectf, pparms.PrintFont);
      }

   private void PrintColumnHeader(SafeSet sset, Graphics g, RectangleF rectf)
      {
      // The underlined header font is made for every page.
      Font fnt = new Font(pparms.PrintFont, FontStyle.Underline);
      PrintStringRow(sset, sset.FieldNames, g, rectf, fnt);
      fnt.Dispose();
      }

   private void PrintStringRow(SafeSet sset, ArrayList alStrings, Graphics g, RectangleF rectf, Font fnt)
      {
      StringFormat fmt = new StringFormat(StringFormatFlags.NoWrap);

      float x = rectf.Left;
      for (int i = 0; i < alStrings.Count; i++)
         {
         string s = (string)alStrings[i];
         if (s == null)
            s = "";

         // Column widths come from the on-screen widths in ColumnSizes, indexed to match the
         // strings, so the two lists must be the same length or this throws.
         int iw = (int)sset.ColumnSizes[i];
         SizeF szfCol = new SizeF(iw, 0);
         szfCol = ScreenSizeToPrintSize(szfCol);
         float fwCol = szfCol.Width;

         // if there's not enough space left to print this column and another, make this one the last
         float fwLeft = x + fwCol;
         // A column that would run past the right edge is cut to the space left, and then the loop
         // stops.
         if (fwLeft > rectf.Right)
            szfCol.Width = rectf.Right - x;

         RectangleF rcol = new RectangleF(x, rectf.Top, szfCol.Width, rectf.Height);
         g.DrawString(s, fnt, Brushes.Black, rcol, fmt);
         x += szfCol.Width;
         if (x >= rectf.Right)
            break;
         }
      fmt.Dispose();
      }

   private SizeF ScreenSizeToPrintSize(SizeF szfScreen)
      {
      // For example, a 96-pixel width at 96 DPI becomes 100 units, which is one inch.
      return new SizeF(szfScreen.Width * StandardUnitsPerInch / szfCtrlDpi.Width,
         szfScreen.Height * StandardUnitsPerInch / szfCtrlDpi.Height);
      }
   }
}
