/*
 * Flags in which IgnoreAndPopulate is 3, the OR of Ignore (1) and Populate (2).
 */
using System;

namespace Newtonsoft.Json
{
	[Flags()]
	public enum DefaultValueHandling
	{
		Include = 0,
		Ignore = 1,
		Populate = 2,
		IgnoreAndPopulate = 3
	}
}
