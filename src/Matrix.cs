namespace PlateDraw_Pxml
{
	/// <summary>
	/// Rows of an affine transform: rotation in columns 0 to 2, translation in column 3.
	/// </summary>
	public class Matrix
	{
		public double[,] m = new double[4, 4];
	}
}
