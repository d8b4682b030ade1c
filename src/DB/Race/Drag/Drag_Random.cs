/*
 * Drag race for a random activity: the constructor hands the activity to Drag_Base, and both
 * overrides only defer to the base class.
 */
using DB.Cars;
using DB.Environments;
using DB.Activty;
namespace DB.Race.Drag
{
	public class Drag_Random : Drag_Base
	{
		public Drag_Random(Activity_Random activity,Region region):base(activity){
		}

		public override void SetEnvironment (DB.Environments.Race environment){
			base.SetEnvironment (environment);
		}
		
		public override void RegisterMember (RaceMember member){
			base.RegisterMember (member);
		}
	}
}
