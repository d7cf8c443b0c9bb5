using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using ZenraTra.Forms;
namespace QuaveTec.DataWallet {
    /// <summary>
    /// encapsualte browser launcher
    /// </summary>
    public static class BrowserLauncher {
        /// <summary>
        /// One entry per browser; ShellCommand holds "%1" where the URL is substituted, and for
        /// registry-found browsers starts with the program path.
        /// </summary>
        public class BrowserInfo {
            public EBrowser Type { get; set; }
            public string DisplayName { get; set; }
            public string ShellCommand { get; set; }
		}
		/// <summary>
		/// SUpported browsers
		/// </summary>
        public enum EBrowser {
            /// <summary>
            /// default browser
            /// </summary>
            Default,
            IE,             //Microsoft IE 11
            Firefox,
            Chrome,
            Edge,           //Microsoft new browser
        }
        /// <summary>
        /// map of browsers installed (in regisry)
        /// </summary>
        private static Dictionary<EBrowser, BrowserInfo> dictBrowser = new Dictionary<EBrowser, BrowserInfo>();
        /// <summary>
        /// Default and Edge are always registered; IE, Firefox and Chrome are added only when the
        /// registry lookup returns a non-empty command, so IsAvailable reflects what was found.
        /// </summary>
        static BrowserLauncher() {
			BrowserInfo bi = new BrowserInfo();
			bi.Type = EBrowser.Default;
			bi.DisplayName = "Default";
			// A bare "%1" makes the whole command the URL itself, which Process.Start hands to the
			// shell's default handler.
			bi.ShellCommand = "%1";
			dictBrowser.Add(bi.Type, bi);
			bi = new BrowserInfo();
			bi.Type = EBrowser.IE;
			bi.DisplayName = "Internet Explorer";
			bi.ShellCommand = RegHandler.GetShellOpenCommandApplication("iexplore.exe");
            if (!string.IsNullOrEmpty(bi.ShellCommand)) {
				dictBrowser.Add(bi.Type, bi);
			}
			bi = new BrowserInfo();
			bi.Type = EBrowser.Firefox;
			bi.DisplayName = "Firefox";
			bi.ShellCommand = RegHandler.GetShellOpenCommand("FirefoxHTML");
			if (!string.IsNullOrEmpty(bi.ShellCommand)) {
				dictBrowser.Add(bi.Type, bi);
			}
			bi = new BrowserInfo();
			bi.Type = EBrowser.Chrome;
			bi.DisplayName = "Chrome";
			bi.ShellCommand = RegHandler.GetShellOpenCommand("ChromeHTML");
			if (!string.IsNullOrEmpty(bi.ShellCommand)) {
				dictBrowser.Add(bi.Type, bi);
			}
            bi = new BrowserInfo();
            bi.Type = EBrowser.Edge;
            bi.DisplayName = "Edge";
            // Edge is started through its protocol scheme, so no program path is split off for it.
            bi.ShellCommand = "microsoft-edge:%1";
            dictBrowser.Add(bi.Type, bi);
		}
        public static bool Remove(EBrowser eb) {
            if (dictBrowser.ContainsKey(eb)) {
                dictBrowser.Remove(eb);
                return true;
            } else {
                return false;
            }
        }
		public static bool IsAvailable(EBrowser eb) {
			return dictBrowser.ContainsKey(eb);
		}
		public static BrowserInfo GetInfo(EBrowser eb) {
			BrowserInfo bi;
			if (!dictBrowser.TryGetValue(eb, out bi)) {
				return null;
			}
			return bi;
		}
        /// <summary>
        /// take over from HtmlViewer (returns true if the file is shown in given browser)
        /// (file path in Uri form, possible bookmark)
        /// </summary>
        public static bool BrowseFile(EBrowser eb, string sPathFile, string sBookmark = null) {
            return BrowseUrl(eb, UrlFromFileName(sPathFile, sBookmark));
        }
        /// <summary>
        /// convert a file name to uri
        /// (possible bookmark is appended, if specified)
        /// </summary>
        public static string UrlFromFileName(string sfnIn, string sBookmark = null) {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("file:///{0}", sfnIn.Replace('\\', '/'));
            if (!string.IsNullOrEmpty(sBookmark)) {
                sb.AppendFormat("#{0}", sBookmark);
            }
            return sb.ToString();
        }
        /// <summary>
        /// if the specified browser is installed, invoke it with the passed URL string
        /// (the only parameter is replaced into %1 of the shell command)
        /// </summary>
        public static bool BrowseUrl(EBrowser eb, string sUrl) {
            BrowserInfo bi;
            if (!dictBrowser.TryGetValue(eb, out bi)) {
                return false;
            }
            string sCmd = bi.ShellCommand;
            if (string.IsNullOrEmpty(sCmd)) {
                return false;
            }
            // Every "%1" is replaced; a command without "%1" ignores the URL.
            string sProgArgs = sCmd.Replace("%1", sUrl);
            // Default and Edge commands are passed whole to the shell; the others must be split
            // into program path and arguments first.
            switch (eb) {
            case EBrowser.Default:
            case EBrowser.Edge:
                Process.Start(sProgArgs);
                break;
            default:
                // A negative position means no break was found, for example an unterminated quote,
                // and nothing is started.
                int i = ScanForStringBreak(sProgArgs);
                if (i < 0) {
                    return false;
                }
                // For '"C:\p f\ff.exe" -url x' the break is just after the closing quote, so the
                // path keeps its quotes and the arguments start one character later, at "-url x".
                string sArgs = sProgArgs.Substring(i + 1);
                string sPath = sProgArgs.Substring(0, i);
                Process.Start(sPath, sArgs);
                break;
            }
            return true;
        }
        /// <summary>
        /// break a quoted string at the command break
        /// return the break position
        /// </summary>
        private static int ScanForStringBreak(string s) {
            int iRet = -1;
            bool bInQuotes = false;
            // The loop stops as soon as a break is found, so only the first program token is
            // considered.
            for (int i = 0; iRet < 0 && i < s.Length; i++) {
                switch (s[i]) {
                case '"':
                    if (bInQuotes) {
                        iRet = i + 1;
                    } else {
                        bInQuotes = true;
                    }
                    break;
                case ' ':
                    if (!bInQuotes) {
                        iRet = i;
                    }
                    break;
                }
            }
            return iRet;
        }
    }
}
