/*
 * Hashes a user name with a password into Base64 SHA-256 text, and encrypts and decrypts strings
 * as Base64 with the default symmetric algorithm. DataEncrypt and DataDecrypt share the key and
 * vector properties and the Transform helper. DataDecrypt only undoes text made by DataEncrypt,
 * because it strips the time prefix that DataEncrypt adds.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;


namespace DatabaseAssessmentTool
{
	internal class AppSecurity
	{
		/// <summary>
		/// Private because every member is static, so no instance is ever needed.
		/// </summary>
		private AppSecurity()
		{
		}

		private static byte[] EncryptionVector
		{
			get { return new byte[16]; }
		}

		private static byte[] EncryptionKey
		{
			get { return new byte[10]; }
		}

		#region Public Interface

		public static string PasswordHash(string userName, string password)
		{
			SHA256Managed hasher;

			hasher = new SHA256Managed();
			// The user name, a fixed text and the password are hashed as one string, so one
			// password hashes differently for different users.
			return Convert.ToBase64String(hasher.ComputeHash(Encoding.UTF8.GetBytes(userName + "http://www.examplevendor.example" + password)));
		}

        public static string DataEncrypt(string value)
        {
            DateTime dt = DateTime.Now;
            // The tick prefix makes one value encrypt to different text at different times.
            string orig = string.Format("{0}|{1}", dt.Ticks, value); 
            return Convert.ToBase64String(Transform(Encoding.UTF8.GetBytes(orig), SymmetricAlgorithm.Create().CreateEncryptor(EncryptionKey, EncryptionVector)));
        }

        public static string DataDecrypt(string value)
        {
            string result = Encoding.UTF8.GetString(Transform(Convert.FromBase64String(value), SymmetricAlgorithm.Create().CreateDecryptor(EncryptionKey, EncryptionVector)));
            // Ticks contain no '|', so the first one is the separator: "638000|a|b" gives back
            // "a|b".
            return result.Substring(result.IndexOf('|') + 1);
        }

		#endregion

		#region Private Interface

		private static byte[] Transform(byte[] input, ICryptoTransform transform)
		{
			byte[] result = null;
			using (var ms = new MemoryStream())
			{
				using (var cs = new CryptoStream(ms, transform, CryptoStreamMode.Write))
				{
					cs.Write(input, 0, input.Length);
					// Writes the final padded block before the buffer is rewound and read out.
					cs.FlushFinalBlock();
					ms.Position = 0;
					result = new byte[ms.Length];
					ms.Read(result, 0, result.Length);
					ms.Close();
					cs.Close();
				}
			}
			return result;
		}

		#endregion

	}
}
