// Stand-in for Unity's Texture, Texture2D and ImageConversion (PNG encode/decode of the size)
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Texture : Object
	{
		protected int m_width;
		protected int m_height;

		public virtual int width { get { return m_width; } }
		public virtual int height { get { return m_height; } }
	}

	public class Texture2D : Texture
	{
		// The PNG this texture was loaded from, handed back by EncodeToPNG while the size matches.
		internal byte[] m_png;

		public Texture2D(int width, int height)
		{
			m_width = width;
			m_height = height;
		}

		internal void SetLoaded(int width, int height, byte[] png)
		{
			m_width = width;
			m_height = height;
			m_png = png;
		}
	}

	public static class ImageConversion
	{
		private static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

		// A PNG of the texture's size: its loaded picture, or a blank (transparent) one.
		public static byte[] EncodeToPNG(this Texture2D tex)
		{
			if (tex.m_png != null) {
				return (byte[])tex.m_png.Clone();
			}
			var png = new MemoryStream();
			png.Write(Signature, 0, Signature.Length);
			var header = new byte[13];
			WriteInt(header, 0, tex.width);
			WriteInt(header, 4, tex.height);
			header[8] = 8;   // bit depth
			header[9] = 6;   // RGBA
			WriteChunk(png, "IHDR", header);
			var pixels = new MemoryStream();
			using (var zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true)) {
				var row = new byte[1 + 4 * tex.width];   // filter byte 0, then transparent pixels
				for (int y = 0; y < tex.height; y++) {
					zlib.Write(row, 0, row.Length);
				}
			}
			WriteChunk(png, "IDAT", pixels.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		// Reads the size from the PNG header; false (texture unchanged) if the bytes are not a PNG.
		public static bool LoadImage(this Texture2D tex, byte[] data)
		{
			if (data == null || data.Length < 24) {
				return false;
			}
			for (int i = 0; i < Signature.Length; i++) {
				if (data[i] != Signature[i]) {
					return false;
				}
			}
			if (data[12] != 'I' || data[13] != 'H' || data[14] != 'D' || data[15] != 'R') {
				return false;
			}
			tex.SetLoaded(ReadInt(data, 16), ReadInt(data, 20), (byte[])data.Clone());
			return true;
		}

		private static void WriteChunk(Stream png, string type, byte[] data)
		{
			var length = new byte[4];
			WriteInt(length, 0, data.Length);
			png.Write(length, 0, 4);
			var typeAndData = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++) {
				typeAndData[i] = (byte)type[i];
			}
			Array.Copy(data, 0, typeAndData, 4, data.Length);
			png.Write(typeAndData, 0, typeAndData.Length);
			var crc = new byte[4];
			WriteInt(crc, 0, (int)Crc32(typeAndData));
			png.Write(crc, 0, 4);
		}

		private static uint Crc32(byte[] bytes)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in bytes) {
				crc ^= b;
				for (int k = 0; k < 8; k++) {
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
				}
			}
			return crc ^ 0xFFFFFFFF;
		}

		private static void WriteInt(byte[] buffer, int offset, int value)
		{
			buffer[offset] = (byte)(value >> 24);
			buffer[offset + 1] = (byte)(value >> 16);
			buffer[offset + 2] = (byte)(value >> 8);
			buffer[offset + 3] = (byte)value;
		}

		private static int ReadInt(byte[] buffer, int offset)
		{
			return (buffer[offset] << 24) | (buffer[offset + 1] << 16) | (buffer[offset + 2] << 8) | buffer[offset + 3];
		}
	}
}
