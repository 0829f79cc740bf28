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
			var pointsToWrite = Math.Min(mPoints - iPoint, 4);
			var emptyPoints = 4 - pointsToWrite;
			for (var i = 0; i < pointsToWrite; ++i)
			{
				writer.Write(data.Point[iPoint][0]);
				writer.Write(data.Point[iPoint][1]);
				iPoint++;
			}
			for (var i = 0; i < emptyPoints; ++i)
			{
				writer.Write(0.0);
				writer.Write(0.0);
				iPoint++;
			}
			return index;
		}

		/// <summary>
		/// Reads part of the XML properties
		/// </summary>
		public override bool readData(BinaryReader reader, int filledPoints)
		{
			var index = -1;
			var rc = true;
			data.Index = reader.ReadInt32();
			index = data.Point.Count;
			var readPoints = Math.Min(filledPoints - index, 4);
			for (var i = 0; i < readPoints; ++i)
			{
				data.Point.Add(new Point2d(reader.ReadDouble(), reader.ReadDouble()));
			}
			index += readPoints;
			rc = index == filledPoints;
			for (var i = 0; i < 4 - readPoints; ++i)
			{
				reader.ReadDouble();
				reader.ReadDouble();
			}
			return rc;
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
