// Stand-in for SignaturePad.Forms (package not served here): writes the signature image as a PNG
// (8-bit grayscale, no interlace), the format the app asks for. Own minimal encoder: chunks with
// CRC-32, image data in a zlib stream (deflate with Adler-32).
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace SignaturePad.Forms
{
    internal static class PngWriter
    {
        private static readonly byte[] Signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
        private static readonly uint[] CrcTable = BuildCrcTable();

        /// <summary>
        /// Writes <paramref name="pixels"/> (row by row, one byte a pixel, 0 black, 255 white).
        /// </summary>
        internal static void WriteGrayscale(Stream output, int width, int height, byte[] pixels)
        {
            output.Write(Signature, 0, Signature.Length);

            var header = new byte[13];
            WriteBigEndian(header, 0, (uint)width);
            WriteBigEndian(header, 4, (uint)height);
            header[8] = 8;  // bits per sample
            header[9] = 0;  // colour type: grayscale
            header[10] = 0; // compression: deflate
            header[11] = 0; // filter method
            header[12] = 0; // no interlace
            WriteChunk(output, "IHDR", header);

            // Each row starts with its filter type (0: none).
            var raw = new byte[(width + 1) * height];
            for (int row = 0; row < height; row++)
            {
                Buffer.BlockCopy(pixels, row * width, raw, row * (width + 1) + 1, width);
            }

            WriteChunk(output, "IDAT", Zlib(raw));
            WriteChunk(output, "IEND", new byte[0]);
        }

        private static byte[] Zlib(byte[] data)
        {
            using (var buffer = new MemoryStream())
            {
                buffer.WriteByte(0x78); // deflate, 32 KiB window
                buffer.WriteByte(0x9C); // default compression; header checksum
                using (var deflate = new DeflateStream(buffer, CompressionLevel.Optimal, true))
                {
                    deflate.Write(data, 0, data.Length);
                }

                var checksum = new byte[4];
                WriteBigEndian(checksum, 0, Adler32(data));
                buffer.Write(checksum, 0, checksum.Length);
                return buffer.ToArray();
            }
        }

        private static void WriteChunk(Stream output, string type, byte[] data)
        {
            var length = new byte[4];
            WriteBigEndian(length, 0, (uint)data.Length);
            output.Write(length, 0, 4);

            byte[] typeBytes = Encoding.ASCII.GetBytes(type);
            output.Write(typeBytes, 0, 4);
            output.Write(data, 0, data.Length);

            uint crc = 0xFFFFFFFFu;
            crc = UpdateCrc(crc, typeBytes);
            crc = UpdateCrc(crc, data);
            var crcBytes = new byte[4];
            WriteBigEndian(crcBytes, 0, crc ^ 0xFFFFFFFFu);
            output.Write(crcBytes, 0, 4);
        }

        private static uint[] BuildCrcTable()
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                }

                table[n] = c;
            }

            return table;
        }

        private static uint UpdateCrc(uint crc, byte[] data)
        {
            foreach (byte b in data)
            {
                crc = CrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }

            return crc;
        }

        private static uint Adler32(byte[] data)
        {
            const uint Modulus = 65521;
            uint a = 1;
            uint b = 0;
            foreach (byte value in data)
            {
                a = (a + value) % Modulus;
                b = (b + a) % Modulus;
            }

            return (b << 16) | a;
        }

        private static void WriteBigEndian(byte[] target, int offset, uint value)
        {
            target[offset] = (byte)(value >> 24);
            target[offset + 1] = (byte)(value >> 16);
            target[offset + 2] = (byte)(value >> 8);
            target[offset + 3] = (byte)value;
        }
    }
}
