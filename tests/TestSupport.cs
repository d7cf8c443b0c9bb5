using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace DataWallet.Tests
{
    internal static class Isolation
    {
        /// <summary>
        /// Before any test, HOME and Mono's machine registry point at an emptied temporary folder,
        /// so that registry starts empty and the machine's own stays untouched.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            string home = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "dwtest-home");
            if (Directory.Exists(home))
                Directory.Delete(home, true);
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("HOME", home);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", System.IO.Path.Combine(home, "registry"));

            // Under Mono, shell execution of a URL fails, so a browser is registered the way
            // Windows keeps one, before BrowserLauncher first reads the registry: it writes the
            // URL it is given to BrowserLog.
            string browser = System.IO.Path.Combine(home, "browser.sh");
            File.WriteAllText(browser, "#!/bin/sh\necho \"$1\" > " + BrowserLog + "\n");
            Mono.Unix.Native.Syscall.chmod(browser, Mono.Unix.Native.FilePermissions.ACCESSPERMS);
            using (Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(@"FirefoxHTML\shell\open\command"))
                rk.SetValue(null, browser + " \"%1\"");
        }

        internal static readonly string BrowserLog = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "dwtest-home", "url.txt");
    }

    internal static class Drawing
    {
        /// <summary>
        /// Whether a control draws any of its text: a dark pixel inside its border, as Mono leaves
        /// the text out of a control shorter than the text's line.
        /// </summary>
        internal static bool DrawsText(System.Windows.Forms.Control c)
        {
            using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(c.Width, c.Height))
            {
                c.DrawToBitmap(bmp, new System.Drawing.Rectangle(0, 0, c.Width, c.Height));
                for (int x = 3; x < c.Width - 3; x++)
                    for (int y = 3; y < c.Height - 3; y++)
                        if (bmp.GetPixel(x, y).GetBrightness() < 0.3f)
                            return true;
                return false;
            }
        }
    }

    /// <summary>A temporary folder, removed on dispose.</summary>
    public sealed class TempFolder : IDisposable
    {
        public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "dwtest" + Guid.NewGuid().ToString("N"));
        public TempFolder() { Directory.CreateDirectory(Path); }
        public string File(string name) { return System.IO.Path.Combine(Path, name); }
        public void Dispose() { try { Directory.Delete(Path, true); } catch (IOException) { } }
    }
}
