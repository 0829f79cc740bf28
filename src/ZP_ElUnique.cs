/*
 * Serializes the element unique record with type number 19 as a fixed 151-byte block: four text
 * fields, Platform and two version char pairs, then twelve doubles for Rot, Pos and PickCube.
 * readData mirrors writeData field for field, so both methods and getSize change together. The el
 * array and the drawing and section references sit beside data and are not part of the bytes
 * either method handles.
 */
using System.IO;
using System.Text;

namespace PlateDraw_Pxml
{
	/// <summary>
	/// Element unique record with type number 19: where one element is placed. el holds the
	/// element of each layer, 'A' in slot 0 to 'E' in slot 4.
	/// </summary>
	public class ZP_ElUnique : DIO_Interface
	{
		public new const int ID = 19;

		/// <summary>
		/// Writes part of the XML properties
		/// </summary>
		public override int writeData(BinaryWriter writer, int index, int subIndex, int iPoint, int mPoints)
		{
			// Texts at widths 8, 8, 4 and 30 come first, then Platform as one byte and the two
			// 2-char versions: 55 bytes before the doubles begin.
			writer.Write(ToFixedCharArray.toFixedCharArray(data.ElUnique, 8));
			writer.Write(ToFixedCharArray.toFixedCharArray(data.ElmDef, 8));
			writer.Write(ToFixedCharArray.toFixedCharArray(data.Pg, 4));
			writer.Write(ToFixedCharArray.toFixedCharArray(data.Section, 30));
			writer.Write((byte)data.Platform);
			writer.Write(data.AppVersion);
			writer.Write(data.ModuleVersion);
			// Twelve doubles of 8 bytes follow, Rot then Pos then PickCube, each written by index,
			// so the arrays must hold at least 3, 3 and 6 values.
			writer.Write(data.Rot[0]);
			writer.Write(data.Rot[1]);
			writer.Write(data.Rot[2]);
			writer.Write(data.Pos[0]);
			writer.Write(data.Pos[1]);
			writer.Write(data.Pos[2]);
			writer.Write(data.PickCube[0]);
			writer.Write(data.PickCube[1]);
			writer.Write(data.PickCube[2]);
			writer.Write(data.PickCube[3]);
			writer.Write(data.PickCube[4]);
			writer.Write(data.PickCube[5]);
			// Returns index unchanged, since this record stores no index.
			return index;
		}

		/// <summary>
		/// Reads part of the XML properties
		/// </summary>
		public override bool readData(BinaryReader reader, int filledPoints)
		{
			var rc = true;
			// Strings are decoded with the default code page and trimmed, while the arrays made by
			// the Data initializers are filled in place below.
			data.ElUnique = Encoding.Default.GetString(reader.ReadBytes(8)).Trim();
			data.ElmDef = Encoding.Default.GetString(reader.ReadBytes(8)).Trim();
			data.Pg = Encoding.Default.GetString(reader.ReadBytes(4)).Trim();
			data.Section = Encoding.Default.GetString(reader.ReadBytes(30)).Trim();
			data.Platform = (char)reader.ReadByte();
			// ReadChars(2) replaces each version array with a new one decoded by the reader's
			// encoding.
			data.AppVersion = reader.ReadChars(2);
			data.ModuleVersion = reader.ReadChars(2);
			data.Rot[0] = reader.ReadDouble();
			data.Rot[1] = reader.ReadDouble();
			data.Rot[2] = reader.ReadDouble();
			data.Pos[0] = reader.ReadDouble();
			data.Pos[1] = reader.ReadDouble();
			data.Pos[2] = reader.ReadDouble();
			data.PickCube[0] = reader.ReadDouble();
			data.PickCube[1] = reader.ReadDouble();
			data.PickCube[2] = reader.ReadDouble();
			data.PickCube[3] = reader.ReadDouble();
			data.PickCube[4] = reader.ReadDouble();
			data.PickCube[5] = reader.ReadDouble();
			return rc;
		}

		/// <summary>
		/// 8 + 8 + 4 + 30 + 1 + 2 + 2 + 12 * 8 = 151.
		/// </summary>
		public override int getSize()
		{
			return 151;
		}

		new public class Data
		{
			[ArraySize(8)]
			public string ElUnique;
			[ArraySize(8)]
			public string ElmDef;
			[ArraySize(4)]
			public string Pg;
			[ArraySize(30)]
			public string Section;
			public char Platform;
			[ArraySize(2)]
			public char[] AppVersion = new char[2];
			[ArraySize(2)]
			public char[] ModuleVersion = new char[2];
			[ArraySize(3)]
			public double[] Rot = new double[3];
			[ArraySize(3)]
			public double[] Pos = new double[3];
			[ArraySize(6)]
			public double[] PickCube = new double[6];
		}
		new public ZP_ElUnique.Data data = new ZP_ElUnique.Data();

		public ZP_El[] el = new ZP_El[5];
		public ZP_Drawing drawing;
		public ZP_Section section;
	}
}
