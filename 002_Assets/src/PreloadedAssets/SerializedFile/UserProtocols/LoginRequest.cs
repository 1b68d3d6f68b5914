using System;

// Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null
namespace VelveNo.DDay.DataModels
{
	// LoginRequest
	public class LoginRequest
	{
		// Fields
		public string DataId;
		public string NickName;
	}
}
