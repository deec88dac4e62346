/*
 * Extension methods on BinaryWriter and BinaryReader that write and read values in big-endian
 * order. Strings and byte arrays carry a 16-bit length prefix. Each Put method has a matching Get
 * method that reads the same layout back.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;

namespace com.garvilin.Common.IO
{
	public static class StreamHelper
	{
		public static void PutShort(this BinaryWriter writer, UInt16 data)
		{
			// High byte first, so 0x1234 is written as 0x12 then 0x34.
			writer.Write((byte)((data & 0xFF00) >> 8));
			writer.Write((byte)(data & 0xFF));
		}

		public static void PutInt(this BinaryWriter writer, Int32 data)
		{
			// Four bytes, most significant first; GetInt reverses this, and a top byte of 0x80 or
			// more gives a negative result.
			writer.Write((byte)((data & 0xFF000000) >> 24));
			writer.Write((byte)((data & 0xFF0000) >> 16));
			writer.Write((byte)((data & 0xFF00) >> 8));
			writer.Write((byte)(data & 0xFF));
		}

		public static void PutString(this BinaryWriter writer, string data)
		{
			// The length is a count of UTF-16 code units, and each unit follows as two bytes, so
			// "AB" becomes 00 02 00 41 00 42.
			writer.PutShort((UInt16)data.Length);
			foreach (char c in data.ToCharArray())
			{
				writer.PutShort(Convert.ToUInt16(c));
			}
		}

		public static void PutBytes(this BinaryWriter writer, Byte[] data)
		{
			// A 16-bit length is followed by the raw bytes; GetBytes reads the same layout.
			writer.PutShort((UInt16)data.Length);
			foreach (Byte d in data)
			{
				writer.Write(d);
			}
		}

		public static UInt16 GetShort(this BinaryReader reader)
		{
			byte[] data = new byte[2];
			reader.Read(data, 0, 2);
			return (UInt16)((data[0] << 8) + (data[1]));
		}

		public static Int32 GetInt(this BinaryReader reader)
		{
			byte[] data = new byte[4];
			reader.Read(data, 0, 4);
			return (data[0] << 24) + (data[1] << 16) + (data[2] << 8) + (data[3]);
		}

		public static string GetString(this BinaryReader reader)
		{
			StringBuilder sb = new StringBuilder();
			UInt16 length = reader.GetShort();
			for (int i = 0; i < length; i++)
			{
				char c = Convert.ToChar(reader.GetShort());
				sb.Append(c);
			}
			return sb.ToString();
		}

		public static byte[] GetBytes(this BinaryReader reader)
		{
			byte[] result;
			UInt16 length = reader.GetShort();
			result = new byte[length];
			for (int i = 0; i < length; i++)
			{
				result[i] = reader.ReadByte();
			}
			return result;
		}

	}
}
