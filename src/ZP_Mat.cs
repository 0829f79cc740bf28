/*
 * Holds one insert material: Data is a packed sequential class whose fields map byte for byte onto
 * a native layout, and blockName sits beside it outside that layout.
 */
using System.Runtime.InteropServices;

namespace PlateDraw_Pxml
{
	/// <summary>
	/// Properties of one insert material, read from the settings or the native library.
	/// </summary>
	public class ZP_Mat
	{
		/// <summary>
		/// Pack = 1 removes padding and the default Ansi char set makes each char one byte, so
		/// field order, the SizeConst lengths and the int and double sizes fix every offset.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public class Data
		{
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
			public char[] Mat = new char[8];
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 80)]
			public char[] Description = new char[80];
			public int Type;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
			public char[] Pg = new char[4];
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
			public char[] Method = new char[20];
			public int Use;
			public int ReScale;
			public int Devide;
			public int MinX;
			public int MinY;
			public int MinZ;
			public int PosX;
			public int PosY;
			public int PosZ;
			public int G_Dist;
			public int C_Dist;
			public int E_Dist;
			public int S_Dist;
			public int Z_Dist;
			public double ReinfWeight;
			public char ontspiegelMode;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 25)]
			public char[] DartNr = new char[25];
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
			public char[] BlockName = new char[32];
		}
		public ZP_Mat.Data data = new ZP_Mat.Data();
		/// <summary>
		/// Empty for a material that was not found.
		/// </summary>
		public string blockName = "";
	}
}
