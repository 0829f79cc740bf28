using System.Runtime.InteropServices;

namespace PlateDraw_Pxml
{
	/// <summary>
	/// Definition of one mesh, as the native library fills it; Lengte 0 means not found.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public class ZP_NetDef
	{
		public int Lengte;
	}
}
