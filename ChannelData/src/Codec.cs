using System;
using System.Text;

internal class Codec
{
	internal static string DecodeBase64(string text)
	{
		byte[] bytes = Convert.FromBase64String(text);
		return Encoding.Unicode.GetString(bytes, 0, bytes.Length);
	}
}
