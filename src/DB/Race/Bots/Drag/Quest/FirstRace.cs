/*
 * Scripted drag opponent. It holds full throttle during the classic start and the run, and
 * requests nitro past z 250. It shifts up once the engine ratio is more than 0.025 above that
 * gear's optimal ratio, or above 0.97.
 */
using UnityEngine;
using DB.Physic.Car;

namespace DB.Race.Bots.Drag.Quest{
	public class FirstRace : Bot {

		public FirstRace(RaceMember member, DB.Race.Race race) : base(member, race)
		{
			
		}

		public override void Update ()
		{
			base.Update ();

			switch (race.state) {
			case RaceState.classicStartProcess:
				raceMember.physic.control.throttle = 1;
				break;

			case RaceState.inProgress:
				raceMember.physic.control.throttle = 1;

				// логика переключения газа
				if (raceMember.physic.gearBox.gearIndex == 0)
					return;

				if (raceMember.physic.position.z > 250) {
					// other
					raceMember.physic.engine.EnableNitro ();
				}

				if (raceMember.physic.gearBox.clutch && raceMember.physic.gearBox.gearIndex < raceMember.physic.gearBox.gearCount) {
					float ratio = raceMember.physic.engine.currentRatio / raceMember.physic.engine.maxRatios;

					// Example: with an optimal ratio of 0.80, a current ratio of 0.83 shifts and
					// 0.82 does not. Any gear shifts above 0.97 whatever its optimal value.
					if ((ratio > raceMember.physic.optimalRatios [raceMember.physic.gearBox.gearIndex] + 0.025f) || (ratio > 0.97f)) {
						raceMember.physic.gearBox.ChangeUp (false);
					}
				}

				break;
			}
		}
	}
}
