/*
 * A [Flags] bit mask of changed parameters whose only flag is suspension, bit 0 with value 1.
 */
using System;

namespace DB.Progress
{
	[Flags]
	public enum ParamsChangedMask
	{
		suspension = 1 << 0
	}
}
