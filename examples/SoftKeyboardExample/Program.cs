using System;
using System.Windows.Forms;

namespace Examples
{
    /// <summary>
    /// SoftKeyboard example: a form hosting the keyboard prints what each Keystroke types. With
    /// the argument "demo" it clicks Shift, 7 and Backspace itself and closes.
    /// </summary>
    public static class SoftKeyboardExample
    {
        [STAThread]
        public static void Main(string[] args)
        {
            Form form = new Form();
            form.Text = "SoftKeyboard Example";
            SoftKeyboard.SoftKeyboard keyboard = new SoftKeyboard.SoftKeyboard();
            form.ClientSize = keyboard.Size;
            form.Controls.Add(keyboard);
            keyboard.Keystroke += (s, e) =>
                Console.WriteLine(e.sTyped != null ? "typed '" + e.sTyped + "'" : "key " + e.ky);
            if (args.Length > 0 && args[0] == "demo")
            {
                form.Shown += (s, e) =>
                {
                    foreach (string key in new[] { "butn_3_0", "butn_0_7", "butn_4_3" })
                        ((Button)keyboard.Controls[key]).PerformClick();
                    form.Close();
                };
            }
            Application.Run(form);
        }
    }
}
