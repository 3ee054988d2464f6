/*
 * Deflates and inflates data through Sax.Compression.Streaming. The two factory methods wrap a
 * stream. Compress and Decompress pump bytes through those wrappers in fixed-size chunks until the
 * input runs out.
 */
using System;
using System.IO;
using Sax.Compression.Streaming;

namespace lib.util
{
  public class ZipCompression
  {
    private const int BufferSize = 2000;
    public static Stream compressStream( Stream a_output )
    {
      return new CompressStream(a_output, Algorithm.Deflate, CompressionLevel.Default);
    }

    /// <summary>
    /// The wrapped stream is the compressed source to read inflated bytes from.
    /// </summary>
    public static Stream decompressStream( Stream a_input )
    {
      return new DecompressStream(a_input, Algorithm.Deflate);
    }
    
    public static void Compress(Stream a_input,
      Stream a_output)
    {
      using (Stream t_compress = compressStream(a_output))
      {
        int t_len;
        Byte[] t_buffer = new Byte[BufferSize];
        // Read returns 0 only at end of input, so every byte is copied in chunks of at most
        // BufferSize. For example, 4500 bytes go as 2000, 2000 and 500.
        while ((t_len = a_input.Read(t_buffer, 0, BufferSize)) > 0)
        {
          t_compress.Write(t_buffer, 0, t_len);
        }
        
        t_compress.Close();
      }
    }

    public static void Decompress(Stream a_input,
      Stream a_output)
    {
      using (Stream t_decompress = ZipCompression.decompressStream(a_input))
      {
        int t_len;
        Byte[] t_buffer = new Byte[BufferSize];
        while ((t_len = t_decompress.Read(t_buffer, 0, BufferSize)) > 0)
        {
          a_output.Write(t_buffer, 0, t_len);
        }
        
        t_decompress.Close();
      }
    }
  }
}
