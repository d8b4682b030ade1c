/*
 * Tests a resource's opened flag: "exp" 1 needs it opened, 0 needs it closed, and any other value
 * fails. The resource is looked up on each Check, so the result follows its current state.
 */
using System;
using LanteTra.Common;
using System.Collections.Generic;

namespace DB.Conditions
{
	public class ResourceOpened : Condition
	{
		private enum Expression
		{
			closed = 0,
			opened = 1
		}
		
		private Expression expression;
		
		private ResourceID resID;
		
		public ResourceOpened (Dictionary<string, object> root)
		{
			resID = (ResourceID)root.GetInt("res");
			expression = (Expression)root.GetInt("exp");
		}
		
		public override Boolean Check()
		{
			Resource resource = Resource.GetResource(resID);
			
			switch (expression)
			{
			case Expression.opened:
				return resource.opened;
			case Expression.closed:
				return !resource.opened;
			default:
				return false;
			}
		}
	}
}
