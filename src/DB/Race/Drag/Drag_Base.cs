/*
 * Drag race built on Race. The constructor maps the activity's race type to classic, expert or
 * rollon mode, and its length to a quarter or half mile in meters. StartHeating places every
 * member and runs a tyre-heating phase for the first member, driven from Update; in rollon mode
 * BeginRace instead gives every member a fixed heating of 0.5. Start checks set a startingTier,
 * sometimes add a temporary power-and-grip modifier, and call StartEvent. For member index 0, each
 * gear shift during the race is scored in a similar way.
 */
using UnityEngine;
using DB.Activty;
using DB.Physic.Car;
using DB.Cars;

namespace DB.Race.Drag
{
    public class Drag_Base : Race
    {
        public readonly DragRaceMode mode;
        protected Scripts.Drag.Drag_Base _dragScript;
        /// <summary>
        /// In meters: 402.34 is a quarter mile and 804.67 is a half mile; any other length leaves
        /// this at 0.
        /// </summary>
        public readonly float raceDistance;

        public TireHeating heating;
        private RaceMember heatingPlayer;
        private HeatingParams wheelHeatingData;

        public event System.Action<float> onHeatingComplited;
        public event System.Action<ShiftingState> onShifting;

        public Drag_Base(Activity activity) : base(activity)
        {
            // A race type outside the three handled here leaves mode at the enum's default value.
            switch(activity.raceDefinition.type)
            { 
                case RaceType.expert_drag:
                    mode = DragRaceMode.expert;
                    break;
                case RaceType.rollon_drag:
                    mode = DragRaceMode.rollon;
                    break;
                case RaceType.drag:
                    mode = DragRaceMode.classic;
                    break;
            }

            switch (activity.raceDefinition.length)
            {
                case RaceLength.quarter:
                    raceDistance = 402.34f;
                    break;
                case RaceLength.half:
                    raceDistance = 804.67f; 
                    break;
            }

            // The empty handler keeps onHeatingComplited non-null, so HeatingComplited can invoke
            // it without a null check.
            onHeatingComplited += (heat) => { };
            onStateChanged += StateChanged;
        }

        public Scripts.Drag.Drag_Base dragScript
        {
            get { return _dragScript; }
            set
            {
                _dragScript = value;
                // Also sets the base script, so the race and the drag-specific reference point to
                // the same object.
                script = value;
            }
        }

        public void StartHeating()
        {
            // Member idx is placed at heating place idx, facing that place's forward direction,
            // and its physics is prewarmed with 150; only members[0] then gets a heating phase.
            // raceMap needs a heating place for every member.
            for(int idx = 0; idx < members.Length; idx++)
            {
                PathPoint point = raceMap.GetHeatingPlace(idx);
                var physic = members[idx].physic;
                physic.position = point.position;
                physic.rotation = Quaternion.LookRotation(point.forward);
                physic.Prewarm(150);
            }

            StartHeating(members[0]);
            SetState(RaceState.tireHeating);
        }

        private void StartHeating(RaceMember member)
        {
            SetState(RaceState.tireHeating);
            //
            //Данные нагрева берутся здесь,
            //Данные состоят из рецепта и параметров нагрева,
            //они переносятся в машину, которая выполняет рассчеты этого нагрева
            //в машине же происходит вовращение данных в рецепт,
            //затем обратно сюда.
            //


            wheelHeatingData = member.OnHeatingPreparing();
            // Recorded so that HeatingComplited applies the result to this member with this data's
            // efficiency.
            heatingPlayer = member;
            heating = new TireHeating(member, wheelHeatingData);

            GUI.Cameras.BurnOut burnOut = new GUI.Cameras.BurnOut(member.physic, heating);
            new GUI.Race.Heating.TireHeating(this, heating, burnOut);
            // The burn-out camera takes over for as long as the heating runs.
            environment.cameraController = burnOut;
        }

        /// <summary>
        /// StartHeating(member) must run first, otherwise heatingPlayer and wheelHeatingData are
        /// null. Example: heat 0.8 with efficiency 0.5 stores 0.8 in progress but sets the physics
        /// heating to 0.4.
        /// </summary>
        public void HeatingComplited(float heat)
        {
            heatingPlayer.progress.heatingState = heat;
            heatingPlayer.physic.SetHeatingProgress(heat * wheelHeatingData.efficiency);
            onHeatingComplited(heat);
        }

        public void EndHeating()
        {
            SetState(RaceState.tireHeatingEnded);
        }

        public override void BeginRace()
        {
            switch (mode)
            {
                case DragRaceMode.expert:
                case DragRaceMode.classic:
                    SetState(RaceState.startPrepare);
                    break;
                case DragRaceMode.rollon:
                    Debug.Log("Это рулон. Пропускаемп рогрев!");
                    foreach(var m in members)
                    {
                        // Rollon members skip tyre heating and all get a fixed heating of 0.5.
                        m.physic.SetHeatingProgress(0.5f);
                    }
                    SetState(RaceState.startPrepare);
                    break;
            }
        }

        /// <summary>
        /// Sets engine sound volume per member: index 0 gets volume and the others get botVolume,
        /// which is 1 and 0.5 in classic and rollon and 0.6 and 0.2 in expert. Expert reuses the
        /// classic start state, while rollon has its own.
        /// </summary>
        public override void BeginStartProcess()
        {
            semophoreState = SemophoreState.stady;
            float volume = 1;
            float botVolume = 0.5f;
            switch (mode)
            {
                case DragRaceMode.classic:
                    SetState(RaceState.classicStartProcess);
                    break;
                case DragRaceMode.expert:
                    volume = 0.6f;
                    botVolume = 0.2f;
                    SetState(RaceState.classicStartProcess);
                    break;
                case DragRaceMode.rollon:
                    SetState(RaceState.rollonStartProcess);
                    break;
            }

            for(int idx = 0; idx < members.Length; idx++)
            {
                var member = members[idx];
                // Empty member slots are skipped.
                if(member != null)
                    member.car.effectSystem.SetVolume(idx == 0 ? volume : botVolume);
            }
        }

        public override void RaceEntaryPoint()
        {
        }

        public override void RegisterMember(RaceMember member)
        {
            base.RegisterMember(member);

            if(member.index == 0)
            {
                if (mode == DragRaceMode.expert)
                {
                    //Человолог выбрал эффективность в качестве скилла при спортивном режиме.
                    //делаем это доступным:
                    member.prepareToCocpit = true;

                }
                //
                // на прерываниях переключени яоласти передач проверяем момент переключения 
                //
                member.car.physic.gearBox.onSwitchStart += (gbx) =>
                {

                    // Shifts are not scored or rewarded outside the inProgress state.
                    if (state != RaceState.inProgress)
                        return;
                    //
                    // переключение субпродуктивно в начале
                    // смещение игнорируем
                    //

                    if (gbx.gearIndex != 0)
                    {
                        OptimalShiftingData optimal = gbx.optimalShiftingData;

                        switch (gbx.shiftingPhase)
                        {
                            case DB.Physic.Car.ShiftingState.best:
                                { 
                                    // A best shift counts in shiftingBest and adds the full
                                    // bonusPower for bonusTime.
                                    member.progress.shiftingBest++;

                                    member.car.physic.AddModificator(
                                        new Physic.Car.Modificators.PowerAndGripBonus(optimal.bonusPower, optimal.bonusTime)
                                    );

                                    new GUI.Race.Notification.Shifting(GUI.Race.Notification.Shifting.Tier.best, optimal.bonusPower);
                                }
                                break;

                            case DB.Physic.Car.ShiftingState.good:
                                {
                                    member.progress.shiftingGood++;
                                    // Half of the best bonus above 1: bonusPower 1.1 gives (0.1 *
                                    // 0.5) + 1 = 1.05.
                                    float power = (optimal.bonusPower - 1) * 0.5f + 1;
                                    member.car.physic.AddModificator(
                                        new Physic.Car.Modificators.PowerAndGripBonus(power, optimal.bonusTime)
                                    );

                                    new GUI.Race.Notification.Shifting(GUI.Race.Notification.Shifting.Tier.good, power);
                                }
                                break;

                            case DB.Physic.Car.ShiftingState.late:
                                {
                                    // A late shift lowers power with a factor of 0.95 for 0.75.
                                    // Any other phase, such as early, adds no modifier or
                                    // notification but still raises onShifting.
                                    member.car.physic.AddModificator(
                                        new Physic.Car.Modificators.PowerAndGripBonus(0.95f, 0.75f)
                                    );

                                    new GUI.Race.Notification.Shifting(GUI.Race.Notification.Shifting.Tier.late, 0.95f);
                                }
                                break;
                        }

                        // onShifting has no default handler, so it is checked for null.
                        if (onShifting != null)
                        {
                            onShifting(gbx.shiftingPhase);
                        }
                    }
                };
            }
            else
            {
                // Members other than index 0 are fixed at heating 0.6 in every mode.
                member.physic.SetHeatingProgress(0.6f);
            }
        }

        /// <summary>
        /// Scores the start of members[0] from the gearbox shift phase at the moment this runs;
        /// StateChanged calls it when a classic race enters inProgress. best gives tier 2 and 1.03
        /// for 0.7, and good gives tier 1 and 1.015. Any other phase leaves startingTier and the
        /// modifiers untouched but still reaches StartEvent with that phase.
        /// </summary>
        public void CheckClassicStarting()
        {
            RaceMember member = members[0];
            var shifting = member.physic.gearBox.shiftingPhase;
            switch (shifting)
            {
                case ShiftingState.best:
                    member.progress.startingTier = 2;
                    member.physic.AddModificator(
                        new Physic.Car.Modificators.PowerAndGripBonus(1.03f, 0.7f)
                    );
                    new GUI.Race.Notification.ClassicStarting(GUI.Race.Notification.ClassicStarting.Tier.best, 1.03f);
                    break;
                case ShiftingState.good:
                    member.progress.startingTier = 1;
                    member.physic.AddModificator(
                        new Physic.Car.Modificators.PowerAndGripBonus(1.015f, 0.7f)
                    );
                    new GUI.Race.Notification.ClassicStarting(GUI.Race.Notification.ClassicStarting.Tier.good, 1.015f);
                    break;
            }
            StartEvent(shifting);
        }

        /// <summary>
        /// The reaction thresholds are inclusive: 0.15 is best (tier 2), 0.2 is good (tier 1), and
        /// 0.26 is bad (tier 0, passed to StartEvent as early). Unlike the classic check, this adds
        /// no modifier.
        /// </summary>
        public void CheckExpertStarting()
        {
            RaceMember member = members[0];
            float reaction = member.progress.reaction;


            if (reaction <= 0.15f)
            {
                member.progress.startingTier = 2;
                new GUI.Race.Notification.ExpertStarting(GUI.Race.Notification.ExpertStarting.Tier.best, false, reaction);
                StartEvent(ShiftingState.best);
            }
            else if (reaction <= 0.25f)
            {
                member.progress.startingTier = 1;
                new GUI.Race.Notification.ExpertStarting(GUI.Race.Notification.ExpertStarting.Tier.good, false, reaction);
                StartEvent(ShiftingState.good);
            }
            else 
            {
                member.progress.startingTier = 0;
                new GUI.Race.Notification.ExpertStarting(GUI.Race.Notification.ExpertStarting.Tier.bad, false, reaction);
                StartEvent(ShiftingState.early);
            }
        }

        /// <summary>
        /// The rollout thresholds are strict: 0.59 is best, 0.6 is good, and 1.0 is bad with tier 0
        /// and StartEvent late. Like the expert check, this adds no modifier.
        /// </summary>
        public void CheckRolloutStarting()
        {
            RaceMember member = members[0];
            float rollout = member.progress.rollout;
            if(rollout < 0.6f)
            {
                member.progress.startingTier = 2;
                new GUI.Race.Notification.ExpertStarting(GUI.Race.Notification.ExpertStarting.Tier.best, true, rollout);
                StartEvent(ShiftingState.best);
            }
            else if(rollout < 1f)
            {
                member.progress.startingTier = 1;
                new GUI.Race.Notification.ExpertStarting(GUI.Race.Notification.ExpertStarting.Tier.good, true, rollout);
                StartEvent(ShiftingState.good);
            }
            else
            {
                member.progress.startingTier = 0;
                new GUI.Race.Notification.ExpertStarting(GUI.Race.Notification.ExpertStarting.Tier.bad, true, rollout);
                StartEvent(ShiftingState.late);
            }
        }

        /// <summary>
        /// Only classic mode reacts here: entering classicStartProcess gives every member a
        /// ThrottleTorque modifier, and entering inProgress scores the start. Expert also passes
        /// through classicStartProcess but gets neither.
        /// </summary>
        private void StateChanged(RaceState past, RaceState current, bool arg3)
        {
            switch(current)
            {
                case RaceState.inProgress:
                    switch(mode)
                    {
                        case DragRaceMode.classic:
                            CheckClassicStarting();
                            break;
                    }
                    break;

                case RaceState.classicStartProcess:

                    switch(mode)
                    {
                        case DragRaceMode.classic:
                                foreach(var m in members)
                                {
                                    m.physic.AddModificator(new Physic.Car.Modificators.ThrottleTorque());
                                }
                            break;
                    }
                break;
            }
        }

        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);

            switch (state)
            {
                case RaceState.tireHeating:
                    // Relies on StartHeating(member) having created heating before the state is
                    // tireHeating.
                    heating.Update();
                    break;

                case RaceState.inProgress:
                    break;
            }
        }
    }
}
