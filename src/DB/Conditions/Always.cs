/*
 * A condition that always passes; it is chosen for the "always" type or when no type is given.
 */
using System;
using LanteTra.Common;

namespace DB.Conditions
{
	public class Always : Condition
	{
	
		public Always ()
		{
		}

		public override Boolean Check()
		{
			return true;
		}
	}
}
