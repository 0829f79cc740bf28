using System;
using System.IO;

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
