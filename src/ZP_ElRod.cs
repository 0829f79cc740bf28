/*
 * Serializes the rod element record with ID 27, which holds header fields, a point list spread
 * over ten-slot records, and trailing fields. writeData emits one record covering the slice of
 * points starting at iPoint and pads the unused slots with zeros; readData appends one record's
 * points to data.Point and returns true only once nPoint points have been collected. A rod with
 * more than ten points therefore takes several consecutive records, and both methods must keep the
 * same field order and widths.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace PlateDraw_Pxml
{
	public class ZP_ElRod : DIO_Interface
	{
		public new const int ID = 27;
		/// <summary>
		/// Reports the count stored in the record, not the number of points currently in the list.
		/// </summary>
		public override int getNumberOfPoints() { return data.nPoint; }

		/// <summary>
		/// Writes part of the XML properties
		/// </summary>
		public override int writeData(BinaryWriter writer, int index, int subIndex, int iPoint, int mPoints)
		{
			writer.Write(data.Group);
			writer.Write(data.Base);
			writer.Write(data.Mode);
			writer.Write(data.CentreX);
			writer.Write(data.CentreY);
			writer.Write(data.Pt);
			// Char fields are narrowed to one byte here and widened back on read, so only
			// character codes up to 255 survive.
			writer.Write((byte)data.ElRType);
			writer.Write(data.Flag);
			writer.Write(data.DartNr);
			writer.Write(data.Dia);
			writer.Write((byte)data.Type);
			writer.Write(data.nPoint);
			// For nPoint 23 the caller writes three records with iPoint 0, 10 and 20; the last
			// writes points 20 to 22 and seven zero slots.
			var pointsToWrite = Math.Min(mPoints - iPoint, 10);
			var emptyPoints = 10 - pointsToWrite;
			for (var i = 0; i < pointsToWrite; ++i)
			{
				writer.Write(data.Point[iPoint][0]);
				writer.Write(data.Point[iPoint][1]);
				writer.Write(data.Point[iPoint][2]);
				iPoint++;
			}
			for (var i = 0; i < emptyPoints; ++i)
			{
				writer.Write(0.0);
				writer.Write(0.0);
				writer.Write(0.0);
				iPoint++;
			}
			writer.Write(data.Level);
			writer.Write(data.GStatus);
			writer.Write((byte)data.ProgUser);
			writer.Write(data.status);
			writer.Write(data.Aantal);
			writer.Write(data.Hoh[0]);
			writer.Write(data.Hoh[1]);
			writer.Write(data.Hoh[2]);
			writer.Write(data.complexShapeIndex);
			writer.Write(data.complexShapeGUID);
			return index;
		}

		/// <summary>
		/// Reads part of the XML properties
		/// </summary>
		public override bool readData( BinaryReader reader, int filledPoints )
		{
			var index = -1;
			var rc = true;
			data.Group = reader.ReadInt32();
			data.Base = reader.ReadInt32();
			data.Mode = reader.ReadInt32();
			data.CentreX = reader.ReadInt16();
			data.CentreY = reader.ReadInt16();
			data.Pt = reader.ReadInt16();
			data.ElRType = (char)reader.ReadByte();
			data.Flag = reader.ReadByte();
			data.DartNr = reader.ReadBytes(5);
			data.Dia = reader.ReadInt32();
			data.Type = (char)reader.ReadByte();
			data.nPoint = reader.ReadInt32();
			// The filledPoints argument is overwritten, so the expected count always comes from
			// this record's nPoint.
			filledPoints = data.nPoint;
			index = data.Point.Count;
			var readPoints = Math.Min(filledPoints - index, 10);
			for (var i = 0; i < readPoints; ++i)
			{
				data.Point.Add( new Point3d( reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble() ));
			}
			index += readPoints;
			rc = index == filledPoints;
			// Unused slots are skipped so the trailing fields start at the same offset in every
			// record.
			for (var i = 0; i < 10 - readPoints; ++i)
			{
				reader.ReadDouble();
				reader.ReadDouble();
				reader.ReadDouble();
			}
			data.Level = reader.ReadInt32();
			data.GStatus = reader.ReadInt32();
			data.ProgUser = (char)reader.ReadByte();
			data.status = reader.ReadChars(4);
			data.Aantal = reader.ReadInt32();
			data.Hoh[0] = reader.ReadDouble();
			data.Hoh[1] = reader.ReadDouble();
			data.Hoh[2] = reader.ReadDouble();
			data.complexShapeIndex = reader.ReadInt32();
			data.complexShapeGUID = reader.ReadBytes(16);
			return rc;
		}

		public override int getSize()
		{
			return 335;
		}

		new public class Data
		{
			public int Group;
			public int Base;
			public int Mode;
			public Int16 CentreX;
			public Int16 CentreY;
			public Int16 Pt;
			public char ElRType;
			public byte Flag;
			[ArraySize(5)]
			public byte[] DartNr = new byte[5];
			public int Dia;
			public char Type;
			[PointCountStruct]
			public int nPoint;
			[ArraySize(10)]
			public List<Point3d> Point = new List<Point3d>();
			public int Level;
			public int GStatus;
			public char ProgUser;
			[ArraySize(4)]
			public char[] status = new char[4];
			public int Aantal;
			[ArraySize(3)]
			public double[] Hoh = new double[3];
			public int complexShapeIndex;
			[ArraySize(16)]
			public byte[] complexShapeGUID = new byte[16];
		}
		new public ZP_ElRod.Data data = new ZP_ElRod.Data();
	}
}
