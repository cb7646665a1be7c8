// Stands in for Unity.IO.Compression: hands on to System.IO.Compression.
using System.IO;

namespace Unity.IO.Compression
{
    public enum CompressionMode
    {
        Decompress = 0
    }

    public class GZipStream : System.IO.Compression.GZipStream
    {
        public GZipStream(Stream stream, CompressionMode mode)
            : base(stream, (System.IO.Compression.CompressionMode)mode)
        {
        }

        // Fills the buffer as far as the data goes, as one read of the whole stream.
        public override int Read(byte[] array, int offset, int count)
        {
            int total = 0;
            while (total < count)
            {
                int n = base.Read(array, offset + total, count - total);
                if (n <= 0)
                {
                    break;
                }
                total += n;
            }
            return total;
        }
    }
}
