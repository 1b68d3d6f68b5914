/*
 * Holds a three-axis coordinate as doubles with settable properties.
 */
namespace VelveNo.DDay.DataModels
{
	public class Position
	{
		public double X {
			get;
			set;
		}

		public double Y {
			get;
			set;
		}

		public double Z {
			get;
			set;
		}
	}
}
