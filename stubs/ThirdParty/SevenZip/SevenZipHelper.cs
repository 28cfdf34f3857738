// Stands in for the 7-Zip SDK's SevenZipHelper: LZMA decompression, handing on to SharpCompress's LZMA decoder.
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip.Compression.LZMA
{
	public static class SevenZipHelper
	{
		// Input: 5 bytes of coder properties, the unpacked size as 8 bytes little-endian (all ones when
		// unknown, the data then ending with an end marker), then the packed data.
		public static byte[] Decompress(byte[] inputBytes)
		{
			byte[] properties = new byte[5];
			System.Array.Copy(inputBytes, properties, 5);
			long outSize = 0;
			for (int i = 0; i < 8; i++)
				outSize |= (long)inputBytes[5 + i] << (8 * i);
			using (MemoryStream input = new MemoryStream(inputBytes, 13, inputBytes.Length - 13))
			using (LzmaStream lzma = new LzmaStream(properties, input, input.Length, outSize))
			using (MemoryStream output = new MemoryStream())
			{
				lzma.CopyTo(output);
				return output.ToArray();
			}
		}
	}
}
