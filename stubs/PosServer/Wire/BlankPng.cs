// Part of the stand-in for the POS back-end (which can't be had here): the placeholder image
// served for item images and sale-type icons, built in code (a small fully transparent PNG).
using System.Buffers.Binary;
using System.IO.Compression;
using System.Text;

namespace PosServer.Wire
{
    public static class BlankPng
    {
        private static readonly Lazy<byte[]> Bytes = new Lazy<byte[]>(() => Create(16, 16));

        public static byte[] Image
        {
            get { return Bytes.Value; }
        }

        /// <summary>An RGBA PNG of the given size, every pixel transparent.</summary>
        public static byte[] Create(int width, int height)
        {
            using var output = new MemoryStream();
            output.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });

            var header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(0), width);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
            header[8] = 8;   // bit depth
            header[9] = 6;   // colour type RGBA
            header[10] = 0;  // compression
            header[11] = 0;  // filter
            header[12] = 0;  // no interlace
            WriteChunk(output, "IHDR", header);

            var raw = new byte[height * (1 + width * 4)];   // filter byte 0 + zero pixels per row
            using (var compressed = new MemoryStream())
            {
                using (var zlib = new ZLibStream(compressed, CompressionLevel.Optimal, leaveOpen: true))
                {
                    zlib.Write(raw);
                }
                WriteChunk(output, "IDAT", compressed.ToArray());
            }
            WriteChunk(output, "IEND", Array.Empty<byte>());
            return output.ToArray();
        }

        private static void WriteChunk(Stream output, string type, byte[] data)
        {
            var buffer = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(buffer, data.Length);
            output.Write(buffer);
            var typeBytes = Encoding.ASCII.GetBytes(type);
            output.Write(typeBytes);
            output.Write(data);
            var crc = Crc32(typeBytes, data);
            BinaryPrimitives.WriteUInt32BigEndian(buffer, crc);
            output.Write(buffer);
        }

        private static uint Crc32(byte[] type, byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (var b in type.Concat(data))
            {
                crc ^= b;
                for (var k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            return crc ^ 0xFFFFFFFF;
        }
    }
}
