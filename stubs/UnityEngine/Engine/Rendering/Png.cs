// Stand-in for the Unity engine: PNG reading and writing for Texture2D.LoadImage/EncodeToPNG
// (8-bit grey, grey+alpha, RGB, RGBA and palette images, not interlaced). Rows run bottom-up, as in Unity.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	/// <summary>
	/// Decode checks the signature, then walks the chunks, collecting the header fields, the
	/// palette, the transparency bytes and the concatenated IDAT data. It inflates that data with
	/// zlib, undoes each row's filter against the row before it, and maps each colour type to
	/// Color32. Encode writes every row as 8-bit RGBA with filter byte 0, compresses the rows with
	/// zlib, and wraps them in IHDR, IDAT and IEND chunks, each ending in a CRC-32 over its type
	/// and body.
	/// </summary>
	internal static class Png
	{
		private static readonly byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
		private static uint[] crcTable;

		// null when the data is not a PNG this can read
		internal static Color32[] Decode(byte[] data, out int width, out int height)
		{
			width = 0;
			height = 0;
			if (data == null || data.Length < 33) return null;
			for (int i = 0; i < 8; i++)
			{
				if (data[i] != signature[i]) return null;
			}
			int bitDepth = 0, colorType = 0, interlace = 0;
			byte[] palette = null;
			byte[] alphas = null;
			MemoryStream idat = new MemoryStream();
			int pos = 8;
			while (pos + 8 <= data.Length)
			{
				int length = ReadInt(data, pos);
				string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
				int body = pos + 8;
				if (length < 0 || body + length > data.Length) return null;
				if (type == "IHDR")
				{
					width = ReadInt(data, body);
					height = ReadInt(data, body + 4);
					bitDepth = data[body + 8];
					colorType = data[body + 9];
					interlace = data[body + 12];
				}
				else if (type == "PLTE")
				{
					palette = new byte[length];
					Array.Copy(data, body, palette, 0, length);
				}
				else if (type == "tRNS")
				{
					alphas = new byte[length];
					Array.Copy(data, body, alphas, 0, length);
				}
				else if (type == "IDAT")
				{
					idat.Write(data, body, length);
				}
				else if (type == "IEND")
				{
					break;
				}
				pos = body + length + 4;
			}
			int channels = colorType == 0 ? 1 : colorType == 2 ? 3 : colorType == 3 ? 1 : colorType == 4 ? 2 : colorType == 6 ? 4 : 0;
			if (bitDepth != 8 || interlace != 0 || channels == 0 || width <= 0 || height <= 0) return null;
			if (colorType == 3 && palette == null) return null;
			byte[] raw;
			idat.Position = 0;
			using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress))
			using (MemoryStream outStream = new MemoryStream())
			{
				z.CopyTo(outStream);
				raw = outStream.ToArray();
			}
			int stride = width * channels;
			if (raw.Length < (stride + 1) * height) return null;
			byte[] prev = new byte[stride];
			byte[] line = new byte[stride];
			Color32[] pixels = new Color32[width * height];
			for (int y = 0; y < height; y++)
			{
				int filter = raw[y * (stride + 1)];
				Array.Copy(raw, y * (stride + 1) + 1, line, 0, stride);
				for (int i = 0; i < stride; i++)
				{
					int a = i >= channels ? line[i - channels] : 0;
					int b = prev[i];
					int c = i >= channels ? prev[i - channels] : 0;
					int add;
					switch (filter)
					{
						case 0: add = 0; break;
						case 1: add = a; break;
						case 2: add = b; break;
						case 3: add = (a + b) / 2; break;
						case 4: add = Paeth(a, b, c); break;
						default: return null;
					}
					line[i] = (byte)(line[i] + add);
				}
				int row = (height - 1 - y) * width;
				for (int x = 0; x < width; x++)
				{
					int p = x * channels;
					Color32 px;
					switch (colorType)
					{
						case 0: px = new Color32(line[p], line[p], line[p], 255); break;
						case 2: px = new Color32(line[p], line[p + 1], line[p + 2], 255); break;
						case 3:
							int index = line[p];
							px = new Color32(palette[index * 3], palette[index * 3 + 1], palette[index * 3 + 2], alphas != null && index < alphas.Length ? alphas[index] : (byte)255);
							break;
						case 4: px = new Color32(line[p], line[p], line[p], line[p + 1]); break;
						default: px = new Color32(line[p], line[p + 1], line[p + 2], line[p + 3]); break;
					}
					pixels[row + x] = px;
				}
				byte[] t = prev;
				prev = line;
				line = t;
			}
			return pixels;
		}

		internal static byte[] Encode(Color32[] pixels, int width, int height)
		{
			byte[] raw = new byte[(width * 4 + 1) * height];
			for (int y = 0; y < height; y++)
			{
				int o = y * (width * 4 + 1);
				int row = (height - 1 - y) * width;
				for (int x = 0; x < width; x++)
				{
					Color32 c = pixels[row + x];
					raw[o + 1 + x * 4] = c.r;
					raw[o + 2 + x * 4] = c.g;
					raw[o + 3 + x * 4] = c.b;
					raw[o + 4 + x * 4] = c.a;
				}
			}
			byte[] packed;
			using (MemoryStream ms = new MemoryStream())
			{
				using (ZLibStream z = new ZLibStream(ms, CompressionLevel.Optimal, true)) z.Write(raw, 0, raw.Length);
				packed = ms.ToArray();
			}
			MemoryStream png = new MemoryStream();
			png.Write(signature, 0, 8);
			byte[] header = new byte[13];
			WriteInt(header, 0, width);
			WriteInt(header, 4, height);
			header[8] = 8;
			header[9] = 6;
			Chunk(png, "IHDR", header);
			Chunk(png, "IDAT", packed);
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		private static int Paeth(int a, int b, int c)
		{
			int p = a + b - c;
			int pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
			if (pa <= pb && pa <= pc) return a;
			return pb <= pc ? b : c;
		}

		private static void Chunk(Stream s, string type, byte[] body)
		{
			byte[] len = new byte[4];
			WriteInt(len, 0, body.Length);
			s.Write(len, 0, 4);
			byte[] typeAndBody = new byte[4 + body.Length];
			System.Text.Encoding.ASCII.GetBytes(type, 0, 4, typeAndBody, 0);
			Array.Copy(body, 0, typeAndBody, 4, body.Length);
			s.Write(typeAndBody, 0, typeAndBody.Length);
			byte[] crc = new byte[4];
			WriteInt(crc, 0, (int)Crc(typeAndBody));
			s.Write(crc, 0, 4);
		}

		private static uint Crc(byte[] data)
		{
			if (crcTable == null)
			{
				uint[] table = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					table[n] = c;
				}
				crcTable = table;
			}
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in data) crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			return crc ^ 0xFFFFFFFFu;
		}

		private static int ReadInt(byte[] d, int p)
		{
			return (d[p] << 24) | (d[p + 1] << 16) | (d[p + 2] << 8) | d[p + 3];
		}

		private static void WriteInt(byte[] d, int p, int v)
		{
			d[p] = (byte)(v >> 24);
			d[p + 1] = (byte)(v >> 16);
			d[p + 2] = (byte)(v >> 8);
			d[p + 3] = (byte)v;
		}
	}
}
