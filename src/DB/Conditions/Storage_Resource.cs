/*
 * Compares a resource's stored count with a fixed "count" using the operator coded in "exp". The
 * resource is looked up again on every Check.
 */
using System;
using LanteTra.Common;
using System.Collections.Generic;


namespace DB.Conditions
{
	public class Storage_Resource : Condition
	{
		/// <summary>
		/// The codes follow declaration order, 0..5 = G, GE, L, LE, EQ, NE. For example, exp 1 with
		/// count 5 passes when 5 or more are stored, and codes outside 0..5 make Check return
		/// false.
		/// </summary>
		private enum Expression
		{
			G = 0,
			GE,
			L,
			LE,
			EQ,
			NE
		}
		
		private Expression expression;

		private ResourceID resID;

		private Int32 count;
		
		public Storage_Resource (Dictionary<string, object> root)
		{
			resID = (ResourceID)root.GetInt("res");
			expression = (Expression)root.GetInt("exp");
			count = root.GetInt("count");
		}
		
		public override Boolean Check()
		{
			Resource resource = Resource.GetResource(resID);

			int resCount = resource.count;

			switch (expression)
			{
			case Expression.G:
				return resCount > count;
			case Expression.GE:
				return resCount >= count;
			case Expression.L:
				return resCount < count;
			case Expression.LE:
				return resCount <= count;
			case Expression.EQ:
				return resCount == count;
			case Expression.NE:
				return resCount != count;
			default:
				return false;
			}
		}
	}
}
