using System;
using System.IO;
using System.Collections.Generic;

namespace PlateDraw_Pxml
{
	/// <summary>
	/// Base of the DIO records. Dio.IO writes and reads every record through these members; each
	/// record hides ID, Data, data and props with its own.
	/// </summary>
	public abstract class DIO_Interface
	{
		public const int ID = 0;

		public class Data
		{
		}
		public Data data;
		public object props;

		/// <summary>
		/// Writes one slot and returns the index for the next one.
		/// </summary>
		public abstract int writeData(BinaryWriter writer, int index, int subIndex, int iPoint, int mPoints);

		/// <summary>
		/// Reads one slot; false means the following slot continues this object.
		/// </summary>
		public abstract bool readData(BinaryReader reader, int filledPoints);

		/// <summary>
		/// Bytes one slot takes; equal to what writeData writes.
		/// </summary>
		public abstract int getSize();

		public virtual int getNumberOfPoints() { return 0; }

		/// <summary>
		/// Writes the points of a two-dimensional contour slot: points iPoint onward, at most 4, and
		/// zero pairs for the rest, so that the slot keeps its size.
		/// </summary>
		protected static void writePoints2d(BinaryWriter writer, List<Point2d> points, int iPoint, int mPoints)
		{
			var pointsToWrite = Math.Min(mPoints - iPoint, 4);
			var emptyPoints = 4 - pointsToWrite;
			for (var i = 0; i < pointsToWrite; ++i)
			{
				writer.Write(points[iPoint][0]);
				writer.Write(points[iPoint][1]);
				iPoint++;
			}
			for (var i = 0; i < emptyPoints; ++i)
			{
				writer.Write(0.0);
				writer.Write(0.0);
			}
		}

		/// <summary>
		/// Reads the points of a two-dimensional contour slot. filledPoints is the total the caller
		/// expects; the points already held decide how many this slot still supplies. True once the
		/// expected total is reached; the padding pairs are still consumed afterwards.
		/// </summary>
		protected static bool readPoints2d(BinaryReader reader, List<Point2d> points, int filledPoints)
		{
			var index = points.Count;
			var readPoints = Math.Min(filledPoints - index, 4);
			for (var i = 0; i < readPoints; ++i)
			{
				points.Add(new Point2d(reader.ReadDouble(), reader.ReadDouble()));
			}
			index += readPoints;
			for (var i = 0; i < 4 - readPoints; ++i)
			{
				reader.ReadDouble();
				reader.ReadDouble();
			}
			return index == filledPoints;
		}
	}

	/// <summary>
	/// Fixed width of a text or array field: len1 characters or items, or len1 items of len2
	/// characters.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class ArraySize : Attribute
	{
		public int len1;
		public int len2;
		public ArraySize(int len1)
		{
			this.len1 = len1;
		}
		public ArraySize(int len1, int len2)
		{
			this.len1 = len1;
			this.len2 = len2;
		}
	}

	/// <summary>
	/// Marks the field that holds the point count of the record itself.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class PointCountStruct : Attribute
	{
	}

	/// <summary>
	/// Marks the point count that applies when the caller passes -1.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class PointCountCombined : Attribute
	{
	}
}
