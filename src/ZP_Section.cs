/*
 * Serializes the section record with type number 14 as a fixed 109-byte block of three fixed-width
 * names, AbsPos, Limits, Scale, Platform and the two version char pairs. readData takes the fields
 * back in exactly the order writeData emits them, so the two and getSize move together. project,
 * drawing and contour are links held next to data and are not part of the record bytes.
 */
using System.IO;
using System.Text;

namespace PlateDraw_Pxml
{
	/// <summary>
	/// Section record with type number 14, in section.dat; its contour follows as type 15.
	/// </summary>
	public class ZP_Section : DIO_Interface
	{
		public new const int ID = 14;

		/// <summary>
		/// One connection of a section to another, as GenerateDIO_ReadWrite lays it out: 18 bytes.
		/// </summary>
		public class ConSectionData
		{
			public char Side;
			public char Layer;
			[ArraySize(10)]
			public string ConSection;
			public char ConLayer;
			public int Dist;
			public char ConType;
		}

		/// <summary>
		/// Writes part of the XML properties
		/// </summary>
		public override int writeData(BinaryWriter writer, int index, int subIndex, int iPoint, int mPoints)
		{
			// Text widths 30, 10 and 8 come first, then seven doubles for AbsPos, Limits and
			// Scale, and last Platform as one byte and the two version char pairs, in the same
			// order readData uses.
			writer.Write(ToFixedCharArray.toFixedCharArray(data.Section, 30));
			writer.Write(ToFixedCharArray.toFixedCharArray(data.SetName, 10));
			writer.Write(ToFixedCharArray.toFixedCharArray(data.DrawingName, 8));
			// AbsPos and Limits are written by index, so they need at least 2 and 4 values.
			writer.Write(data.AbsPos[0]);
			writer.Write(data.AbsPos[1]);
			writer.Write(data.Limits[0]);
			writer.Write(data.Limits[1]);
			writer.Write(data.Limits[2]);
			writer.Write(data.Limits[3]);
			writer.Write(data.Scale);
			writer.Write((byte)data.Platform);
			writer.Write(data.AppVersion);
			writer.Write(data.ModuleVersion);
			// Returns the index untouched; the section record holds no index, unlike its contour
			// record ZP_SectC.
			return index;
		}

		/// <summary>
		/// Reads part of the XML properties
		/// </summary>
		public override bool readData(BinaryReader reader, int filledPoints)
		{
			var rc = true;
			// Each text field is decoded from its fixed width with the default code page and
			// trimmed of surrounding white space.
			data.Section = Encoding.Default.GetString(reader.ReadBytes(30)).Trim();
			data.SetName = Encoding.Default.GetString(reader.ReadBytes(10)).Trim();
			data.DrawingName = Encoding.Default.GetString(reader.ReadBytes(8)).Trim();
			data.AbsPos[0] = reader.ReadDouble();
			data.AbsPos[1] = reader.ReadDouble();
			data.Limits[0] = reader.ReadDouble();
			data.Limits[1] = reader.ReadDouble();
			data.Limits[2] = reader.ReadDouble();
			data.Limits[3] = reader.ReadDouble();
			data.Scale = reader.ReadDouble();
			data.Platform = (char)reader.ReadByte();
			data.AppVersion = reader.ReadChars(2);
			data.ModuleVersion = reader.ReadChars(2);
			return rc;
		}

		/// <summary>
		/// 30 + 10 + 8 + 2 * 8 + 4 * 8 + 8 + 1 + 2 + 2 = 109.
		/// </summary>
		public override int getSize()
		{
			return 109;
		}

		new public class Data
		{
			[ArraySize(30)]
			public string Section;
			[ArraySize(10)]
			public string SetName;
			[ArraySize(8)]
			public string DrawingName;
			[ArraySize(2)]
			public double[] AbsPos = new double[2];
			[ArraySize(4)]
			public double[] Limits = new double[4];
			public double Scale;
			public char Platform;
			[ArraySize(2)]
			public char[] AppVersion = new char[2];
			[ArraySize(2)]
			public char[] ModuleVersion = new char[2];
		}
		new public ZP_Section.Data data = new ZP_Section.Data();

		public ZP_Project project;
		public ZP_Drawing drawing;
		/// <summary>
		/// The contour is its own type 15 record and is not counted in the 109 bytes.
		/// </summary>
		public ZP_SectC contour;
	}
}
