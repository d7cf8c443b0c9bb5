/*
 * These tests click a SoftKeyboard's buttons, found by name through Key, and record the typed text
 * and the Keys value of each Keystroke event. One test also checks that the buttons survive a
 * rebuild. The other checks the key names and placement.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace DataWallet.Tests
{
    public class SoftKeyboardTests
    {
        /// <summary>
        /// Find searches only direct children (false), and Single throws on zero or several
        /// matches, so a missing or duplicated button name fails the test here.
        /// </summary>
        static Button Key(Control kbd, string name)
        {
            return (Button)kbd.Controls.Find(name, false).Single();
        }

        [Fact]
        public void KeysTypeTheirLabelsThroughShift()
        {
            // In the passphrase dialog's font.
            using (Form f = new Form { Font = new System.Drawing.Font("Tahoma", 9F) })
            {
                SoftKeyboard.SoftKeyboard kbd = new SoftKeyboard.SoftKeyboard();
                f.Controls.Add(kbd);
                f.Show();
                List<string> typed = new List<string>();
                List<Keys> keys = new List<Keys>();
                kbd.Keystroke += (s, e) => { typed.Add(e.sTyped); keys.Add(e.ky); };

                Key(kbd, "butn_1_0").PerformClick();
                Key(kbd, "butn_3_0").PerformClick();
                Key(kbd, "butn_0_7").PerformClick();
                // Changing ButtonGap disposes the existing buttons and creates new ones under the
                // same names, so a button held from before is dead and Key must be called again.
                Button old = Key(kbd, "butn_1_0");
                kbd.ButtonGap = new System.Drawing.Size(8, 8);
                Assert.True(old.IsDisposed);
                // The rebuilt key at butn_1_0 reads "Q" where it first typed "q". The later clicks
                // then type "Q" and a null text with Keys.Back, giving five clicks but only four
                // recorded entries.
                Assert.Equal("Q", Key(kbd, "butn_1_0").Text);
                // The rebuilt key, in the dialog's Tahoma 9 font, must still be tall enough for
                // its label to be drawn.
                Assert.True(Drawing.DrawsText(Key(kbd, "butn_1_0")));
                Key(kbd, "butn_1_0").PerformClick();
                Key(kbd, "butn_4_3").PerformClick();
                Assert.Equal(new[] { "q", "&", "Q", null }, typed);
                Assert.Equal(Keys.Back, keys.Last());
            }
        }

        [Fact]
        public void EveryKeyHasItsOwnPlaceAndTheBacktickIsThere()
        {
            SoftKeyboard.SoftKeyboard kbd = new SoftKeyboard.SoftKeyboard();
            List<string> names = kbd.Controls.Cast<Control>().Select(c => c.Name).ToList();
            // Names follow butn_row_col, and equal counts before and after Distinct show no two
            // controls share a place.
            Assert.Equal(names.Count, names.Distinct().Count());
            Assert.Equal("`", Key(kbd, "butn_0_0").Text);
            Assert.Equal("'", Key(kbd, "butn_2_11").Text);
        }
    }
}
