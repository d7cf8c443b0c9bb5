/*
 * Points TraceHelper's line and string writers at a fresh file in the temp folder, flushing after
 * each write; if the file cannot be replaced or opened, the writers stay unchanged.
 */
using System;
using System.IO;

namespace ZenraTra.General
{
	public static class FileTracer
	{
		public static void Activate(string sNameBase = null)
		{
			string sOutPath = Path.GetTempPath();
			if (String.IsNullOrEmpty(sNameBase)) sNameBase = "FileTracer.out";
			sOutPath = Path.Combine(sOutPath, sNameBase);

			try
			{
				if (File.Exists(sOutPath)) File.Delete(sOutPath);

				TextWriter txw = new StreamWriter(sOutPath);

				TraceHelper.LineWrite = 
					delegate(string s) { txw.WriteLine(s); txw.Flush(); };
				TraceHelper.StringWrite = 
					delegate(string s) { txw.Write(s); txw.Flush(); };
			}
			catch (Exception) {}
		}
	}
}
