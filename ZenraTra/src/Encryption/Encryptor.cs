/*
 * Encrypts text with a block cipher in CBC mode with PKCS7 padding, keyed by PBKDF2 from the
 * passphrase. Encrypt uses the type given at construction, draws a random salt and IV, and returns
 * the type name, a colon and base 64 of salt, IV and cipher text. Decrypt takes the type from that
 * prefix instead of from the instance, and splits the salt and IV off by their fixed lengths. Text
 * with no known type prefix, or tagged NoneUseStraightXml, passes through unchanged.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace ZenraTra.Encryption
{
	/// <summary>
	/// Encrypts text with a key derived from a passphrase. The dark text is
	/// "EType:" followed by base 64 of salt, IV and cipher text, so Decrypt
	/// undoes it whatever type this encryptor was made with.
	/// </summary>
	public class Encryptor
	{
		/// <summary>
		/// Basic has no case of its own in Engine and so gets Blowfish; NoneUseStraightXml skips
		/// encryption entirely.
		/// </summary>
		public enum EType { Twofish, RijndaelSafe, BlackBox, Basic, NoneUseStraightXml };

		/// <summary>
		/// Decrypt cuts the salt off by this length, so changing it or cIterations makes text
		/// already written unreadable.
		/// </summary>
		private const int cSalt = 16;
		private const int cIterations = 10000;

		private EType eType;
		private string sPassPhrase;

		public Encryptor(EType eType, string sPassPhrase)
		{
			this.eType = eType;
			this.sPassPhrase = sPassPhrase;
		}

		public string Encrypt(string sClear)
		{
			if (eType == EType.NoneUseStraightXml)
				return sClear;

			IBlockCipher engine = Engine(eType);
			byte[] abSalt = RandomBytes(cSalt);
			// The IV is one block: 16 bytes for Twofish and AES, 8 for DES-EDE and Blowfish.
			byte[] abIV = RandomBytes(engine.GetBlockSize());
			byte[] abDark = Run(true, engine, abSalt, abIV, Encoding.UTF8.GetBytes(sClear));

			byte[] abAll = new byte[abSalt.Length + abIV.Length + abDark.Length];
			abSalt.CopyTo(abAll, 0);
			abIV.CopyTo(abAll, abSalt.Length);
			abDark.CopyTo(abAll, abSalt.Length + abIV.Length);
			return eType + ":" + Convert.ToBase64String(abAll);
		}

		public string Decrypt(string sDark)
		{
			int iColon = sDark.IndexOf(':');
			EType eDark;
			// Base 64 has no colon, so the first colon is the separator. Enum.TryParse also
			// accepts a number, so a prefix of "1" reads as RijndaelSafe.
			if (iColon < 0 || !Enum.TryParse(sDark.Substring(0, iColon), out eDark)
				|| eDark == EType.NoneUseStraightXml)
				return sDark;

			IBlockCipher engine = Engine(eDark);
			// Data shorter than salt plus IV makes Array.Copy throw, and the two-argument Decrypt
			// turns that into null.
			byte[] abAll = Convert.FromBase64String(sDark.Substring(iColon + 1));
			byte[] abSalt = new byte[cSalt];
			byte[] abIV = new byte[engine.GetBlockSize()];
			Array.Copy(abAll, 0, abSalt, 0, abSalt.Length);
			Array.Copy(abAll, abSalt.Length, abIV, 0, abIV.Length);
			int iData = abSalt.Length + abIV.Length;
			byte[] abDark = new byte[abAll.Length - iData];
			Array.Copy(abAll, iData, abDark, 0, abDark.Length);
			return Encoding.UTF8.GetString(Run(false, engine, abSalt, abIV, abDark));
		}

		/// <summary>
		/// Returns null when decrypting does not give text that begins with
		/// sExpectedStart, as with a wrong passphrase.
		/// </summary>
		public string Decrypt(string sDark, string sExpectedStart)
		{
			string sClear;
			try
			{
				sClear = Decrypt(sDark);
			}
			catch (Exception)
			{
				return null;
			}
			// A wrong passphrase usually fails the padding check and throws. When the padding
			// passes by chance, the garbled text must still match the expected start, which is
			// compared ordinally.
			return sClear.StartsWith(sExpectedStart, StringComparison.Ordinal) ? sClear : null;
		}

		private static IBlockCipher Engine(EType eType)
		{
			switch (eType)
			{
				case EType.Twofish:
					return new TwofishEngine();
				case EType.RijndaelSafe:
					return new AesEngine();
				case EType.BlackBox:
					return new DesEdeEngine();
				default:
					return new BlowfishEngine();
			}
		}

		/// <summary>
		/// Key lengths in bytes: 24 for three-key DES-EDE, 16 for Blowfish, 32 for Twofish and AES.
		/// </summary>
		private static int KeySize(IBlockCipher engine)
		{
			if (engine is DesEdeEngine)
				return 24;
			if (engine is BlowfishEngine)
				return 16;
			return 32;
		}

		private byte[] Run(bool bEncrypt, IBlockCipher engine, byte[] abSalt, byte[] abIV, byte[] abIn)
		{
			byte[] abKey = new Rfc2898DeriveBytes(sPassPhrase ?? "", abSalt, cIterations).GetBytes(KeySize(engine));
			PaddedBufferedBlockCipher cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(engine), new Pkcs7Padding());
			cipher.Init(bEncrypt, new ParametersWithIV(new KeyParameter(abKey), abIV));
			return cipher.DoFinal(abIn);
		}

		private static byte[] RandomBytes(int c)
		{
			byte[] ab = new byte[c];
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
				rng.GetBytes(ab);
			return ab;
		}
	}
}
