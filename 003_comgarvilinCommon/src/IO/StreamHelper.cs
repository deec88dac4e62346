/*
 * Extension methods for a big-endian binary format. Shorts and ints go out most significant byte
 * first, whatever byte order BinaryWriter itself uses. Strings and byte arrays carry a two-byte
 * count ahead of their data. Each Get method reads back the layout of its matching Put.
 */
using System;
using System.Text;
using System.IO;

namespace com.garvilin.Common.IO {

	public static class StreamHelper {

		public static void PutShort(this BinaryWriter writer, UInt16 data) {
			// 0x1234 is written as 0x12 then 0x34.
			writer.Write((byte)((data >> 8) & 0xff));
			writer.Write((byte)(data & 0xff));
		}

		public static void PutInt(this BinaryWriter writer, Int32 data) {
			writer.Write((byte)((data >> 24) & 0xff));
			writer.Write((byte)((data >> 16) & 0xff));
			writer.Write((byte)((data >> 8) & 0xff));
			writer.Write((byte)(data & 0xff));
		}

		public static void PutString(this BinaryWriter writer, String data) {
			// The count is in UTF-16 code units and each char takes two bytes, so data must stay
			// at or under 65535 units.
			writer.PutShort((UInt16)data.Length);
			foreach (char c in data.ToCharArray()) {
				writer.PutShort(Convert.ToUInt16(c));
			}
		}

		public static void PutBytes(this BinaryWriter writer, byte[] data) {

			writer.PutShort((UInt16)data.Length);
			foreach (byte b in data) {
				writer.Write(b);
			}
		}

		/// <summary>
		/// There is no length prefix, so the reader must pass the same length to GetBytesRaw.
		/// </summary>
		public static void PutBytesRaw(this BinaryWriter writer, byte[] data) {

			foreach (byte b in data) {
				writer.Write(b);
			}
		}

		public static UInt16 GetShort(this BinaryReader reader) {

			byte[] p = new byte[2];
			// Bytes missing at end of stream read as 0.
			Fill(reader, p);
			return (UInt16)(p[0] << 8 | p[1]);
		}

		public static Int32 GetInt(this BinaryReader reader) {

			byte[] p = new byte[4];
			Fill(reader, p);
			// A top byte of 0x80 or more yields a negative value, which matches what PutInt writes
			// for negatives.
			return p[0] << 24 | p[1] << 16 | p[2] << 8 | p[3];
		}

		// A stream may hand over fewer bytes than asked for in one Read, so it is read until full.
		private static void Fill(BinaryReader reader, byte[] p) {
			int read = 0, n;
			while (read < p.Length && (n = reader.Read(p, read, p.Length - read)) > 0) {
				read += n;
			}
		}

		public static string GetString(this BinaryReader reader) {

			StringBuilder s = new StringBuilder();
			UInt16 sc = reader.GetShort();
			for (int i = 0; i < sc; i++) {
				UInt16 n = reader.GetShort();
				char c = Convert.ToChar(n);
				s.Append(c);
			}
			return s.ToString();
		}

		public static byte[] GetBytes(this BinaryReader reader) {
			UInt16 dc = reader.GetShort();
			byte[] data = new byte[dc];
			for (int i = 0; i < dc; i++) {
				// ReadByte throws at end of stream, unlike GetShort, which fills missing bytes
				// with 0.
				data[i] = reader.ReadByte();
			}
			return data;
		}

		public static byte[] GetBytesRaw(this BinaryReader reader, Int32 length) {
			byte[] data = new byte[length];
			for (int i = 0; i < length; i++) {
				data[i] = reader.ReadByte();
			}
			return data;
		}

	}

}
