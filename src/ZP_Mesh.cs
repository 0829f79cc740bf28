using System.Runtime.InteropServices;

namespace PlateDraw_Pxml
{
	/// <summary>
	/// Properties of one mesh type, as the native library fills them.
	/// </summary>
	public class ZP_Mesh
	{
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public class Data
		{
		}
		public ZP_Mesh.Data data = new ZP_Mesh.Data();
		/// <summary>
		/// Empty for a mesh that was not found.
		/// </summary>
		public string mesh = "";
	}
}
