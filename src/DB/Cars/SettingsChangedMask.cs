/*
 * Flags for changed car settings; everythings has every bit set.
 */
using System;

namespace DB.Cars
{
	[Flags]
	public enum SettingsChangedMask
	{
		suspension = 1 << 0,
		everythings = ~0
	}
}
