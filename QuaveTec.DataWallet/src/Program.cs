using System;
using ZenraTra.Forms;

namespace QuaveTec.DataWallet {
	public static class Program {
		/// <summary>
		/// Starts the main window; the first argument names a wallet to open.
		/// </summary>
		[STAThread]
		public static int Main(string[] args) {
			FormsAppShell<DataWalletForm>.ApplicationName = "QuaveTec DataWallet";
			FormsAppShell<DataWalletForm>.Arguments = args;
			return FormsAppShell<DataWalletForm>.Run();
		}
	}
}
