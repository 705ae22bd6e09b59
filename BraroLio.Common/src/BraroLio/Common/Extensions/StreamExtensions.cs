/*
 * Reads a stream from its current position into a byte array, or returns an empty array for a null
 * or zero-length stream. The Length check requires a seekable stream.
 */
using System.IO;
using System.Threading.Tasks;

namespace BraroLio.Common.Extensions
{
    public static class StreamExtensions
    {
        public static async Task<byte[]> ToByteArrayAsync(this Stream stream)
        {
            if (stream == null || stream.Length == 0)
                return [];

            using var memoryStream = new MemoryStream();
            await stream.CopyToAsync(memoryStream);
            return memoryStream.ToArray();

        }
    }
}
