/*
 * Static helpers that compress or decompress with AdaptiveHuffmanStream, copying in 2048-byte
 * chunks between streams. The byte-array and single-stream overloads wrap their input and output
 * in MemoryStreams and call the two-stream versions.
 */
using System.IO;
namespace lib.util
{
	public class AdaptiveHuffmanProvider
	{
		/// <summary>
		/// Private so that no instance can be created; every member is static.
		/// </summary>
		private AdaptiveHuffmanProvider()
		{
		}

		private const int _bufferSize = 2048;

		public static void Compress(Stream from, Stream to)
		{
			// The using block disposes the Huffman stream once the source is exhausted, ending the
			// compressed output.
			using (AdaptiveHuffmanStream target = new AdaptiveHuffmanStream(to, StreamDirection.Write))
			{
				byte[] bytes = new byte[_bufferSize];
				int bytesRead;
				while ((bytesRead = from.Read(bytes, 0, _bufferSize)) > 0)
					target.Write(bytes, 0, bytesRead);
			}
		}

		public static MemoryStream Compress(Stream s)
		{
			MemoryStream target = new MemoryStream();
			Compress(s, target);
			return target;
		}

		public static byte[] Compress(byte[] bytes)
		{
			MemoryStream baseStream = new MemoryStream(bytes);
			MemoryStream compressedStream = new MemoryStream();
			Compress(baseStream, compressedStream);
			return compressedStream.ToArray();
		}

		public static void Decompress(Stream from, Stream to)
		{
			using (AdaptiveHuffmanStream source = new AdaptiveHuffmanStream(from, StreamDirection.Read))
			{
				byte[] bytes = new byte[_bufferSize];
				int bytesRead;
				// Stops when the Huffman stream's Read returns 0, meaning no more decoded bytes.
				while ((bytesRead = source.Read(bytes, 0, _bufferSize)) > 0)
					to.Write(bytes, 0, bytesRead);
			}
		}

		public static MemoryStream Decompress(Stream compressedStream)
		{
			MemoryStream target = new MemoryStream();
			Decompress(compressedStream, target);
			return target;
		}

		public static byte[] Decompress(byte[] compressedBytes)
		{
			MemoryStream compressedStream = new MemoryStream(compressedBytes);
			MemoryStream decompressedStream = new MemoryStream();
			Decompress(compressedStream, decompressedStream);
			return decompressedStream.ToArray();
		}
	}
}
