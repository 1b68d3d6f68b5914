/*
 * Adds life, an Ops resource expression and a maximum output to the shared class settings for
 * billets.
 */
using System;

// Assembly-CSharp, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null
namespace VelveNo.DDay.DataModels
{
	// BilletSetting
	public class BilletSetting : ClassSetting, ILife, IResourceProvider
	{
		// Properties
		public int Life {get;set;}
		public ResourceExpress Ops {get;set;}
		public ResourceExpress MaxOutput {get;set;}
	}
}
