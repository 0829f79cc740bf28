using System.IO;
using System.Text;

namespace PlateDraw_Pxml
{
	/// <summary>
	/// Insert material record with type number 23: one placed material of an element.
	/// </summary>
	public class ZP_ElMat : DIO_Interface
	{
		public new const int ID = 23;

		/// <summary>
		/// Writes part of the XML properties
		/// </summary>
		public override int writeData(BinaryWriter writer, int index, int subIndex, int iPoint, int mPoints)
		{
			writer.Write(data.Xlength);
			writer.Write(data.Ylength);
			writer.Write(data.Zlength);
			writer.Write(data.Pos[0]);
			writer.Write(data.Pos[1]);
			writer.Write(data.Pos[2]);
			writer.Write(data.Angle);
			writer.Write(ToFixedCharArray.toFixedCharArray(data.MatDef, 8));
			return index;
		}

		/// <summary>
		/// Reads part of the XML properties
		/// </summary>
		public override bool readData(BinaryReader reader, int filledPoints)
		{
			var rc = true;
			data.Xlength = reader.ReadInt32();
			data.Ylength = reader.ReadInt32();
			data.Zlength = reader.ReadInt32();
			data.Pos[0] = reader.ReadDouble();
			data.Pos[1] = reader.ReadDouble();
			data.Pos[2] = reader.ReadDouble();
			data.Angle = reader.ReadDouble();
			data.MatDef = Encoding.Default.GetString(reader.ReadBytes(8)).Trim();
			return rc;
		}

		/// <summary>
		/// 3 * 4 + 3 * 8 + 8 + 8 = 52.
		/// </summary>
		public override int getSize()
		{
			return 52;
		}

		new public class Data
		{
			public int Xlength;
			public int Ylength;
			public int Zlength;
			[ArraySize(3)]
			public double[] Pos = new double[3];
			public double Angle;
			[ArraySize(8)]
			public string MatDef;
		}
		new public ZP_ElMat.Data data = new ZP_ElMat.Data();
	}
}
