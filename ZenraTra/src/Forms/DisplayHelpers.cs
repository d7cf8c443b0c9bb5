/*
 * Shortens path strings until they fit a given pixel width, measuring each candidate with GDI+
 * text measurement. The Control and ToolStripItem overloads supply the graphics surface, font and
 * width, and dispose the Graphics they create.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.IO; // for Path
using ZenraTra.General;

namespace ZenraTra.Forms
{
    public static class DisplayHelpers
    {
        public static int MeasureDisplayStringWidth(Graphics graphics, Font font, string text)
        {
            return (int)graphics.MeasureString(text, font).Width;
        }

        public static string TruncatePathText(Graphics g, Font font, int iWidth, string sTextStart, int cchTrialSize = 2)
        {
            string sText = sTextStart;
            if (string.IsNullOrEmpty(sText) || !sText.Contains(Path.DirectorySeparatorChar))
                return sText;

            string sLast = null;
            // Each pass asks TextHelpers.TruncatePath for the original text cut to the current
            // length minus cchTrialSize. For example, a too-wide 40-character path is retried at
            // 38, then 36. Text with no directory separator is returned unchanged.
            while (MeasureDisplayStringWidth(g, font, sText) > iWidth) {
                int cchPath = (sText.Length - cchTrialSize);
                sText = TextHelpers.TruncatePath(sTextStart, cchPath);
                // Stops when truncation no longer changes the result, so the loop ends even if
                // nothing narrow enough can be produced.
                if (sText == sLast) break;
                sLast = sText;
            }
            return sText;
        }

        public static string TruncatePathText(Control ctl, string sText)
        {
            using (Graphics g = ctl.CreateGraphics()) {
                return TruncatePathText(g, ctl.Font, ctl.Width, sText);
            }
        }

        public static string TruncatePathText(ToolStripItem tsi, string sText)
        {
            // Measures on the item's parent strip, because a ToolStripItem is not a Control and
            // has no CreateGraphics of its own.
            using (Graphics g = tsi.GetCurrentParent().CreateGraphics()) {
                return TruncatePathText(g, tsi.Font, tsi.Width, sText);
            }
        }

    }

}
