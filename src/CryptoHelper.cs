using System;
using System.IO;
using System.IO.Compression;
using System.Text;

internal class CryptoHelper
{
	public string Encode(string text)
	{
		byte[] data = Encoding.UTF8.GetBytes(text ?? string.Empty);
		using (MemoryStream output = new MemoryStream())
		{
			using (DeflateStream deflate = new DeflateStream(output, CompressionLevel.Optimal, true))
				deflate.Write(data, 0, data.Length);
			return Convert.ToBase64String(output.ToArray()).Replace('+', '-').Replace('/', '.').TrimEnd('=');
		}
	}
}
