using System;
using System.IO;

namespace RALBEREN.EvmeFen.Utils
{
	public static class StreamExtensions
	{
		/// <summary>
		/// Reads up to Length bytes from the current position until the end of the stream. The result is a data
		/// URI with the Ogg audio type, and the cast to int caps the size at int.MaxValue.
		/// </summary>
		public static string ToBase64(this Stream stream)
		{
			int length = (int)stream.Length;
			byte[] buffer = new byte[length];
			int total = 0;
			int read;
			while (total < length && (read = stream.Read(buffer, total, length - total)) > 0)
				total += read;
			if (total < length)
				Array.Resize(ref buffer, total);

			return @"data:audio/ogg;base64," + Convert.ToBase64String(buffer);
		}
	}
}
