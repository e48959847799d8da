// Part of a stand-in for the game's platform server: a tiny PNG encoder for the blank ad images it serves.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace PlatformServer
{
	/// <summary>
	/// Encodes a solid-colour RGB image as a valid PNG (one IDAT chunk, zlib via ZLibStream).
	/// </summary>
	public static class Png
	{
		private static readonly uint[] crcTable = MakeCrcTable();

		public static byte[] Solid(int width, int height, byte r, byte g, byte b)
		{
			byte[] raw = new byte[height * (1 + width * 3)];
			for (int y = 0, i = 0; y < height; y++)
			{
				raw[i++] = 0; // filter: none
				for (int x = 0; x < width; x++)
				{
					raw[i++] = r;
					raw[i++] = g;
					raw[i++] = b;
				}
			}
			MemoryStream zipped = new MemoryStream();
			using (ZLibStream z = new ZLibStream(zipped, CompressionLevel.Optimal, true))
				z.Write(raw, 0, raw.Length);

			byte[] ihdr = new byte[13];
			WriteBigEndian(ihdr, 0, (uint)width);
			WriteBigEndian(ihdr, 4, (uint)height);
			ihdr[8] = 8; // bit depth
			ihdr[9] = 2; // colour type: RGB
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			WriteChunk(png, "IHDR", ihdr);
			WriteChunk(png, "IDAT", zipped.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		private static void WriteChunk(Stream s, string type, byte[] data)
		{
			byte[] head = new byte[8];
			WriteBigEndian(head, 0, (uint)data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8; i++)
				crc = crcTable[(crc ^ head[i]) & 0xFF] ^ (crc >> 8);
			foreach (byte d in data)
				crc = crcTable[(crc ^ d) & 0xFF] ^ (crc >> 8);
			byte[] tail = new byte[4];
			WriteBigEndian(tail, 0, crc ^ 0xFFFFFFFF);
			s.Write(tail, 0, 4);
		}

		private static void WriteBigEndian(byte[] buffer, int offset, uint value)
		{
			buffer[offset] = (byte)(value >> 24);
			buffer[offset + 1] = (byte)(value >> 16);
			buffer[offset + 2] = (byte)(value >> 8);
			buffer[offset + 3] = (byte)value;
		}

		private static uint[] MakeCrcTable()
		{
			uint[] table = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++)
					c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
				table[n] = c;
			}
			return table;
		}
	}
}
