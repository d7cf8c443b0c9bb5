using System;
using System.Diagnostics;

namespace ZenraTra.Forms
{
	/// <summary>
	/// Static utility methods for opening URL's and HTML files with the
	/// default or a specified web browser with the Process.Start command.
	/// </summary>
	public static class BrowserHelper
	{
		public enum EBrowser { Default, IE, Firefox };

		/// <summary>
		/// Returns the index just past a closing quote, or the index of the first unquoted blank.
		/// For "\"iexplore.exe\" -x" that is 14, and for "iexplore.exe -x" it is 12. Returns -1
		/// when there is neither, including for an empty string.
		/// </summary>
		static public int ScanForStringBreak(string s)
		{
			//
			// remember where the break was found in s
			// -1 (idiom) if not found
			//
			int iBreak = -1;

			bool bInQuotes = false;

			//
			// scan until break is found (or ran out of s)
			//
			for (int i = 0; iBreak < 0 && i < s.Length; i++)
				switch (s[i])
				{
					case '"':
						//
						// the first quote opens a quoted part,
						// the second one closes it and marks the break
						//
						if (bInQuotes)
							iBreak = i + 1;
						else
							bInQuotes = true;
						break;

					case ' ':
						//
						// blank is a break unless we're in 
						// one-sided quotes
						//
						if (!bInQuotes)
							iBreak = i;
						break;
				}

			return iBreak;
		}

		public static string UrlFromFileName(string sfnIn)
		{
			//
			// trivial method for converting file name
			// to url... could use more work in the future to
			// make more robust
			//
			string s = sfnIn.Replace('\\', '/');

			return string.Format("file:///{0}", s);
		}

		public static bool BrowseFile(EBrowser eb, string sPathFile)
		{
			return BrowseUrl(eb, UrlFromFileName(sPathFile));
		}

		public static bool BrowseUrl(EBrowser eb, string sUrl)
		{
			string sCmd = GetBrowserCommand(eb);

			if (sCmd == null)
			{
				//
				// attempt to let OS Shell handle shelling off a browser
				//
				Process.Start(sUrl)?.Dispose();
			}
			else
			{
				//
				// sCmd is of form <browserExeFile> ["] <extraparms> ["] URL
				// substitute URL for the %1 place holder
				//
				string sExec = sCmd.Replace("%1", sUrl);

				//
				// now find the "interesting" break
				// typically "Firefox.exe" "-requestPending -osint -url %1", OR
				//			 "iexplore.exe" -noframemerging %1
				int iBreak = ScanForStringBreak(sExec);

				// A command with no break cannot be split into a program and its arguments, so the
				// browser is not started.
				if (iBreak < 0)
					return false;

				//
				// args start just after break
				//
				string sArgs = sExec.Substring(iBreak + 1);

				//
				// exe file name goes before break
				//
				sExec = sExec.Substring(0, iBreak);

				Process.Start(sExec, sArgs)?.Dispose();
			}

			//
			// we're done
			//
			return true;
		}

		public static string GetBrowserCommand(EBrowser eb)
		{
			//
			// return the shell open command of the given browser,
			// null for the default browser
			//
			string sCmd = null;

			switch (eb)
			{
				case EBrowser.Default:
					// use shell to handle start URL's
					break;

				case EBrowser.IE:
					sCmd = RegHandler.GetShellOpenCommandApplication("iexplore.exe");
					break;

				case EBrowser.Firefox:
					// Firefox is looked up by its class name, while IE is looked up by its
					// Applications entry.
					sCmd = RegHandler.GetShellOpenCommand("FirefoxHTML");
					break;
			}

			return sCmd;
		}
	}
}
