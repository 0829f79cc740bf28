using System.Runtime.InteropServices;

namespace PlateDraw_Pxml
{
	/// <summary>
	/// Fixed text of 8 characters inside BT_Vars; converts to and from string.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
	public struct S8
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
		public string value;
		public static implicit operator string(S8 source)
		{
			return source.value;
		}
		public static implicit operator S8(string source)
		{
			return new S8 { value = source };
		}
		public byte[] toFixedByteArray(int len)
		{
			return ToFixedByteArray.toFixedByteArray(value, len);
		}
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
	public struct S10
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
		public string value;
		public static implicit operator string(S10 source)
		{
			return source.value;
		}
		public static implicit operator S10(string source)
		{
			return new S10 { value = source };
		}
		public byte[] toFixedByteArray(int len)
		{
			return ToFixedByteArray.toFixedByteArray(value, len);
		}
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
	public struct S20
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
		public string value;
		public static implicit operator string(S20 source)
		{
			return source.value;
		}
		public static implicit operator S20(string source)
		{
			return new S20 { value = source };
		}
		public byte[] toFixedByteArray(int len)
		{
			return ToFixedByteArray.toFixedByteArray(value, len);
		}
	}

	/// <summary>
	/// One set of variables. The field order is the byte layout of a vars record (885 bytes, the
	/// fields of BT_Vars_IO after its RECID and dummy), with the per-layer values as arrays of 5.
	/// The arrays are null in a bare BT_Vars; ZP_Vars creates them.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Pack = 1)]
	public struct BT_Vars
	{
		[ArraySize(4)]
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
		public string Bureau;
		[ArraySize(10)]
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
		public string SetName;
		public int Index;
		[ArraySize(50)]
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
		public string Description;
		[ArraySize(10)]
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
		public string ToeslagMateriaal;
		[ArraySize(5)]
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
		public byte[] Mk1;
		[ArraySize(5)]
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
		public byte[] Mk2;
		[ArraySize(5)]
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
		public byte[] Mk3;
		[ArraySize(5)]
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
		public byte[] MkReserve;
		[ArraySize(10)]
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 10)]
		public string SubOfSet;
		[ArraySize(4)]
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
		public string Pg;
		public int MilTop;
		public int MilBottom;
		public int MilAround;
		[ArraySize(5)]
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
		public int[] Distance;
		[ArraySize(5)]
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
		public int[] Thickness;
		[ArraySize(5)]
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
		public double[] Wcf;
		[ArraySize(5)]
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
		public double[] CWeight;
		public int StdWidth;
		[ArraySize(32)]
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
		public string Iso;
		public int CC1;
		public int CC2;
		public int CC3;
		public int StartStress;
		[ArraySize(8)]
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
		public string PreStress;
		[ArraySize(2)]
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 2)]
		public string ReinfCode;
		public int StekLeft;
		public int StekRight;
		public int Groved;
		public char FixedSide;
		public int Location;
		[ArraySize(8)]
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
		public string Mesh;
		[ArraySize(5)]
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
		public int[] GirderHgt;
		[ArraySize(5, 8)]
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
		public S8[] Girder;
		[ArraySize(5, 20)]
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
		public S20[] GirderSystem;
		[ArraySize(5, 10)]
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
		public S10[] Quality;
		[ArraySize(16)]
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
		public string ProductCode;
		public short CCB;
		public short CCT;
		public short CCL;
		public short CCR;
		public char Reserved;
		[ArraySize(16)]
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public char[] Cuserid;
		public ZP_Date CDate;
		public int CTime;
		[ArraySize(16)]
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public char[] Muserid;
		public ZP_Date MDate;
		public int MTime;
		[ArraySize(5, 8)]
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
		public S8[] LMesh;
		[ArraySize(5, 10)]
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
		public S10[] CQual;
		[ArraySize(5)]
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
		public int[] HWapS;
		[ArraySize(5)]
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
		public int[] VWapP;
		[ArraySize(5)]
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
		public int[] VWapS;
		[ArraySize(5)]
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
		public int[] VerkortHWap;
		[ArraySize(5)]
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
		public int[] VerkortVWap;
		[ArraySize(5)]
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
		public int[] HDiam;
		[ArraySize(5)]
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
		public int[] VDiam;
		[ArraySize(8)]
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
		public string ElmType;
		public char GirderReinf;
		[ArraySize(32)]
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
		public char[] RoelData;
	}
}
