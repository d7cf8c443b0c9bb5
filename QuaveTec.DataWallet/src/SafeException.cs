/*
 * Exception type used by the wallet code, for example on bad field indexes.
 */
using System;

namespace QuaveTec.DataWallet {
	public class SafeException: Exception {
		public SafeException(string sMsg): base(sMsg) {
		}

		public SafeException(string sMsg, Exception exInner): base(sMsg, exInner) {
		}
	}
}
