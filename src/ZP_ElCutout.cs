/*
 * Serializes the cutout record with ID 24, whose points are spread over records of eight slots
 * each. writeData emits one record for the slice starting at iPoint and pads unused slots with
 * zeros. readData appends one record's points to data.Points and returns false until the expected
 * count is collected, so a longer list needs one call per record in the same field order.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace PlateDraw_Pxml
{
	public class ZP_ElCutout : DIO_Interface
	{
		public new const int ID = 24;

		/// <summary>
		/// Writes part of the XML properties
		/// </summary>
		public override int writeData(BinaryWriter writer, int index, int subIndex, int iPoint, int mPoints)
		{
			writer.Write(index++);
			writer.Write(subIndex);
			writer.Write(data.DartNr);
			writer.Write(data.Sorted);
			writer.Write(data.Zlength);
			writer.Write(data.nPoints);
			// For mPoints 11 and iPoint 8 this writes points 8 to 10, then five zero-filled slots.
			var pointsToWrite = Math.Min(mPoints - iPoint, 8);
			var emptyPoints = 8 - pointsToWrite;
			for (var i = 0; i < pointsToWrite; ++i)
			{
				writer.Write(data.Points[iPoint][0]);
				writer.Write(data.Points[iPoint][1]);
				writer.Write(data.Points[iPoint][2]);
				iPoint++;
			}
			for (var i = 0; i < emptyPoints; ++i)
			{
				writer.Write(0.0);
				writer.Write(0.0);
				writer.Write(0.0);
				iPoint++;
			}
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
			var index = -1;
			var rc = true;
			data.Index = reader.ReadInt32();
			data.SubIndex = reader.ReadInt32();
			data.DartNr = reader.ReadChars( 25 );
			data.Sorted =reader.ReadChars(8);
			data.Zlength = reader.ReadInt32();
			data.nPoints = reader.ReadInt32();
			// A value of -1 means the count stored in this record decides how many points are
			// expected.
			if (filledPoints == -1)
			{
				filledPoints = data.nPoints;
			}
			index = data.Points.Count;
			// Points read by earlier records are kept: with nPoints 11, the first record reads 8
			// and returns false, the second reads 3 and returns true.
			var readPoints = Math.Min(filledPoints - index, 8);
			for (var i = 0; i < readPoints; ++i)
			{
				data.Points.Add(new Point3d(reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble()));
			}
			index += readPoints;
			rc = index == filledPoints;
			// The remaining slots are still consumed so the trailing fields are read from the
			// right offset.
			for (var i = 0; i < 8 - readPoints; ++i)
			{
				reader.ReadDouble();
				reader.ReadDouble();
				reader.ReadDouble();
			}
			data.ProgUser = (char)reader.ReadByte();
			data.Link = reader.ReadInt32();
			data.status = reader.ReadChars(4);
			return rc;
		}

		public override int getSize()
		{
			return 250;
		}

		new public class Data
		{
			public int Index;
			public int SubIndex;
			[ArraySize(25)]
			public char[] DartNr = new char[25];
			[ArraySize(8)]
			public char[] Sorted = new char[8];
			public int Zlength;
			[PointCountCombined]
			public int nPoints;
			[ArraySize(8)]
			public List<Point3d> Points = new List<Point3d>();
			public char ProgUser;
			public int Link;
			[ArraySize(4)]
			public char[] status = new char[4];
		}
		new public ZP_ElCutout.Data data = new ZP_ElCutout.Data();
	}
}
