using System.Runtime.InteropServices;

namespace PlateDraw_Pxml
{
	/// <summary>
	/// Day, month and year, 4 bytes both in a DIO record and marshalled (chars marshal as one
	/// Ansi byte).
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct ZP_Date
	{
		public char Day;
		public char Month;
		public short Year;
	}
}
