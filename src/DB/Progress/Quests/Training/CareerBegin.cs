/*
 * A hidden training quest that takes over the begin-game event and runs a scripted first drag race
 * in its place. OnGameBegin cancels the event, and after the current update it builds the activity
 * and race, hooks RaceEnded, and swaps the current environment for a race environment. RaceEnded
 * brings back the garage behind a preloader and completes the quest, which adds FirstRace.
 */
using System.Collections.Generic;
using DB;
using DB.Events;
using DB.Environments;
using DB.GUI;
using DB.Progress.Quests;
using DB.Boosters;
using DB.Progress.Rewards;
using DB.Progress.MetaData;
using DB.Race.Drag;
using DB.Race.Scripts.Drag;
using UnityEngine;
using LanteTra;
using LanteTra.UI;
using LanteTra.Common;
using System.Text;

namespace DB.Progress.Quests.Training
{
    public class CareerBegin : HiddenQuest
    {
        public CareerBegin() : base(QuestID.training_GameBagin)
        {
            // The handler is attached in the constructor, not in Init, so it listens from the
            // moment the quest exists; Remove detaches it.
            DB.Events.Manager.onBeginGame += OnGameBegin;
        }
        
        void OnGameBegin(Common_BeginGame evnt)
        {
            // Cancelling stops the default start, and the replacement work is deferred until after
            // the current update.
            evnt.Cancel();
            LanteTra.Application.ExecuteAfterUpdate(delegate {

                GameMetaData.milestones.Reach("Career Begin");

                if (Preloader.current != null)
                {
                    Preloader.current.SetStatusText(Localization.GetString("startWindow.beginCareer"));
                }
    
                DB.Activty.Activity activity = new DB.Activty.Activity();
                activity.raceDefinition = DB.Activty.RaceDefinition.drag_402;
                activity.map = DB.Race.MapID.region_1_Docks;
    
                DB.Race.Drag.Drag_Quest drag = new DB.Race.Drag.Drag_Quest(activity);
                drag.raceMap = DB.Race.Map.Create(activity.map);
                drag.dragScript = new DB.Race.Scripts.Drag.Quest_Begin_Career(drag);

                activity.onRaceEnded += RaceEnded;
                
                LanteTra.UI.SoundManager.ReleaseSharedListener();

                if (DB.GUI.Preloader.current != null)
                {
                    DB.GUI.Preloader.current.Cut();
                }
                // The current environment is popped before the race is pushed, so the race takes
                // its place.
                LanteTra.Environment.PopEnvironment();
    
                DB.Environments.Race race = DB.Environments.Race.Create(drag);
                LanteTra.Environment.PushEnvironment(race);
    
            });
        }
        
        /// <summary>
        /// The win flag is not read, so the quest completes after a win or a loss alike.
        /// </summary>
        void RaceEnded(bool win)
        {
            DB.Environments.PreloadBuffer buffer = new PreloadBuffer(true);
            LanteTra.Environment.PushEnvironment(buffer);
            
            Preloader preloader = buffer.preloader;
            DB.Environments.OwnerGarage.LoadGarage((DB.Environments.OwnerGarage garage) => {
            
                garage.gui.rootNode.Append(preloader);
                // The preloader moves into the garage GUI, and a timer removes it 1.5 seconds
                // later.
                new LanteTra.Timer(1.5f, preloader.Remove, "OwnerGarage.LoadGarage", false, null);
            });
            
            Complite();
            
        }
        
        public override void Init()
        {
            base.Init();
        }
        
        public override void Complite()
        {
            base.Complite();
            
            // FirstRace is added after base.Complite has run, so the next training quest follows
            // this one.
            Quest.AddQuest(new FirstRace());
        }

        protected override void Remove()
        {
            base.Remove();
            DB.Events.Manager.onBeginGame -= OnGameBegin;
        }
        
        protected override void ToJSON(StringBuilder stream)
        {
            base.ToJSON(stream);
            
            stream.Append(",\"foo\":\"bar\"");
        }

    }    
}
