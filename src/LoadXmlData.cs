using System;
using System.Security.Cryptography;
using System.Text;

//Decodes the title list's fields: AES-128 CBC, PKCS7 padding, Base64 text of the cipher bytes
public class LoadXmlData
{
	public const string Key = "ComicsTitleKey16";
	public const string IV = "TitleListVector1";

	public static string Decrypt(string text)
	{
		using (Aes aes = Aes.Create())
		{
			aes.Mode = CipherMode.CBC;
			aes.Padding = PaddingMode.PKCS7;
			aes.Key = Encoding.ASCII.GetBytes(Key);
			aes.IV = Encoding.ASCII.GetBytes(IV);
			byte[] cipher = Convert.FromBase64String(text.Trim());
			using (ICryptoTransform decryptor = aes.CreateDecryptor())
				return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
		}
	}
}
