/*
 * Checks that AdaptiveHuffmanProvider.Compress and Decompress give back the exact input for empty
 * data and for data holding every byte value, and that text dominated by one symbol compresses to
 * under half its length.
 */
using System.Linq;
using System.Text;
using lib.util;
using Xunit;

namespace lib.tests
{
    public class AdaptiveHuffmanTests
    {
        [Fact]
        public void emptyInputRoundTrips()
        {
            // An empty array must still compress to something Decompress accepts, and it must come
            // back empty.
            byte[] l_compressed = AdaptiveHuffmanProvider.Compress(new byte[0]);
            Assert.Empty(AdaptiveHuffmanProvider.Decompress(l_compressed));
        }

        [Fact]
        public void everyByteValueRoundTrips()
        {
            // The first 256 bytes run from 255 down to 0, so each byte value occurs. The 5000
            // bytes after them are l_i * 7919 mod 251, so they fall in 0..250. For example, l_i =
            // 1 gives 138.
            byte[] l_data = Enumerable.Range(0, 256).Select(l_i => (byte)(255 - l_i))
                .Concat(Enumerable.Range(0, 5000).Select(l_i => (byte)(l_i * 7919 % 251))).ToArray();
            Assert.Equal(l_data, AdaptiveHuffmanProvider.Decompress(AdaptiveHuffmanProvider.Compress(l_data)));
        }

        [Fact]
        public void skewedTextShrinks()
        {
            StringBuilder l_text = new StringBuilder();
            for (int l_i = 0; l_i < 400; l_i++)
            {
                // Multiples of 9 from 0 to 396 give 45 "zebra " pieces and 355 "aaaa " pieces,
                // which is 45*6 + 355*5 = 2045 ASCII bytes.
                l_text.Append(l_i % 9 == 0 ? "zebra " : "aaaa ");
            }
            byte[] l_data = Encoding.ASCII.GetBytes(l_text.ToString());
            byte[] l_compressed = AdaptiveHuffmanProvider.Compress(l_data);
            // With 2045 input bytes, integer division sets the limit at 1022 bytes.
            Assert.True(l_compressed.Length < l_data.Length / 2, "compressed to " + l_compressed.Length);
            Assert.Equal(l_data, AdaptiveHuffmanProvider.Decompress(l_compressed));
        }
    }
}
