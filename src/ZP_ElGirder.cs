/*
 * Serializes the girder element record with ID 28 as one flat sequence of fixed-width fields, with
 * no points and no index. The reader must consume the same widths in the same order as the writer,
 * so a change to one method needs the matching change in the other; the index argument is returned
 * unchanged.
 */
using System;
using System.IO;
using System.Text;

namespace PlateDraw_Pxml
{
	public class ZP_ElGirder : DIO_Interface
	{
		/// <summary>
		/// Not read or written by these methods; it is a ZP_Girder instance held alongside the
		/// record data.
		/// </summary>
		new public ZP_Girder props;
		public new const int ID = 28;

		/// <summary>
		/// Writes part of the XML properties
		/// </summary>
		public override int writeData(BinaryWriter writer, int index, int subIndex, int iPoint, int mPoints)
		{
			writer.Write(ToFixedCharArray.toFixedCharArray(data.Sorted, 8));
			writer.Write(data.Flags);
			writer.Write(data.Reserved);
			writer.Write(ToFixedCharArray.toFixedCharArray(data.Girder, 8));
			writer.Write(data.GLength);
			writer.Write(data.NumberOf);
			writer.Write(data.Place[0]);
			writer.Write(data.Place[1]);
			writer.Write(data.Angle);
			writer.Write((byte)data.ProgUser);
			writer.Write(data.Link);
			writer.Write(data.status);
			return index;
		}

		/// <summary>
		/// Reads part of the XML properties
		/// </summary>
		public override bool readData(BinaryReader reader, int filledPoints)
		{
			var rc = true;
			// Eight bytes are decoded with the system's default encoding and trimmed, so
			// surrounding whitespace in a stored value is lost when it is read back.
			data.Sorted = Encoding.Default.GetString(reader.ReadBytes(8)).Trim();
			data.Flags = reader.ReadUInt32();
			data.Reserved = reader.ReadBytes(13);
			data.Girder = Encoding.Default.GetString(reader.ReadBytes(8)).Trim();
			data.GLength = reader.ReadInt32();
			data.NumberOf = reader.ReadInt32();
			data.Place[0] = reader.ReadDouble();
			data.Place[1] = reader.ReadDouble();
			data.Angle = reader.ReadInt32();
			data.ProgUser = (char)reader.ReadByte();
			data.Link = reader.ReadInt32();
			data.status = reader.ReadBytes(4);
			return rc;
		}

		public override int getSize()
		{
			return 70;
		}

		public new class Data
		{
			[ArraySize(8)]
			public string Sorted;
			public uint Flags;
			[ArraySize(13)]
			public Byte[] Reserved = new Byte[13];
			[ArraySize(8)]
			public string Girder;
			public int GLength;
			public int NumberOf;
			[ArraySize(2)]
			public double[] Place = new double[2];
			public int Angle;
			public char ProgUser;
			public int Link;
			[ArraySize(4)]
			public byte[] status = new byte[4];
		}
		new public ZP_ElGirder.Data data = new ZP_ElGirder.Data();
	}
}
