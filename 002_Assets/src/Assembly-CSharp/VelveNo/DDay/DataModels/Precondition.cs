/*
 * Names a string-to-int dictionary type with no members of its own.
 */
using System.Collections.Generic;

namespace VelveNo.DDay.DataModels
{
	public class Precondition : Dictionary<string, int>
	{
	}
}
