/*
 * Shared animation curves built once in the static constructor from curve strings through
 * Common.CurveDeserealize. They are single static instances, so changing one's keys changes it for
 * every user.
 */
using LanteTra.Tools.Unity;
using UnityEngine;

namespace DB
{
	public static class CurvesPrefab
	{
		public static AnimationCurve smoothStop;

		public static AnimationCurve smoothStart;

		public static AnimationCurve smoothStartMiddle;

		public static AnimationCurve smoothInertial;

		#region constructor
		static CurvesPrefab() {
			smoothStop = Common.CurveDeserealize ("0:0:2:2;1:1:0:0");
			smoothStart = Common.CurveDeserealize ("0:0:0:0;1:1:2:2");
			smoothStartMiddle = Common.CurveDeserealize ("0:0:0:0;1:1:2.797866:2.797866");
			smoothInertial = Common.CurveDeserealize ("0:0:0:0;1:1:0:0");

		}
		#endregion
	}
}
