using System;
using System.IO;

namespace RALBEREN.EvmeFen.Utils
{
	public static class StreamExtensions
	{
		/// <summary>
		/// Reads Length bytes from the current position in a single Read call. The result is a data
		/// URI with the Ogg audio type, and the cast to int caps the size at int.MaxValue.
		/// </summary>
		public static string ToBase64(this Stream stream)
		{
			int length = (int)stream.Length;
			byte[] buffer = new byte[length];
			stream.Read(buffer, 0, length);

			return @"data:audio/ogg;base64," + Convert.ToBase64String(buffer);
		}
	}
}
