/*
 * Serializes the project record with ID 35: eight 40-character text fields, a 10-character country
 * field and four status characters, in one fixed order. Strings are written through
 * ToFixedCharArray with the same widths the reader consumes, and read back by decoding the bytes
 * with the system's default encoding and trimming them. The po, prj and drawings members are not
 * part of the record and neither method touches them.
 */
using System.IO;
using System.Collections.Generic;
using System.Text;

namespace PlateDraw_Pxml
{
	/// <summary>
	/// RecType 35
	/// </summary>
	public class ZP_Project : DIO_Interface
	{
		public new const int ID = 35;

		/// <summary>
		/// Writes part of the XML properties
		/// </summary>
		public override int writeData(BinaryWriter writer, int index, int subIndex, int iPoint, int mPoints)
		{
			// Each width here must match the byte count read in readData, or every later field is
			// read from the wrong offset.
			writer.Write(ToFixedCharArray.toFixedCharArray(data.Description0, 40));
			writer.Write(ToFixedCharArray.toFixedCharArray(data.Description1, 40));
			writer.Write(ToFixedCharArray.toFixedCharArray(data.Description2, 40));
			writer.Write(ToFixedCharArray.toFixedCharArray(data.Description3, 40));
			writer.Write(ToFixedCharArray.toFixedCharArray(data.Description4, 40));
			writer.Write(ToFixedCharArray.toFixedCharArray(data.Description5, 40));
			writer.Write(ToFixedCharArray.toFixedCharArray(data.Contract, 40));
			writer.Write(ToFixedCharArray.toFixedCharArray(data.Place, 40));
			writer.Write(ToFixedCharArray.toFixedCharArray(data.Country, 10));
			writer.Write(data.status);
			return index;
		}

		/// <summary>
		/// Reads part of the XML properties
		/// </summary>
		public override bool readData(BinaryReader reader, int filledPoints)
		{
			var rc = true;
			// Trimming drops surrounding whitespace, so a value with leading or trailing spaces is
			// not restored exactly.
			data.Description0 = Encoding.Default.GetString(reader.ReadBytes(40)).Trim();
			data.Description1 = Encoding.Default.GetString(reader.ReadBytes(40)).Trim();
			data.Description2 = Encoding.Default.GetString(reader.ReadBytes(40)).Trim();
			data.Description3 = Encoding.Default.GetString(reader.ReadBytes(40)).Trim();
			data.Description4 = Encoding.Default.GetString(reader.ReadBytes(40)).Trim();
			data.Description5 = Encoding.Default.GetString(reader.ReadBytes(40)).Trim();
			data.Contract = Encoding.Default.GetString(reader.ReadBytes(40)).Trim();
			data.Place = Encoding.Default.GetString(reader.ReadBytes(40)).Trim();
			data.Country = Encoding.Default.GetString(reader.ReadBytes(10)).Trim();
			// status is read as characters through the reader's encoding, unlike the text fields
			// above.
			data.status = reader.ReadChars(4);
			return rc;
		}

		public override int getSize()
		{
			return 334;
		}

		new public class Data
		{
			[ArraySize(40)]
			public string Description0;
			[ArraySize(40)]
			public string Description1;
			[ArraySize(40)]
			public string Description2;
			[ArraySize(40)]
			public string Description3;
			[ArraySize(40)]
			public string Description4;
			[ArraySize(40)]
			public string Description5;
			[ArraySize(40)]
			public string Contract;
			[ArraySize(40)]
			public string Place;
			[ArraySize(10)]
			public string Country;
			[ArraySize(4)]
			public char[] status = new char[4];
		}
		new public ZP_Project.Data data = new ZP_Project.Data();

		public string po;
		public string prj;
		public List<ZP_Drawing> drawings = new List<ZP_Drawing>();
	}
};
