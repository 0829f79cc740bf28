/*
 * Holds small point types and the record with ID 31, which carries an index, a list of
 * two-dimensional points and a one-byte user code. POINT3D converts implicitly from Point3d and
 * from XYZ by copying the three coordinates. ZP_ElC writes and reads its fields in one fixed
 * order, so writeData and readData must change together, and the points go through the
 * writePoints2d and readPoints2d helpers.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace PlateDraw_Pxml
{
	public struct POINT3D
	{
		public double x, y, z;
		static public implicit operator POINT3D(Point3d xyz)
		{
			var point = new POINT3D();
			point.x = xyz.x;
			point.y = xyz.y;
			point.z = xyz.z;
			return point;
		}

		static public implicit operator POINT3D(Autodesk.Revit.DB.XYZ xyz)
		{
			var point = new POINT3D();
			point.x = xyz.X;
			point.y = xyz.Y;
			point.z = xyz.Z;
			return point;
		}
	}

	public class Point2d
	{
		public double x;
		public double y;
		public Point2d(double x, double y)
		{
			this.x = x;
			this.y = y;
		}

		/// <summary>
		/// Compares each axis on its own against epsilon, so (1, 2) and (1.000000005, 2) count as
		/// equal under the default of 1e-8.
		/// </summary>
		public bool almostEqual( Point2d p, double epsilon = 0.00_000_001 )
		{
			if( Math.Abs( p.x - x ) > epsilon ) return false;
			if( Math.Abs( p.y - y ) > epsilon ) return false;
			return true;
		}

		/// <summary>
		/// Index 0 is x and 1 is y; any other index breaks into the debugger, then reads 0.0 or
		/// ignores the write.
		/// </summary>
		public double this[int key]
		{
			get
			{
				switch(key)
				{
					case 0 : return x;
					case 1 : return y;
					default :
						System.Diagnostics.Debugger.Break();
						return 0.0;
				}
			}
			set
			{
				switch(key)
				{
					case 0 : x = value; break;
					case 1 : y = value; break;
					default : System.Diagnostics.Debugger.Break(); break;
				}
			}
		}
	}
	public class ZP_ElC : DIO_Interface
	{
		public new const int ID = 31;

		/// <summary>
		/// Writes part of the XML properties
		/// </summary>
		public override int writeData( BinaryWriter writer, int index, int subIndex, int iPoint, int mPoints )
		{
			// The index is written before the increment, so the caller gets back the next index.
			writer.Write(index++);
			writePoints2d(writer, data.Point, iPoint, mPoints);
			writer.Write((byte)data.ProgUser);
			return index;
		}

		/// <summary>
		/// Reads part of the XML properties
		/// </summary>
		public override bool readData(BinaryReader reader, int filledPoints)
		{
			data.Index = reader.ReadInt32();
			var rc = readPoints2d(reader, data.Point, filledPoints);
			data.ProgUser = (char)reader.ReadByte();
			return rc;
		}

		public override int getSize()
		{
			return 69;
		}

		new public class Data
		{
			public int Index;
			[ArraySize(4)]
			public List<Point2d> Point = new List<Point2d>();
			public char ProgUser;
		}
		new public ZP_ElC.Data data = new ZP_ElC.Data();
	}
}
