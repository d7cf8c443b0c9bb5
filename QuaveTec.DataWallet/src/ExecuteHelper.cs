/*
 * Resolves program paths and starts processes. FindExecutablePath looks for a program either at an
 * exact path or along the PATH variable. FindAssociatedExecutable sends ".exe" names to
 * FindExecutablePath and asks shell32's FindExecutable for the handler of any other file. Execute
 * starts the process and turns Win32 launch errors into a readable message.
 */
using System;
using System.IO;
using System.Resources;
using System.Runtime.InteropServices;
using System.Text;
namespace QuaveTec.DataWallet {
    public static class ExecuteHelper {
        private static ResourceManager rm = new ResourceManager("QuaveTec.DataWallet", System.Reflection.Assembly.GetExecutingAssembly());
        [DllImport("shell32.dll", EntryPoint = "FindExecutable")]
        private static extern IntPtr FindExecutable(string lpFile, string lpDirectory, [Out] StringBuilder lpResult);
        /// <summary>
        /// if the name has no extension, assume ".exe"
        /// </summary>
        public static bool FindExecutablePath(string sName, out string sExecutable) {
            sExecutable = null;
            // A name with a directory part is checked only at that location; there is no PATH
            // search.
            string sPath = Path.GetDirectoryName(sName);
            if (sPath != null && sPath.Length > 0) {
                //treat this type of name as exact
                sExecutable = File.Exists(sName) ? sName : null;
                return sExecutable != null;
            }
            string sExt = Path.GetExtension(sName);
            // Path.GetExtension returns an empty string when there is no extension, so "notepad"
            // becomes "notepad.exe", while "notepad.old" is left unchanged.
            if (sExt == null || sExt.Length == 0) {
                sName = sName + ".exe";
            }
            string sPathEnv = Environment.GetEnvironmentVariable("PATH");
            char[] cp = new char[] { ';' };
            string[] aPaths = sPathEnv.Split(cp);
            string sPathFile;
            foreach (string s in aPaths) {
                // An empty PATH entry gives the bare name, so that entry is checked against the
                // current directory.
                sPathFile = Path.Combine(s, sName);
                // The first match in PATH order wins.
                if (File.Exists(sPathFile)) {
                    sExecutable = sPathFile;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Find the program associated with this file
        /// </summary>
        public static bool FindAssociatedExecutable(string sFileName, string sDirectory, out string sExecutable, out bool bDocument) {
            bool bRet = false;
            sExecutable = null;
            bDocument = false;
            try {
                //test on known case
                string sExt = Path.GetExtension(sFileName);
                // The extension is lowercased, so ".EXE" also takes this branch.
                if (sExt.ToLower() == ".exe") {
                    //executable program
                    string sTestFile = null;
                    if (sDirectory != null && sDirectory.Length > 0) {
                        // The joined name contains a directory, so FindExecutablePath only checks
                        // that the file exists there.
                        sTestFile = Path.Combine(sDirectory, sFileName);
                    } else {
                        sTestFile = sFileName;
                    }
                    //verify the .exe name
                    bRet = FindExecutablePath(sTestFile, out sExecutable);
                } else {
                    //try to find any association
                    StringBuilder sb = new StringBuilder(260);
                    // FindExecutable writes up to MAX_PATH (260) characters into sb, and is given an
                    // empty directory rather than null.
                    if (sDirectory == null) {
                        sDirectory = "";
                    }
                    IntPtr ret = FindExecutable(sFileName, sDirectory, sb);
                    // FindExecutable returns a value greater than 32 on success; a value of 32 or
                    // less is an error code.
                    bRet = (32 < (int)ret);
                    if (bRet) {
                        sExecutable = sb.ToString();
                        // bDocument marks that sExecutable is the program that opens the file, not
                        // the file itself.
                        bDocument = true;
                    }
                }
            } catch (Exception ex) {
                // On an exception, sExecutable carries the error text and the method returns
                // false.
                sExecutable = ex.Message;
            }
            return bRet;
        }
        public static bool Execute(string sFileName, string sArguments, out string sMsg) {
            sMsg = null;
            System.Diagnostics.Process process = null;
            try {
                // With null arguments, the single-argument Process.Start overload is used.
                if (sArguments != null) {
                    process = System.Diagnostics.Process.Start(sFileName, sArguments);
                } else {
                    process = System.Diagnostics.Process.Start(sFileName);
                }
            } catch (System.ComponentModel.Win32Exception ex) {
                // Win32 error 2 means the file was not found, and error 5 means access was denied.
                switch (ex.NativeErrorCode) {
                case 2:
                    sMsg = string.Format("unable to locate '{0}'", sFileName);
                    break;
                case 5:
                    sMsg = string.Format("Permission denied ('{0}')", ex.Message);
                    break;
                default:
                    sMsg = string.Format("Execution error: '{0}'", ex.Message);
                    break;
                }
            }
            if (process != null) {
                // Close frees the Process object's resources without ending the started program.
                process.Close();
            }
            // Only a Win32Exception sets sMsg; any other exception goes to the caller.
            return (sMsg == null);
        }
    }
}
