using System;
using System.IO;
using System.Collections.Generic;

namespace PlateDraw_Pxml
{
	/// <summary>
	/// Section contour record with type number 15, holding up to 4 two-dimensional points per
	/// slot; longer contours take several slots.
	/// </summary>
	public class ZP_SectC : DIO_Interface
	{
		public new const int ID = 15;

		/// <summary>
		/// Writes part of the XML properties
		/// </summary>
		public override int writeData(BinaryWriter writer, int index, int subIndex, int iPoint, int mPoints)
		{
			writer.Write(index++);
			writePoints2d(writer, data.Point, iPoint, mPoints);
			return index;
		}

		/// <summary>
		/// Reads part of the XML properties
		/// </summary>
		public override bool readData(BinaryReader reader, int filledPoints)
		{
			data.Index = reader.ReadInt32();
			return readPoints2d(reader, data.Point, filledPoints);
		}

		public override int getSize()
		{
			return 68;
		}

		new public class Data
		{
			public int Index;
			[ArraySize(4)]
			public List<Point2d> Point = new List<Point2d>();
		}
		new public ZP_SectC.Data data = new ZP_SectC.Data();
	}
}
