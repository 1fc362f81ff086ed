// Part of the engine stand-in (no Unity counterpart): a minimal PNG encoder for Application.CaptureScreenshot.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine.StandIn
{
	internal static class PngWriter
	{
		static readonly uint[] s_CrcTable = MakeCrcTable();

		// An opaque black 8-bit RGB image.
		internal static byte[] BlankOpaque(int width, int height)
		{
			// Sizes below 1 become 1, and every pixel is always black, so a screenshot written
			// with this never shows rendered content as Unity's does.
			width = Math.Max(1, width);
			height = Math.Max(1, height);
			// Each row: filter byte 0, then width * 3 zero bytes.
			byte[] row = new byte[1 + width * 3];
			byte[] compressed;
			uint adler;
			using (MemoryStream deflated = new MemoryStream())
			{
				uint a = 1, b = 0;
				using (DeflateStream deflate = new DeflateStream(deflated, CompressionLevel.Optimal, true))
				{
					for (int y = 0; y < height; y++)
					{
						deflate.Write(row, 0, row.Length);
						for (int i = 0; i < row.Length; i++)
						{
							a = (a + row[i]) % 65521;
							b = (b + a) % 65521;
						}
					}
				}
				adler = (b << 16) | a;
				compressed = deflated.ToArray();
			}

			using (MemoryStream zlib = new MemoryStream())
			{
				zlib.WriteByte(0x78);
				zlib.WriteByte(0x9C);
				zlib.Write(compressed, 0, compressed.Length);
				WriteUInt32(zlib, adler);

				using (MemoryStream png = new MemoryStream())
				{
					png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
					using (MemoryStream header = new MemoryStream())
					{
						WriteUInt32(header, (uint)width);
						WriteUInt32(header, (uint)height);
						header.WriteByte(8); // bit depth
						header.WriteByte(2); // colour type: RGB
						header.WriteByte(0); // compression
						header.WriteByte(0); // filter
						header.WriteByte(0); // interlace
						WriteChunk(png, "IHDR", header.ToArray());
					}
					WriteChunk(png, "IDAT", zlib.ToArray());
					WriteChunk(png, "IEND", new byte[0]);
					return png.ToArray();
				}
			}
		}

		static void WriteChunk(Stream stream, string type, byte[] data)
		{
			byte[] typeBytes = Encoding.ASCII.GetBytes(type);
			WriteUInt32(stream, (uint)data.Length);
			stream.Write(typeBytes, 0, 4);
			stream.Write(data, 0, data.Length);
			uint crc = 0xFFFFFFFFu;
			crc = UpdateCrc(crc, typeBytes);
			crc = UpdateCrc(crc, data);
			WriteUInt32(stream, crc ^ 0xFFFFFFFFu);
		}

		static uint UpdateCrc(uint crc, byte[] data)
		{
			foreach (byte value in data)
			{
				crc = s_CrcTable[(crc ^ value) & 0xFF] ^ (crc >> 8);
			}
			return crc;
		}

		static uint[] MakeCrcTable()
		{
			uint[] table = new uint[256];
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

		static void WriteUInt32(Stream stream, uint value)
		{
			stream.WriteByte((byte)(value >> 24));
			stream.WriteByte((byte)(value >> 16));
			stream.WriteByte((byte)(value >> 8));
			stream.WriteByte((byte)value);
		}
	}
}
