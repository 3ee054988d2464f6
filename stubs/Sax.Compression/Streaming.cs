/*
 * Stand-in for the Sax.Compression.Streaming library that lib.util.ZipCompression uses: only the
 * deflate algorithm at its default level, handed on to System.IO.Compression.DeflateStream.
 * Closing a stream leaves the wrapped stream open.
 */
using System.IO;
using System.IO.Compression;

namespace Sax.Compression.Streaming
{
    public enum Algorithm
    {
        Deflate
    }

    public enum CompressionLevel
    {
        Default
    }

    public class CompressStream : DeflateStream
    {
        public CompressStream(Stream a_output, Algorithm a_algorithm, CompressionLevel a_level)
            : base(a_output, CompressionMode.Compress, true)
        {
        }
    }

    public class DecompressStream : DeflateStream
    {
        public DecompressStream(Stream a_input, Algorithm a_algorithm)
            : base(a_input, CompressionMode.Decompress, true)
        {
        }
    }
}
