/*
 * Drives an AI opponent in a drag race. The constructor hooks the car's engine and, for roll-on
 * starts, its throttle event, then randomizes brake heat, gearbox skill and start timing from the
 * member's skill. Each frame Update sets the throttle according to the race state and shifts up
 * near the rev limit, and every bot shift rolls for a power bonus through GearChanged. While
 * racing, EngineProcessing scales positive torque by a factor read from two curves keyed on the
 * gap to the member at index 0 and blended by skill, so the bot's pace depends on where that
 * member is.
 */
using UnityEngine;
using LanteTra.Tools.Unity;
using DB.Physic.Car.Modificators;
using LanteTra.DataProcess;
using DB.Race.Drag;

namespace DB.Race.Bots.Drag
{
    public class Drag_Bot :Bot
    {
        #region properties
        /// <summary>
        /// Throttle applied during inProgress. It is 0 in roll-on races until the first
        /// throttle-open after the race starts, and 1 otherwise.
        /// </summary>
        private float raceInprogressTorque;
        /// <summary>
        /// Torque factor curves keyed on dZ from EngineProcessing: Low applies at skill 0, High at
        /// skill 1, with linear blending between them.
        /// </summary>
        private AnimationCurve torqueKoefLow;
        private AnimationCurve torqueKoefHigh;
        private float skill;
        private bool nitroAvailable;
        #endregion

        public Drag_Bot(RaceMember member,DB.Race.Drag.Drag_Base race)
            :base(member, race)
        {
            member.physic.engine.onProcessing += EngineProcessing;
            nitroAvailable = member.physic.engine.nitroAvailable;

            torqueKoefLow = Common.CurveDeserealize("-32.99979:1.154269:0:0;-12.98257:1.071914:-0.009004002:-0.009004002;-7.193246:0.9948213:-0.01221622:-0.01221622;8.345633:0.7046905:-0.02145767:-0.02145767;21.08272:0.507307:0.01311302:0.01311302;32.26783:0.9649007:-0.001113154:-0.001113154");
            torqueKoefHigh = Common.CurveDeserealize("-23.15409:1.037821:0:0;-12.14582:1.022802:-0.001960994:-0.001960994;-1.48207:1.004792:-0.001113154:-0.001113154;19.93616:0.9248239:-0.005066395:-0.005066395;39.95368:0.9808506:0:0");

            this.skill = member.botSkill;   

            switch (race.mode)
            {
                case DB.Race.Drag.DragRaceMode.rollon:
                    raceInprogressTorque = 0;
                    // Stays subscribed until RollonRaceThrottling sees an open throttle during the
                    // race, then removes itself.
                    member.physic.engine.onThrottling += RollonRaceThrottling;
                    break;
                default:
                    raceInprogressTorque = 1.0f;
                    break;
            }

            PrepareCarPhisyc(member);
        }

        public static void PrepareCarPhisyc(RaceMember member)
        {
            //подготавливаем тормоза
            float deffuseness = (Random.value + Random.value + Random.value) / 3;
            // Both bounds rise with skill: at skill 0 and spread 0.5, v is 0.1; at skill 1 and
            // spread 0.5, it is 0.95. The clamp below cuts the negative low end and the high end
            // above 1.
            float v = Mathf.Lerp(Mathf.Lerp(-0.2f, 0.75f, member.botSkill),
                                 Mathf.Lerp( 0.4f, 1.15f, member.botSkill),
                                 deffuseness);

            if (v < 0) v = 0;
            if (v > 1) v = 1;

            member.physic.SetHeatingProgress(v);

            //устанавливаем особенности коробки-передач
            member.physic.gearBox.SetSkillsLevel(member.botSkill);

            float startTimengValue = Mathf.Lerp(1f, 0.5f, member.botSkill);
            // Scales the start timing value by 1 at skill 0 down to 0.5 at skill 1; for example,
            // skill 0.5 multiplies it by 0.75.
            member.onStartTimingProcess += (ref float t) => { t = t * startTimengValue; };
        }

        public static void GearChanged(RaceMember member)
        {

			// One roll is checked against cumulative thresholds. At skill 0, below 0.1 is perfect,
			// 0.1 to 0.3 is half and anything above gives nothing. At skill 1 the ok limit is 1.2,
			// so every shift earns at least the half bonus.
			float randomValue = Random.value;

            float perfectChance = Mathf.Lerp(0.1f, 0.7f, member.botSkill);
            float okChance = perfectChance+ Mathf.Lerp(0.2f, 0.5f, member.botSkill);

			OptimalShiftingData osData = member.physic.gearBox.optimalShiftingData;

			if (randomValue < perfectChance)
			{
				member.physic.AddModificator(new PowerAndGripBonus(osData.bonusPower,osData.bonusTime));
			}
			else
				if (randomValue < okChance)
				{
					// Keeps half of the bonus above 1, so a bonusPower of 1.2 becomes 1.1, with
					// the full bonus time.
					member.physic.AddModificator(new PowerAndGripBonus(1+ (osData.bonusPower-1)*0.5f, osData.bonusTime));
				}
		}

        #region protected implementation
        private void RollonRaceThrottling(bool open)
        {
            if (race.state == RaceState.inProgress && open == true)
            {
                // The first throttle-open after the race starts switches to full throttle for
                // good; earlier opens are ignored.
                raceInprogressTorque = 1.0f;
                raceMember.physic.engine.onThrottling -= RollonRaceThrottling;
            }
        }

        private void EngineProcessing(Physic.Car.EngineDataStream dataStream)
        {
            // Only a speed lead counts, and being slower does not shrink the gap. Example: 5 m
            // behind but 2 m/s faster gives dZ = -3.
            float ourSpeedDifference = raceMember.physic.velocity.z - race.members[0].physic.velocity.z;
            if (ourSpeedDifference < 0)
                ourSpeedDifference = 0;

            float dZ = raceMember.physic.position.z - race.members[0].physic.position.z + ourSpeedDifference;

            float koefficient = Mathf.Lerp(torqueKoefLow.Evaluate(dZ),torqueKoefHigh.Evaluate(dZ),skill);

            // Only positive torque is scaled, so zero or negative torque passes through unchanged.
            if (dataStream.fullTorque > 0)
                dataStream.fullTorque *= koefficient;
        }
        #endregion

        public override void Update()
        {
            base.Update();

            switch (race.state)
            {
                case RaceState.classicStartProcess:
                    // Nudges the throttle each frame toward a rev ratio of 0.85. At ratio 0.5 it
                    // adds 0.0105; above 0.85 it takes throttle away.
                    raceMember.physic.control.throttle += (0.85f - raceMember.physic.engine.currentRatio / raceMember.physic.engine.maxRatios) * 0.03f;
                    break;
                case RaceState.rollonStartProcess:
                    raceMember.physic.control.throttle = 0;
                    break;
                case RaceState.inProgress:
                    raceMember.physic.control.throttle = raceInprogressTorque;

                    if (raceMember.physic.gearBox.gearIndex == 0) break;

                    // Shifting needs the clutch flag set and a higher gear to exist; gear index 0
                    // skips all of this.
                    if (raceMember.physic.gearBox.clutch == true
                        && raceMember.physic.gearBox.gearIndex < raceMember.physic.gearBox.gearCount)
                    {
                        float ratio = (raceMember.physic.engine.currentRatio / raceMember.physic.engine.maxRatios);
                        // Shifts once revs pass the current gear's optimal ratio by 0.025, or
                        // exceed 0.97 regardless of the optimum.
                        if (ratio  > (raceMember.physic.optimalRatios[raceMember.physic.gearBox.gearIndex]+0.025f) ||
                            ratio > 0.97f )
                        {
                            // Nitro is switched on just before the shift out of gear index 2, if
                            // the car has it.
                            if (nitroAvailable && raceMember.physic.gearBox.gearIndex == 2)
                            {
                                raceMember.physic.engine.EnableNitro();
                            }

                            raceMember.physic.gearBox.ChangeUp(false);
                            GearChanged(raceMember);
                        }
                    }
                    break;
            }
        }
    }
}
