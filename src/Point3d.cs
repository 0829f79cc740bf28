namespace PlateDraw_Pxml
{
	public class Point3d
	{
		public double x;
		public double y;
		public double z;
		public Point3d(double x, double y, double z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		/// <summary>
		/// Index 0, 1 and 2 give x, y and z; any other index breaks into an attached debugger and
		/// reads as 0 or writes nothing.
		/// </summary>
		public double this[int key]
		{
			get
			{
				switch(key)
				{
					case 0 : return x;
					case 1 : return y;
					case 2 : return z;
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
					case 2 : z = value; break;
					default : System.Diagnostics.Debugger.Break(); break;
				}
			}
		}
	}
}
