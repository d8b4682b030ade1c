/*
 * Builds the post-race screen and runs its reward steps in turn. The constructor freezes the 3D
 * view into a full-screen backdrop and lays a tiled background container over it. It then queues
 * the race result and rewards steps, plus an extra reward and a card screen when the first member
 * won. ExecuteRewards runs the queue inside the container and calls Remove at the end, which
 * restores the environment and music and releases the atlas.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using LanteTra;
using LanteTra.UI;
using LanteTra.Tools.Unity;
using DB;
using DB.GUI.Race.RaceEnded;
using DB.GUI.Race.RaceEnded.Results;
using DB.GUI;
using DB.Activty;
using DB.Cards;


namespace DB.GUI.Race.RaceEnded
{
    public class RaceResults
    {
        LanteTra.UI.TileTextureRect container;
        DB.Race.Race race;
        public RaceResults(DB.Race.Race race)
        {
            Atlas.LockTemporary("texture/gui/atlas/raceEnding/", "raceEnding");
            this.race = race;
            // Winner status comes from members[0]. The extra rewards below are queued only when it
            // is true.
            var isWinner = this.race.members[0].progress.winner;
            CreateBaseGUI();
            RewardAction.EnableRewards();   
            RewardAction.EnqueueRewards(new DB.GUI.Race.RaceEnded.Results.RaceResult(race));
            RewardAction.EnqueueRewards(new DB.GUI.Race.RaceEnded.Results.Rewards(race));

            if(isWinner)
            {
                if(this.race.activity.addRewardInfo.id != RewardActionType.none)
                {
                    this.AddAditionReward();
                }
                // When bonusCards is null, no card screen is queued.
                if(this.race.activity.bonusCards != null)
                {
                    this.AddCardScreen();
                }
            }

            RewardAction.ExecuteRewards(container, this.Remove);
        }

        void CreateBaseGUI()
        {
            new TopBar(this.race.environment, true);

            var cam3d = LanteTra.UI.GUI.active.camera3d;
            // The captured frame becomes the backdrop texture below, at z-index 1 under the
            // container's 10.
            var screen = cam3d.CaptureScreenAndStopRendering(0);

            new TexturedRect().SetTexture(screen).Style("width:100%;height:100%;z-index:1;pixel-correction:1;")
                .SetName("_cameraScreen").AppendToRoot().Render_Correction(RMode_Correction.saturation).SetAlphaSmoothStep();

            this.container = new TileTextureRect();
            var atlasNOW = Atlas.Get("hexoMenu");
            var bgSprite = atlasNOW["background"];
            // Tiles are 40 wide, with height kept to the sprite's aspect ratio: a 64 by 32 sprite
            // gives 40 by 20.
            this.container.SetTexture(bgSprite.texture, bgSprite.uv, new Vector2(40, 40 * bgSprite.height.value / bgSprite.width.value)).Style("width:100%;height:100%;z-index:10;").AppendToRoot();
        }

        void AddAditionReward()
        {
            var reward = RewardAction.Create(this.race.activity.addRewardInfo);
            RewardAction.EnqueueRewards(reward);

        }

        void AddCardScreen()
        {
            // Random cards use RandomCardScreen, which also gets the first member. Otherwise
            // AllCardScreen shows every bonus card.
            if(this.race.activity.cardsAreRandom)
                RewardAction.EnqueueRewards(new RandomCardScreen(this.container, this.race.activity.bonusCards, this.race.members[0]));
            else
                RewardAction.EnqueueRewards(new AllCardScreen(this.container, this.race.activity.bonusCards)); 
        }

        public void Remove()
        {
            Helpers.PlayClickSound(SoundActionID.escapeButton);
            LanteTra.Environment.PopEnvironment();

            MusicManager.correntVolume = 0.2f;
            MusicManager.Play("garage_1");

            // Turns off the reward system that the constructor enabled.
            RewardAction.DesableRewards();

            Atlas.UnlockTemporary("raceEnding");
        }


    }
}
