/*
 * Defines the layout of a girder description record for marshalling, with sequential fields, no
 * padding between them and fixed-length character arrays.
 */
using System.Runtime.InteropServices;

namespace PlateDraw_Pxml
{
	public class ZP_Girder
	{
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public class Data
		{
			public Data()
			{
				// Stores the unmanaged size of the whole layout, so adding, removing or resizing a
				// field, including inside ZP_Date, changes this value.
				RECID = Marshal.SizeOf(this);
			}
			/// <summary>
			/// Field order here is the marshalled order; moving a field shifts every offset after
			/// it.
			/// </summary>
			public int RECID;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
			public char[] Pg = new char[4];
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
			public char[] Girder = new char[8];
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 80)]
			public char[] Description = new char[80];
			public int Height;
			public int UppDia;
			public int LowDia;
			public int DiaDia;
			public double Area;
			public int RoundOff;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 25)]
			public char[] DartNr = new char[25];
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
			public char[] Cuserid = new char[16];
			public ZP_Date CDate = new ZP_Date();
			public int CTime;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
			public char[] Muserid = new char[16];
			public ZP_Date MDate = new ZP_Date();
			public int MTime;
			public char flipMode;
			public int Link;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 27)]
			public char[] RoelData = new char[27];
			public double KgM1;
			public double KgMR;
		}
		public ZP_Girder.Data data = new ZP_Girder.Data();
	}
}
