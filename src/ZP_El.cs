/*
 * Serializes the element record with type number 22 as a fixed 110-byte block. writeData emits the
 * fields of data in a set order and readData consumes them in that same order, so the two methods
 * and getSize must change together. Text fields are written through ToFixedCharArray at a fixed
 * width and trimmed of white space on read. The lists and references after data hold the blocks
 * that follow the record in the file; neither method reads or writes them.
 */
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace PlateDraw_Pxml
{
	/// <summary>
	/// Element record with type number 22, the first block of an element file; the contour, vars,
	/// materials, cut-outs, girders and rods follow it as their own blocks.
	/// </summary>
	public class ZP_El : DIO_Interface
	{
		public new const int ID = 22;

		/// <summary>
		/// Writes part of the XML properties
		/// </summary>
		public override int writeData(BinaryWriter writer, int index, int subIndex, int iPoint, int mPoints)
		{
			// The order of these writes is the byte layout: texts at widths 8, 4, 8, 10 and 30
			// with Layer between them, Platform as one byte, two 2-char versions, six ints, two
			// doubles and nPoint last.
			writer.Write(ToFixedCharArray.toFixedCharArray(data.ElmDef, 8));
			writer.Write((byte)data.Layer);
			writer.Write(ToFixedCharArray.toFixedCharArray(data.Pg, 4));
			writer.Write(ToFixedCharArray.toFixedCharArray(data.DwgName, 8));
			writer.Write(ToFixedCharArray.toFixedCharArray(data.SetName, 10));
			writer.Write(ToFixedCharArray.toFixedCharArray(data.Section, 30));
			writer.Write((byte)data.Platform);
			// The versions go out as chars through the writer's encoding and come back through
			// ReadChars(2), so both sides need the same encoding for the 2-byte widths to hold.
			writer.Write(data.AppVersion);
			writer.Write(data.ModuleVersion);
			writer.Write(data.LayLength);
			writer.Write(data.ELLength);
			writer.Write(data.LayWidth);
			writer.Write(data.ELWidth);
			writer.Write(data.LayThickness);
			writer.Write(data.ElThickness);
			writer.Write(data.LayArea);
			writer.Write(data.ElArea);
			writer.Write(data.nPoint);
			// The index is returned as passed in; unlike ZP_Vars and ZP_SectC this record does not
			// store it.
			return index;
		}

		/// <summary>
		/// Reads part of the XML properties
		/// </summary>
		public override bool readData(BinaryReader reader, int filledPoints)
		{
			// rc is not changed below, so a bad read shows only as an exception from the reader.
			var rc = true;
			// Decoded with the system default code page and trimmed of surrounding white space,
			// the reverse of the fixed-width write.
			data.ElmDef = Encoding.Default.GetString(reader.ReadBytes(8)).Trim();
			data.Layer = (char)reader.ReadByte();
			data.Pg = Encoding.Default.GetString(reader.ReadBytes(4)).Trim();
			data.DwgName = Encoding.Default.GetString(reader.ReadBytes(8)).Trim();
			data.SetName = Encoding.Default.GetString(reader.ReadBytes(10)).Trim();
			data.Section = Encoding.Default.GetString(reader.ReadBytes(30)).Trim();
			data.Platform = (char)reader.ReadByte();
			data.AppVersion = reader.ReadChars(2);
			data.ModuleVersion = reader.ReadChars(2);
			data.LayLength = reader.ReadInt32();
			data.ELLength = reader.ReadInt32();
			data.LayWidth = reader.ReadInt32();
			data.ELWidth = reader.ReadInt32();
			data.LayThickness = reader.ReadInt32();
			data.ElThickness = reader.ReadInt32();
			data.LayArea = reader.ReadDouble();
			data.ElArea = reader.ReadDouble();
			data.nPoint = reader.ReadInt32();
			return rc;
		}

		/// <summary>
		/// 8 + 1 + 4 + 8 + 10 + 30 + 1 + 2 + 2 + 6 * 4 + 2 * 8 + 4 = 110.
		/// </summary>
		public override int getSize()
		{
			return 110;
		}

		new public class Data
		{
			[ArraySize(8)]
			public string ElmDef;
			public char Layer;
			[ArraySize(4)]
			public string Pg;
			[ArraySize(8)]
			public string DwgName;
			[ArraySize(10)]
			public string SetName;
			[ArraySize(30)]
			public string Section;
			public char Platform;
			[ArraySize(2)]
			public char[] AppVersion = new char[2];
			[ArraySize(2)]
			public char[] ModuleVersion = new char[2];
			public int LayLength;
			public int ELLength;
			public int LayWidth;
			public int ELWidth;
			public int LayThickness;
			public int ElThickness;
			public double LayArea;
			public double ElArea;
			public int nPoint;
		}
		/// <summary>
		/// Hides the base data field, so code that holds this object as a DIO_Interface reaches the
		/// base field, not this one.
		/// </summary>
		new public ZP_El.Data data = new ZP_El.Data();

		/// <summary>
		/// The blocks that follow the element record in its file; none of them is part of the
		/// record itself.
		/// </summary>
		public List<ZP_ElMat> Materialen = new List<ZP_ElMat>();
		public List<ZP_ElRod> ProdWap = new List<ZP_ElRod>();
		public List<ZP_ElCutout> Cutouts = new List<ZP_ElCutout>();
		public List<ZP_ElGirder> Tralies = new List<ZP_ElGirder>();
		public ZP_ElC contour;
		public ZP_Vars vars;
		public ZP_Section section;
		public ZP_Drawing drawing;
	}
}
