using System;

// Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null
namespace VelveNo.DDay.DataModels
{
	public class ExchangeFactor
	{
		// Fields
		public double A;
		public double B;
		public double C;
	}
}
