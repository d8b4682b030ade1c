/*
 * Runs the end-of-race screen for a two-car drag race, in phases that move forward on a timer or
 * on a tap. The constructor covers the stopped 3D view with a screenshot and renders thumbnails of
 * both cars. It then animates a win or loss title, and the title's last keyframe starts
 * ShowResultWindow, which queues timed steps comparing race time, reaction, 0-100 and clean time
 * for members 0 and 1. Tap reads the shared state field to decide whether to cut animations short
 * or go on: RemoveResult clears the comparison and hands over to ShowReward, which counts silver
 * and experience item by item before ProcessReward and ApplayReward credit the totals. Queued
 * extra rewards run after that, and CloseWindows returns to the garage and releases the textures,
 * the atlas lock and the event subscription.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LanteTra.UI;
using LanteTra.Tools.Unity;
using DB.Cars;
using DB.Progress;
using DB.Race;
using DB.Physic.Car;
using DB.Events;
using DB.Activty;
using LanteTra;
using Animations = LanteTra.UI.Animations;

namespace DB.GUI.Race.RaceEnded {
    /// <summary>
    /// Reads race.members[0] as the player and race.members[1] as the opponent everywhere, so the
    /// race must hold at least two members. All phases share the container, the current action
    /// sequence and the state field.
    /// </summary>
    public class RaceEnding_Drag_Result {
        /// <summary>
        /// Current phase. Tap switches on it, and each phase method sets the next value itself or
        /// from a queued step. In rewardShow and idle, Tap matches no case and does nothing.
        /// </summary>
        ShowState state;
        TopBar topBar;
        DB.Race.Race race;

        /// <summary>
        /// Full-screen root that takes taps and parents every element of this screen.
        /// ProcessAdditionRewards empties it before extra reward screens draw into it.
        /// </summary>
        TileTextureRect container;
        /// <summary>
        /// First holds the comparison rows. ShowReward then empties it and widens it to 1.33sh for
        /// the reward layout.
        /// </summary>
        Element resultWindow;
        /// <summary>
        /// Both thumbnails are 182 by 88 ARGB32 textures rendered once in the constructor. They are
        /// created with new and released in CloseWindows with Object.Destroy.
        /// </summary>
        UnityEngine.Texture2D textureCarPlayer;
        UnityEngine.Texture2D textureCaropponent;

        /// <summary>
        /// Timed step queue of the current phase. RemoveResult creates the one that ShowReward and
        /// ProcessReward keep appending to, and Tap calls Complite on whichever is current.
        /// </summary>
        ActionSequence actionList;
        Element title;
        Label continueLabel;

        /// <summary>
        /// Index 0 is the player's ProgressState and index 1 the opponent's. ApplayReward reads the
        /// winner flag from index 0.
        /// </summary>
        ProgressState[] progress;
        RaceMember player;

        /// <summary>
        /// Running totals of silver and experience while reward rows are counted. ProcessReward may
        /// scale them, and ApplayReward credits exactly these values.
        /// </summary>
        int money;
        int expa;

        /// <summary>
        /// Experience bar parts: expaBG is the track, expaCurrent the filled part, and expaDelta is
        /// a child of expaCurrent showing the experience gained in this race.
        /// </summary>
        Element expaBG, expaCurrent, expaDelta;

        Label levelCurrent;
        Label levelNext;

        Label totalSilver;
        Label totalCogs;

        /// <summary>
        /// Count the silver and experience totals up smoothly. Their onUpdate handlers write into
        /// totalSilver and totalCogs, and Tap removes both before extra rewards are shown.
        /// </summary>
        Incrementor silverIncrement;
        Incrementor cogsIncrement;

        public RaceEnding_Drag_Result(DB.Race.Race race) {
            // The 3D camera is captured into a render texture and shown full-screen at z-index 1
            // with a saturation correction. Everything else of this screen sits above it at
            // z-index 10 or higher.
            UnityEngine.RenderTexture sreenShot = LanteTra.UI.GUI.active.camera3d.CaptureScreenAndStopRendering();
            new TexturedRect()
                .SetTexture(sreenShot)
                .Style("width:100%;height:100%;z-index:1;pixel-correction:1;")
                .SetName("_cameraScreen")
                .AppendToRoot()
                .Render_Correction(RMode_Correction.saturation)
                .SetAlphaSmoothStep(-1, -1);

            // Kept for the RewardProcessing and FinalRewardProcessing hooks, which may change each
            // reward item and the final multiplier.
            this.player = race.members[0];
            progress = new ProgressState[] {
                race.members[0].progress,
                race.members[1].progress,
            };
            topBar = new TopBar(race.environment, true);

            // Sizes match the 182 by 88 pixel rectangle the result window uses for the player
            // thumbnail.
            this.textureCarPlayer = new UnityEngine.Texture2D(182, 88, UnityEngine.TextureFormat.ARGB32, false);
            this.textureCaropponent = new UnityEngine.Texture2D(182, 88, UnityEngine.TextureFormat.ARGB32, false);

            CarPhysic physic;

            // Each car's physics is reset, prewarmed and synchronised to its model so the
            // thumbnail shows the car in a fresh pose, not where the race left it.
            physic = race.members[0].physic;
            physic.Reset();
            physic.Prewarm(200);
            physic.SinchronizeModel();

            physic = race.members[1].physic;
            // Saves the opponent's motion state before the reset. ppos takes the velocity and pvel
            // the position; they are written back crosswise below, so each property gets its own
            // saved value back.
            UnityEngine.Vector3 ppos = physic.velocity;
            UnityEngine.Vector3 pvel = physic.position;
            UnityEngine.Quaternion prot = physic.rotation;
            physic.Reset();
            physic.Prewarm(200);
            physic.SinchronizeModel();

            // Rendering happens after both models are synchronised, so both thumbnails show the
            // reset pose.
            Car.RenderThumb(this.textureCarPlayer, race.members[0].car);
            Car.RenderThumb(this.textureCaropponent, race.members[1].car);

            // Restores the opponent's saved state. rotationInv is recomputed from the same saved
            // rotation so the pair stays consistent.
            physic.position = pvel;
            physic.velocity = ppos;
            physic.rotation = prot;
            physic.rotationInv = UnityEngine.Quaternion.Inverse(prot);

            container = new TileTextureRect();
            Atlas sharedHexo = Atlas.Get("hexoMenu");
            AtlasSprite sharedHexoSprite = sharedHexo["background"];

            Font font = Font.Get(null);

            // Tiles the hexagon background 40 px wide, with height kept to the sprite's aspect. A
            // 64 by 56 sprite, for example, gives tiles of 40 by 35 px.
            container.SetTexture(sharedHexoSprite.texture, sharedHexoSprite.uv, new UnityEngine.Vector2(40, 40 * sharedHexoSprite.height.value / sharedHexoSprite.width.value))
                .Style("width:100%;height:100%;z-index:10;")
                .AppendToRoot()
                .SetName("RaceEnd container")
                .OnTap((s, e) =>
                {
                    Tap();
                });

            // Holds the raceEnding atlas for the life of the screen. ShowResultWindow and
            // ShowReward fetch it again by name with Atlas.Get, and Remove releases it with
            // UnlockTemporary.
            Atlas atlas = Atlas.LockTemporary("texture/gui/atlas/raceEnding/", "raceEnding");
            title = new Rect().AppendTo(container);

            Element titleBGGlow = new TexturedRect()
                .SetSprite(atlas["winner_back"], SpriteSetMode.textureAndSize)
                .Style("center:0px;top:0px;width:1.215sh;")
                .AppendTo(title)
                .SetOuter(true);

            // The title key depends only on the player's winner flag, not on the time comparison
            // shown later.
            Label titleText = (new Label(font, new Unit(0.055f, SUnit.screenHeight), TextAlign.center, TextVAlign.top))
                .SetLineHeight(1)
                .SDF_SetThreshold(0.04f, 0.5f)
                .SetText(Localization.GetString(progress[0].winner ? "race.ending.title.win" : "race.ending.title.lose"), false)
                .Style("width:0.83sh;height:0.1sh;top:0.028sh;center:0px;")
                .AppendTo(titleBGGlow) as Label;

            // Starting pose is 0.3289sh from the top at scale 1.3. The animation below moves the
            // title up to 0.0855 and shrinks it to scale 1.
            title.Style("center:0px;top:0.3289sh;scale:1.3;");

            float containerWidth = UnityEngine.Screen.width;

            // Title timeline: a 0.6 s crop reveal opening from the centre to the full screen
            // width, a 1 s hold, a 0.4 s move and scale, then a 0.4 s delay. Its completion
            // callback starts ShowResultWindow, about 2.4 s after construction.
            title
                .Animate(0.6f, new KeyFrame[] {
                    new LanteTra.UI.Animations.CropRect(
                        new LanteTra.UI.StyleRect(containerWidth / 2, 0, containerWidth / 2, 1000, SUnit.pixel),
                        new LanteTra.UI.StyleRect(0, 0, containerWidth, 1000, SUnit.pixel)
                    )
                })
                .Animate(1, new KeyFrame[] {
                    new Animations.Delay()
                })
                .Animate(0.4f, new KeyFrame[] {
                    new Animations.Top(0.0855f),
                    new Animations.Scale(new UnityEngine.Vector2(1, 1))
                })
                .Animate(0.4f, () => {
                    ShowResultWindow();
                }, new KeyFrame[] {
                    new Animations.Delay()
                });

            // Two copies of the same flash sprite start at the title centre and slide to opposite
            // sides. Each removes itself when its slide ends.
            Element flash1 = new TexturedRect()
                .SetSprite(atlas["winner_left"], SpriteSetMode.textureAndSize)
                .Style("center:0px;")
                .SetOuter(container)
                .AppendTo(titleBGGlow);
            Element flash2 = new TexturedRect()
                .SetSprite(atlas["winner_left"], SpriteSetMode.textureAndSize)
                .Style("center:0px;")
                .SetOuter(container)
                .AppendTo(titleBGGlow);

            // The travel is half the screen width divided by 1.3, the title's starting scale,
            // since the flashes are children of the scaled title.
            flash1.Animate(0.6f, () => {
                flash1.Remove();
            }, new KeyFrame[] {
                new Animations.Center(containerWidth / 2 / 1.3f)
            });

            flash2.Animate(0.6f, () => {
                flash2.Remove();
            }, new KeyFrame[] {
                new Animations.Center(-containerWidth / 2 / 1.3f)
            });

            // race is stored only here. ShowResultWindow reads it, and it runs from the title's
            // final callback, after the constructor has returned.
            this.race = race;
            state = ShowState.prepare;
            // EnableRewards is paired with DesableRewards in CloseWindows, and the chest event
            // subscription is paired with the unsubscribe in Remove.
            RewardAction.EnableRewards();
            Manager.onChest_TierUpgraded += this.Manager_onChest_TierUpgraded;
        }

        /// <summary>
        /// A chest tier upgrade raised while this screen is open is put at the front of the reward
        /// queue. It therefore runs before rewards enqueued by ApplayReward once
        /// ProcessAdditionRewards executes the queue.
        /// </summary>
        private void Manager_onChest_TierUpgraded(Chests_TierUpgraded evnt) {
            RewardAction.AddRewardToBegin(new ChestsUpgrade(container, evnt.tier));
        }

        /// <summary>
        /// Gives each phase a tap meaning. During a preparing phase a tap shortens the running
        /// steps. Once a phase is fully shown, a tap moves on to the next one.
        /// </summary>
        void Tap() {
            switch (state) {
                case ShowState.prepare:
                    // In the title phase the container's animations are stopped both before and
                    // after Complite, so anything started while the sequence completes is stopped
                    // as well.
                    StopAnimation(container);
                    actionList.Complite();
                    StopAnimation(container);
                    break;
                case ShowState.resultPrepare:
                    actionList.Complite();
                    StopAnimation(container);
                    break;
                // Results are fully shown, so the tap starts the fade-out and the reward phase.
                case ShowState.resultShow:
                    RemoveResult();
                    break;
                case ShowState.rewardPrepare:
                    actionList.Complite();
                    StopAnimation(container);
                    break;
                // The incrementors are removed before the container is emptied and the queued
                // extra rewards take over.
                case ShowState.aditionRewardsProcess:
                    cogsIncrement.Remove();
                    silverIncrement.Remove();
                    ProcessAdditionRewards();
                    break;
                // Closing needs no animation, so the tap goes straight to CloseWindows.
                case ShowState.action_close:
                    CloseWindows();
                    break;
            }
        }

        /// <summary>
        /// Stops the target and then its children. The second argument of EachChildren is true
        /// here, unlike the false passed in RemoveResult.
        /// </summary>
        void StopAnimation(Element target) {
            target.StopAnimation(true);
            target.EachChildren(e => {
                e.StopAnimation(true);
            }, true);
        }

        /// <summary>
        /// Builds the comparison table as a chain of timed steps. Each step adds one row or
        /// decoration with its own sound and fade. The last step sets resultShow, so only then does
        /// a tap move on to the rewards.
        /// </summary>
        void ShowResultWindow() {
            state = ShowState.resultPrepare;

            float animDuration = 0.5f;

            // Local array with the same two members as the field, captured by the step lambdas
            // below.
            ProgressState[] progress = new ProgressState[] {
                race.members[0].progress,
                race.members[1].progress,
            };

            Atlas sharedHexo = Atlas.Get("hexoMenu");
            AtlasSprite sharedHexoSprite = sharedHexo["background"];

            Font font = Font.Get(null);

            actionList = new ActionSequence(15, true);
            // Green for the better value and red for the worse one. The A variants are the same
            // colours at alpha 0 and serve as fade-in start colours.
            UnityEngine.Color winnerColor = new UnityEngine.Color(0.5520000f, 0.7760000f, 0.1410000f, 1);
            UnityEngine.Color loserColor = new UnityEngine.Color(0.9290000f, 0.1090000f, 0.1410000f, 1);

            UnityEngine.Color winnerColorA = new UnityEngine.Color(0.5520000f, 0.7760000f, 0.1410000f, 0);
            UnityEngine.Color loserColorA = new UnityEngine.Color(0.9290000f, 0.1090000f, 0.1410000f, 0);

            UnityEngine.Color winnerColorGlow = new UnityEngine.Color(0, 1, 0, 0.3f);
            UnityEngine.Color loserColorGlow = new UnityEngine.Color(1, 0, 0, 0.2f);

            UnityEngine.Color winnerColorGlowA = new UnityEngine.Color(0, 1, 0, 0f);
            UnityEngine.Color loserColorGlowA = new UnityEngine.Color(1, 0, 0, 0f);

            UnityEngine.Color middleColor = new UnityEngine.Color(0.58f, 0.58f, 0.58f, 1);

            Atlas atlas = Atlas.Get("raceEnding");

            // Shared easing curve parsed from a serialized key list. It is used for the car
            // slide-ins and the large glows.
            UnityEngine.AnimationCurve carCurve = LanteTra.Tools.Unity.Common.CurveDeserealize("0:-0.005291005:0.5609194:0.5609194;0.9180338:1.04513:0.05100769:0.05100769;1:0.9924587:-1.454356:-1.454356");

            // Second copy of the hexagon background that fades in from transparent white over
            // animDuration.
            Element grid = new TileTextureRect()
                .SetTexture(sharedHexoSprite.texture, sharedHexoSprite.uv, new UnityEngine.Vector2(40, 40 * sharedHexoSprite.height.value / sharedHexoSprite.width.value))
                .Style("width:100%;height:100%;color:#fff0;")
                .AppendTo(container)
                .SetName("grid")
                .Animate(animDuration, new KeyFrame[] {
                    new Animations.Color(new UnityEngine.Color(1,1,1,1))
                });

            // All comparison elements are appended here, so RemoveResult can walk its children to
            // animate them away.
            resultWindow = new Rect()
                .Style("width:0.9342sh;height:0.5960sh;center:0sh;top:0.23sh;z-index:5;")
                .AppendTo(container)
                .SetName("ResultWindow");

            Element staticticContainer = resultWindow;

            // A raceTime of -1 marks a player false start. The player's time cell then shows the
            // localized false-start text, the other numeric cells show "- - -", and the player
            // side is coloured red.
            bool falstart = progress[0].raceTime == -1;
            // First step: the player thumbnail slides in from the left edge to 0.0657 while fading
            // to opaque, with its own sound.
            actionList.Add(1.2f, () => {
                Element playerCarContainer = new TexturedRect()
                    .SetTexture(textureCarPlayer, new StyleRect(182, 0, 0, 88, SUnit.pixel))
                    .Style("top:0.0197sh;left:-0.2697sh;color:#fff0;width:0.2394sh;height:0.1157sh;z-index:15;")
                    .SetOuter(container)
                    .AppendTo(staticticContainer)
                    .Animate(animDuration * 0.8f, carCurve, new KeyFrame[] {
                        new Animations.Left(0.0657f),
                        new Animations.Color(new UnityEngine.Color(1,1,1,1))
                    });

                SoundManager.PlayIntarface("race.result_car");
            })
            .Add(0.4f, () => {
                // The large glows are always green behind the player and red behind the opponent,
                // whatever the result.
                new TexturedRect()
                    .SetSprite(atlas["winner.glow"], SpriteSetMode.textureAndSize)
                    .Style("top:-0.02sh;left:-0.08sh;color:#0f00;width:0.5262sh;height:0.4104sh;")
                    .SetOuter(container)
                    .AppendTo(staticticContainer)
                    .Animate(animDuration * 2.4f, carCurve, new KeyFrame[] {
                        new Animations.Color(winnerColorGlow)
                    });

                Element playerCarContainer = new TexturedRect()
                .SetTexture(textureCaropponent)
                    .Style("top:0.0197sh;right:-0.2697sh;color:#fff0;width:0.2394sh;height:0.1157sh;z-index:15;")
                    .SetOuter(container)
                    .AppendTo(staticticContainer)
                    .Animate(animDuration * 0.8f, carCurve, new KeyFrame[] {
                        new Animations.Right(0.0657f),
                        new Animations.Color(new UnityEngine.Color(1,1,1,1))
                    });
            })
            .Add(0.4f, () => {
                // Opponent glow plus the "vs" badge, which scales from 0 to 1.1 and then settles
                // back to 1.
                new TexturedRect()
                    .SetSprite(atlas["winner.glow"], SpriteSetMode.textureAndSize)
                    .Style("top:-0.02sh;right:-0.08sh;color:#f000;width:0.5262sh;height:0.4104sh;")
                    .SetOuter(container)
                    .AppendTo(staticticContainer)
                    .Animate(animDuration * 1.6f, carCurve, new KeyFrame[] {
                        new Animations.Color(loserColorGlow)
                    });

                SoundManager.PlayIntarface("race.result_vs");
                Element vsContainer = new Rect().Style("center:0sh;top:0.0802sh;").AppendTo(staticticContainer).Animate(animDuration * 0.6f, new KeyFrame[] {
                    new Animations.Scale(new UnityEngine.Vector2(0, 0), new UnityEngine.Vector2(1.1f, 1.1f))
                }).Animate(animDuration * 0.3f, new KeyFrame[] {
                    new Animations.Scale(new UnityEngine.Vector2(1, 1))
                });
                Element vs = new TexturedRect()
                    .SetSprite(atlas["vs"], SpriteSetMode.textureAndSize)
                    .Style("center:0sh;middle:0px;color:#fff0;")
                    .SetOuter(container)
                    .AppendTo(vsContainer)
                    .Animate(animDuration * 0.9f, new KeyFrame[] {
                        new Animations.Color(new UnityEngine.Color(1,1,1,1))
                    });
            })
            .Add(0.25f, () => {
                // Second "vs" copy grows from 1.1 to 1.5 while fading out, and its completion
                // removes its holder. This gives a pulse over the settled badge.
                Element holder = new Rect().Style("center:0sh;top:0.0802sh;").AppendTo(staticticContainer).Animate(animDuration * 0.7f, new KeyFrame[] {
                    new Animations.Scale(new UnityEngine.Vector2(1.1f, 1.1f), new UnityEngine.Vector2(1.5f, 1.5f))
                }).SetName("vsTmp");
                Element vs = new TexturedRect()
                    .SetSprite(atlas["vs"], SpriteSetMode.textureAndSize)
                    .Style("center:0px;middle:0px;color:#fffe;")
                    .SetOuter(container)
                    .AppendTo(holder)
                    .Animate(animDuration * 0.7f, () => {
                        holder.Remove();
                    }, new KeyFrame[] {
                        new Animations.Color(new UnityEngine.Color(1,1,1,0))
                    });
            })
            .Add(0.25f, () => {
                // Curve for the two dashes beside the badge, parsed from a serialized key list
                // like carCurve.
                UnityEngine.AnimationCurve middleCurve = LanteTra.Tools.Unity.Common.CurveDeserealize("0:0:0.7853724:0.7853724;0.8533048:0.9560583:0.497914:0.497914;1:1:0.1815265:0.1815265");

                // Dashes start at ±0.052sh around the badge and spread out to ±0.085.
                Element vsLeft = new TexturedRect()
                .SetSprite(atlas["vs_dash"], SpriteSetMode.textureAndSize)
                    .Style("center:0.052sh;top:0.0778sh;color:#fff1;")
                    .SetOuter(container)
                    .AppendTo(staticticContainer)
                    .Animate(animDuration * 0.4f, middleCurve, new KeyFrame[] {
                        new Animations.Center(0.085f),
                        new Animations.Color(new UnityEngine.Color(1,1,1,1))
                    });
                Element vsRight = new TexturedRect()
                    .SetSprite(atlas["vs_dash"], SpriteSetMode.textureAndSize)
                    .Style("center:-0.052sh;top:0.0778sh;color:#fff1;")
                    .SetOuter(container)
                    .AppendTo(staticticContainer)
                    .Animate(animDuration * 0.4f, middleCurve, new KeyFrame[] {
                        new Animations.Center(-0.085f),
                        new Animations.Color(new UnityEngine.Color(1,1,1,1))
                    });

                SoundManager.PlayIntarface("race.result_player_winner");
                // Outcome words under each car. The opponent's keys are swapped, so one side
                // always reads winner and the other loser, following the player's winner flag.
                Element winnerLabelContainer = new Rect().Style("left:0.1763sh;top:0.162sh;").AppendTo(staticticContainer).Animate(animDuration * 0.6f, new KeyFrame[] {
                    new Animations.Scale(new UnityEngine.Vector2(1.3f, 1.3f), new UnityEngine.Vector2(1, 1))
                }).SetName("winnerLabel");
                Label winnerLabel = new Label(font, new Unit(0.027f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                    .SetLineHeight(1)
                    .SDF_SetThreshold(0.13f, 0.5f)
                    .SetText(Localization.GetString(progress[0].winner ? "race.ending.winner" : "race.ending.loser"), false)
                    .Style("width:0.2447sh;height:0.0328sh;center:0px;middle:0px;color:#fff0;")
                    .AppendTo(winnerLabelContainer)
                    .SetOuter(true)
                    .Animate(animDuration * 0.6f, new KeyFrame[] {
                        new Animations.Color(new UnityEngine.Color(1,1,1,0.9f))
                    }) as Label;

                winnerLabelContainer = new Rect().Style("right:0.1763sh;top:0.162sh;").AppendTo(staticticContainer).Animate(animDuration * 0.6f, new KeyFrame[] {
                    new Animations.Scale(new UnityEngine.Vector2(1.3f, 1.3f), new UnityEngine.Vector2(1, 1))
                }).SetName("loserLabel");
                Label loserLabel = new Label(font, new Unit(0.027f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                    .SetLineHeight(1)
                    .SDF_SetThreshold(0.13f, 0.5f)
                    .SetText(Localization.GetString(progress[0].winner ? "race.ending.loser" : "race.ending.winner"), false)
                    .Style("width:0.2447sh;height:0.0328sh;center:0px;middle:0px;color:#fff0;")
                    .AppendTo(winnerLabelContainer)
                    .SetOuter(true)
                    .Animate(animDuration * 0.6f, new KeyFrame[] {
                        new Animations.Color(new UnityEngine.Color(1,1,1,0.9f))
                    }) as Label;
            })
            .Add(0.3f, () => {
                // Name row: a localized player caption on the left and race.activity.opponent.name
                // on the right.
                Element winnerLabelContainer = new Rect().Style("left:0.1763sh;top:0.190sh;").AppendTo(staticticContainer).Animate(animDuration * 0.6f, new KeyFrame[] {
                    new Animations.Scale(new UnityEngine.Vector2(1.3f, 1.3f), new UnityEngine.Vector2(1, 1))
                }).SetName("winnerLabel");
                Label winnerLabel = new Label(font, new Unit(0.045f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                    .SetLineHeight(1)
                    .SDF_SetThreshold(0.1f, 0.5f)
                    .SetText(Localization.GetString("race.ending.player"), false)
                    .Style("width:0.40sh;height:0.0328sh;center:0px;middle:0px;color:#fff0;")
                    .AppendTo(winnerLabelContainer)
                    .SetOuter(true)
                    .Animate(animDuration * 0.6f, new KeyFrame[] {
                        new Animations.Color(new UnityEngine.Color(1,1,1,1))
                    }) as Label;

                winnerLabelContainer = new Rect().Style("right:0.1763sh;top:0.190sh;").AppendTo(staticticContainer).Animate(animDuration * 0.6f, new KeyFrame[] {
                    new Animations.Scale(new UnityEngine.Vector2(1.3f, 1.3f), new UnityEngine.Vector2(1, 1))
                }).SetName("loserLabel");
                Label loserLabel = new Label(font, new Unit(0.045f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                    .SetLineHeight(1)
                    .SDF_SetThreshold(0.1f, 0.5f)
                    .SetText(race.activity.opponent.name, false)
                    .Style("width:0.40sh;height:0.0328sh;center:0px;middle:0px;color:#fff0;")
                    .AppendTo(winnerLabelContainer)
                    .SetOuter(true)
                    .Animate(animDuration * 0.6f, new KeyFrame[] {
                        new Animations.Color(new UnityEngine.Color(1,1,1,1))
                    }) as Label;

                // Grey caption for the centre column, which holds the difference in race time.
                winnerLabelContainer = new Rect().Style("center:0sh;top:0.195sh;").AppendTo(staticticContainer).Animate(animDuration * 0.6f, new KeyFrame[] {
                    new Animations.Scale(new UnityEngine.Vector2(1.3f, 1.3f), new UnityEngine.Vector2(1, 1))
                }).SetName("diffLabel");
                loserLabel = new Label(font, new Unit(0.04f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                    .SetLineHeight(1)
                    .SDF_SetThreshold(0.1f, 0.5f)
                    .SetText(Localization.GetString("race.ending.difference"), false)
                    .Style("width:0.2447sh;height:0.0328sh;center:0px;middle:0px;color:#9990;")
                    .AppendTo(winnerLabelContainer)
                    .SetOuter(true)
                    .Animate(animDuration * 0.6f, new KeyFrame[] {
                        new Animations.Color(middleColor)
                    }) as Label;
            })
            .Add(0.3f, () => {
                SoundManager.PlayIntarface("race.result_hit");
                // A negative value means the player was faster. For example 10.200 against 10.500
                // gives -0.300, which turns the player cell green, the opponent cell red, and
                // shows "-0.300" in green in the centre.
                float timeFinalDif = progress[0].raceTime - progress[1].raceTime;
                Element winnerLabelContainer = new Rect().Style("left:0.1763sh;top:0.240sh;").AppendTo(staticticContainer).Animate(animDuration * 0.6f, new KeyFrame[] {
                    new Animations.Scale(new UnityEngine.Vector2(1.3f, 1.3f), new UnityEngine.Vector2(1, 1))
                }).SetName("winnerLabel");
                Label winnerLabel = new Label(font, new Unit(0.06f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                    .SetLineHeight(1)
                    .SDF_SetThreshold(0.08f, 0.5f)
                    .SetText(falstart ? Localization.GetString("race.ending.folstart") : progress[0].raceTime.ToString("0.000"), false)
                    .Style("width:0.2447sh;height:0.0328sh;center:0px;middle:0px;")
                    .AppendTo(winnerLabelContainer)
                    .SetOuter(true) as Label;
                Element glow = new TexturedRect()
                    .SetSprite(atlas["winner.glow.small"], SpriteSetMode.textureAndSize)
                    .Style("center:0px;top:-0.065sh;color:#0f00;width:0.3682sh;height:0.175sh;")
                    .SetOuter(container)
                    .AppendTo(winnerLabelContainer);
                // Ties (difference 0) fall into the else branch, so on equal times the player is
                // shown red and the opponent green.
                if (timeFinalDif < 0 && !falstart) {
                    winnerLabel.Animate(animDuration * 0.6f, new KeyFrame[] {
                        new Animations.Color(winnerColorA, winnerColor)
                    });
                    glow.Animate(animDuration * 1.5f, new KeyFrame[] {
                        new Animations.Color(winnerColorGlowA, winnerColorGlow)
                    });
                }
                else {
                    winnerLabel.Animate(animDuration * 0.6f, new KeyFrame[] {
                        new Animations.Color(loserColorA, loserColor)
                    });
                    glow.Animate(animDuration * 1.5f, new KeyFrame[] {
                        new Animations.Color(loserColorGlowA, loserColorGlow)
                    });
                }


                winnerLabelContainer = new Rect().Style("right:0.1763sh;top:0.240sh;").AppendTo(staticticContainer).Animate(animDuration * 0.6f, new KeyFrame[] {
                    new Animations.Scale(new UnityEngine.Vector2(1.3f, 1.3f), new UnityEngine.Vector2(1, 1))
                }).SetName("loserLabel");
                Label loserLabel = new Label(font, new Unit(0.06f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                    .SetLineHeight(1)
                    .SDF_SetThreshold(0.08f, 0.5f)
                    .SetText(falstart ? "- - -" : progress[1].raceTime.ToString("0.000"), false)
                    .Style("width:0.2447sh;height:0.0328sh;center:0px;middle:0px;")
                    .AppendTo(winnerLabelContainer)
                    .SetOuter(true) as Label;
                glow = new TexturedRect()
                    .SetSprite(atlas["winner.glow.small"], SpriteSetMode.textureAndSize)
                    .Style("center:0px;top:-0.065sh;color:#0f00;width:0.3682sh;height:0.175sh;")
                    .SetOuter(container)
                    .AppendTo(winnerLabelContainer);
                // Exact complement of the player condition above, so the two sides always get
                // opposite colours.
                if (timeFinalDif >= 0 || falstart) {
                    loserLabel.Animate(animDuration * 0.6f, new KeyFrame[] {
                        new Animations.Color(winnerColorA, winnerColor)
                    });
                    glow.Animate(animDuration * 1.5f, new KeyFrame[] {
                        new Animations.Color(winnerColorGlowA, winnerColorGlow)
                    });
                }
                else {
                    loserLabel.Animate(animDuration * 0.6f, new KeyFrame[] {
                        new Animations.Color(loserColorA, loserColor)
                    });
                    glow.Animate(animDuration * 1.5f, new KeyFrame[] {
                        new Animations.Color(loserColorGlowA, loserColorGlow)
                    });
                }

                winnerLabelContainer = new Rect().Style("center:0sh;top:0.240sh;").AppendTo(staticticContainer).Animate(animDuration * 0.6f, new KeyFrame[] {
                    new Animations.Scale(new UnityEngine.Vector2(1.3f, 1.3f), new UnityEngine.Vector2(1, 1))
                }).SetName("reactionLabel");
                // The difference is printed with its sign, player minus opponent, to three
                // decimals.
                winnerLabel = new Label(font, new Unit(0.06f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                    .SetLineHeight(1)
                    .SDF_SetThreshold(0.08f, 0.5f)
                    .SetText(falstart ? "- - -" : timeFinalDif.ToString("0.000"), false)
                    .Style("width:0.2447sh;height:0.0328sh;center:0px;middle:0px;")
                    .AppendTo(winnerLabelContainer)
                    .SetOuter(true) as Label;

                if (timeFinalDif < 0 && !falstart) {
                    winnerLabel.Animate(animDuration * 0.6f, new KeyFrame[] {
                        new Animations.Color(winnerColorA, winnerColor)
                    });
                }
                else {
                    winnerLabel.Animate(animDuration * 0.6f, new KeyFrame[] {
                        new Animations.Color(loserColorA, loserColor)
                    });
                }
            })
            .Add(0.4f, () => {
                // The splitter is twice the sprite's width. Its left half uses the sprite and its
                // right half a copy flipped with FlopU.
                Element splitter = new Rect().SetName("splitter").Style("top:0.305sh;center:0sh;").AppendTo(staticticContainer);
                AtlasSprite splitterSprite = atlas["splitter"];
                splitter.height = splitterSprite.height;
                splitter.width = splitterSprite.width * 2;
                new TexturedRect().SetSprite(splitterSprite, SpriteSetMode.textureAndSize).Style("left:0px;").AppendTo(splitter);
                new TexturedRect().SetSprite(splitterSprite.FlopU(), SpriteSetMode.textureAndSize).Style("right:0px;").AppendTo(splitter);

            })
            .Add(0.2f, () => {
                SoundManager.PlayIntarface("race.result_hit");
                // Reaction row follows the race-time row's pattern: a lower player reaction gives
                // a negative difference and a green player cell.
                float timeFinalDif = progress[0].reaction - progress[1].reaction;
                Element winnerLabelContainer = new Rect().Style("left:0.1763sh;top:0.34sh;").AppendTo(staticticContainer).Animate(animDuration * 0.6f, new KeyFrame[] {
                    new Animations.Scale(new UnityEngine.Vector2(1.3f, 1.3f), new UnityEngine.Vector2(1, 1))
                }).SetName("winnerLabel");
                Label winnerLabel = new Label(font, new Unit(0.05f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                    .SetLineHeight(1)
                    .SDF_SetThreshold(0.1f, 0.5f)
                    .SetText(falstart ? "- - -" : progress[0].reaction.ToString("0.000"), false)
                    .Style("width:0.2447sh;height:0.0328sh;center:0px;middle:0px;color:#8dc63f00;")
                    .AppendTo(winnerLabelContainer)
                    .SetOuter(true) as Label;
                Element glow = new TexturedRect()
                    .SetSprite(atlas["winner.glow.small"], SpriteSetMode.textureAndSize)
                    .Style("center:0px;top:-0.075sh;color:#0f00;width:0.3682sh;height:0.175sh;")
                    .SetOuter(container)
                    .AppendTo(winnerLabelContainer);
                if (timeFinalDif < 0 && !falstart) {
                    winnerLabel.Animate(animDuration * 0.6f, new KeyFrame[] {
                        new Animations.Color(winnerColorA, winnerColor)
                    });
                    glow.Animate(animDuration * 1.5f, new KeyFrame[] {
                        new Animations.Color(winnerColorGlowA, winnerColorGlow)
                    });
                }
                else {
                    winnerLabel.Animate(animDuration * 0.6f, new KeyFrame[] {
                        new Animations.Color(loserColorA, loserColor)
                    });
                    glow.Animate(animDuration * 1.5f, new KeyFrame[] {
                        new Animations.Color(loserColorGlowA, loserColorGlow)
                    });
                }

                winnerLabelContainer = new Rect().Style("right:0.1763sh;top:0.34sh;").AppendTo(staticticContainer).Animate(animDuration * 0.6f, new KeyFrame[] {
                    new Animations.Scale(new UnityEngine.Vector2(1.3f, 1.3f), new UnityEngine.Vector2(1, 1))
                }).SetName("loserLabel");
                Label loserLabel = new Label(font, new Unit(0.05f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                    .SetLineHeight(1)
                    .SDF_SetThreshold(0.1f, 0.5f)
                    .SetText(falstart ? "- - -" : progress[1].reaction.ToString("0.000"), false)
                    .Style("width:0.2447sh;height:0.0328sh;center:0px;middle:0px;color:#ed1c2400;")
                    .AppendTo(winnerLabelContainer)
                    .SetOuter(true) as Label;
                glow = new TexturedRect()
                    .SetSprite(atlas["winner.glow.small"], SpriteSetMode.textureAndSize)
                    .Style("center:0px;top:-0.075sh;color:#0f00;width:0.3682sh;height:0.175sh;")
                    .SetOuter(container)
                    .AppendTo(winnerLabelContainer);
                if (timeFinalDif >= 0 || falstart) {
                    loserLabel.Animate(animDuration * 0.6f, new KeyFrame[] {
                        new Animations.Color(winnerColorA, winnerColor)
                    });
                    glow.Animate(animDuration * 1.5f, new KeyFrame[] {
                        new Animations.Color(winnerColorGlowA, winnerColorGlow)
                    });
                }
                else {
                    loserLabel.Animate(animDuration * 0.6f, new KeyFrame[] {
                        new Animations.Color(loserColorA, loserColor)
                    });
                    glow.Animate(animDuration * 1.5f, new KeyFrame[] {
                        new Animations.Color(loserColorGlowA, loserColorGlow)
                    });
                }

                winnerLabelContainer = new Rect().Style("center:0sh;top:0.34sh;").AppendTo(staticticContainer).Animate(animDuration * 0.6f, new KeyFrame[] {
                    new Animations.Scale(new UnityEngine.Vector2(1.3f, 1.3f), new UnityEngine.Vector2(1, 1))
                }).SetName("reactionLabel");
                winnerLabel = new Label(font, new Unit(0.04f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                    .SetLineHeight(1)
                    .SDF_SetThreshold(0.1f, 0.5f)
                    .SetText(Localization.GetString("race.ending.reaction"), false)
                    .Style("width:0.2447sh;height:0.0328sh;center:0px;middle:0px;color:#9990;")
                    .AppendTo(winnerLabelContainer)
                    .SetOuter(true)
                    .Animate(animDuration * 0.6f, new KeyFrame[] {
                        new Animations.Color(middleColor)
                    }) as Label;
            })
            .Add(0.2f, () => {
                SoundManager.PlayIntarface("race.result_hit");
                // 0-100 row with the same colouring rule, comparing progress[0].to100 with
                // progress[1].to100.
                float timeFinalDif = progress[0].to100 - progress[1].to100;
                Element winnerLabelContainer = new Rect().Style("left:0.1763sh;top:0.42sh;").AppendTo(staticticContainer).Animate(animDuration * 0.6f, new KeyFrame[] {
                    new Animations.Scale(new UnityEngine.Vector2(1.3f, 1.3f), new UnityEngine.Vector2(1, 1))
                }).SetName("winnerLabel");
                Label winnerLabel = new Label(font, new Unit(0.05f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                    .SetLineHeight(1)
                    .SDF_SetThreshold(0.1f, 0.5f)
                    .SetText(falstart ? "- - -" : progress[0].to100.ToString("0.000"), false)
                    .Style("width:0.2447sh;height:0.0328sh;center:0px;middle:0px;color:#8dc63f00;")
                    .AppendTo(winnerLabelContainer)
                    .SetOuter(true) as Label;
                Element glow = new TexturedRect()
                    .SetSprite(atlas["winner.glow.small"], SpriteSetMode.textureAndSize)
                    .Style("center:0px;top:-0.075sh;color:#0f00;width:0.3682sh;height:0.175sh;")
                    .SetOuter(container)
                    .AppendTo(winnerLabelContainer);
                if (timeFinalDif < 0 && !falstart) {
                    winnerLabel.Animate(animDuration * 0.6f, new KeyFrame[] {
                        new Animations.Color(winnerColorA, winnerColor)
                    });
                    glow.Animate(animDuration * 1.5f, new KeyFrame[] {
                        new Animations.Color(winnerColorGlowA, winnerColorGlow)
                    });
                }
                else {
                    winnerLabel.Animate(animDuration * 0.6f, new KeyFrame[] {
                        new Animations.Color(loserColorA, loserColor)
                    });
                    glow.Animate(animDuration * 1.5f, new KeyFrame[] {
                        new Animations.Color(loserColorGlowA, loserColorGlow)
                    });
                }


                winnerLabelContainer = new Rect().Style("right:0.1763sh;top:0.42sh;").AppendTo(staticticContainer).Animate(animDuration * 0.6f, new KeyFrame[] {
                    new Animations.Scale(new UnityEngine.Vector2(1.3f, 1.3f), new UnityEngine.Vector2(1, 1))
                }).SetName("loserLabel");
                Label loserLabel = new Label(font, new Unit(0.05f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                    .SetLineHeight(1)
                    .SDF_SetThreshold(0.1f, 0.5f)
                    .SetText(falstart ? "- - -" : progress[1].to100.ToString("0.000"), false)
                    .Style("width:0.2447sh;height:0.0328sh;center:0px;middle:0px;color:#ed1c2400;")
                    .AppendTo(winnerLabelContainer)
                    .SetOuter(true) as Label;
                glow = new TexturedRect()
                    .SetSprite(atlas["winner.glow.small"], SpriteSetMode.textureAndSize)
                    .Style("center:0px;top:-0.075sh;color:#0f00;width:0.3682sh;height:0.175sh;")
                    .SetOuter(container)
                    .AppendTo(winnerLabelContainer);
                if (timeFinalDif >= 0 || falstart) {
                    loserLabel.Animate(animDuration * 0.6f, new KeyFrame[] {
                        new Animations.Color(winnerColorA, winnerColor)
                    });
                    glow.Animate(animDuration * 1.5f, new KeyFrame[] {
                        new Animations.Color(winnerColorGlowA, winnerColorGlow)
                    });
                }
                else {
                    loserLabel.Animate(animDuration * 0.6f, new KeyFrame[] {
                        new Animations.Color(loserColorA, loserColor)
                    });
                    glow.Animate(animDuration * 1.5f, new KeyFrame[] {
                        new Animations.Color(loserColorGlowA, loserColorGlow)
                    });
                }

                winnerLabelContainer = new Rect().Style("center:0sh;top:0.42sh;").AppendTo(staticticContainer).Animate(animDuration * 0.6f, new KeyFrame[] {
                    new Animations.Scale(new UnityEngine.Vector2(1.3f, 1.3f), new UnityEngine.Vector2(1, 1))
                }).SetName("reactionLabel");
                winnerLabel = new Label(font, new Unit(0.04f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                    .SetLineHeight(1)
                    .SDF_SetThreshold(0.1f, 0.5f)
                    .SetText(Localization.GetString("race.ending.0-100"), false)
                    .Style("width:0.2447sh;height:0.0328sh;center:0px;middle:0px;color:#9990;")
                    .AppendTo(winnerLabelContainer)
                    .SetOuter(true)
                    .Animate(animDuration * 0.6f, new KeyFrame[] {
                        new Animations.Color(middleColor)
                    }) as Label;
            })
            .Add(0.2f, () => {
                SoundManager.PlayIntarface("race.result_hit");
                // Clean time is race time minus reaction. For example 10.5 s with a 0.3 s reaction
                // gives 10.200.
                float rt1 = progress[0].raceTime - progress[0].reaction;
                float rt2 = progress[1].raceTime - progress[1].reaction;

                float rtDif = rt1 - rt2;

                Element winnerLabelContainer = new Rect().Style("left:0.1763sh;top:0.49sh;").AppendTo(staticticContainer).Animate(animDuration * 0.6f, new KeyFrame[] {
                    new Animations.Scale(new UnityEngine.Vector2(1.3f, 1.3f), new UnityEngine.Vector2(1, 1))
                }).SetName("winnerLabel");
                Label winnerLabel = new Label(font, new Unit(0.05f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                    .SetLineHeight(1)
                    .SDF_SetThreshold(0.1f, 0.5f)
                    .SetText(falstart ? "- - -" : rt1.ToString("0.000"), false)
                    .Style("width:0.2447sh;height:0.0328sh;center:0px;middle:0px;color:#8dc63f00;")
                    .AppendTo(winnerLabelContainer)
                    .SetOuter(true) as Label;
                Element glow = new TexturedRect()
                    .SetSprite(atlas["winner.glow.small"], SpriteSetMode.textureAndSize)
                    .Style("center:0px;top:-0.075sh;color:#0f00;width:0.3682sh;height:0.175sh;")
                    .SetOuter(container)
                    .AppendTo(winnerLabelContainer);
                if (rtDif < 0 && !falstart) {
                    winnerLabel.Animate(animDuration * 0.6f, new KeyFrame[] {
                        new Animations.Color(winnerColorA, winnerColor)
                    });
                    glow.Animate(animDuration * 1.5f, new KeyFrame[] {
                        new Animations.Color(winnerColorGlowA, winnerColorGlow)
                    });
                }
                else {
                    winnerLabel.Animate(animDuration * 0.6f, new KeyFrame[] {
                        new Animations.Color(loserColorA, loserColor)
                    });
                    glow.Animate(animDuration * 1.5f, new KeyFrame[] {
                        new Animations.Color(loserColorGlowA, loserColorGlow)
                    });
                }

                winnerLabelContainer = new Rect().Style("right:0.1763sh;top:0.49sh;").AppendTo(staticticContainer).Animate(animDuration * 0.6f, new KeyFrame[] {
                    new Animations.Scale(new UnityEngine.Vector2(1.3f, 1.3f), new UnityEngine.Vector2(1, 1))
                }).SetName("loserLabel");
                Label loserLabel = new Label(font, new Unit(0.05f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                    .SetLineHeight(1)
                    .SDF_SetThreshold(0.1f, 0.5f)
                    .SetText(falstart ? "- - -" : rt2.ToString("0.000"), false)
                    .Style("width:0.2447sh;height:0.0328sh;center:0px;middle:0px;color:#ed1c2400;")
                    .AppendTo(winnerLabelContainer)
                    .SetOuter(true) as Label;
                glow = new TexturedRect()
                    .SetSprite(atlas["winner.glow.small"], SpriteSetMode.textureAndSize)
                    .Style("center:0px;top:-0.075sh;color:#0f00;width:0.3682sh;height:0.175sh;")
                    .SetOuter(container)
                    .AppendTo(winnerLabelContainer);
                if (rtDif >= 0 || falstart) {
                    loserLabel.Animate(animDuration * 0.6f, new KeyFrame[] {
                        new Animations.Color(winnerColorA, winnerColor)
                    });
                    glow.Animate(animDuration * 1.5f, new KeyFrame[] {
                        new Animations.Color(winnerColorGlowA, winnerColorGlow)
                    });
                }
                else {
                    loserLabel.Animate(animDuration * 0.6f, new KeyFrame[] {
                        new Animations.Color(loserColorA, loserColor)
                    });
                    glow.Animate(animDuration * 1.5f, new KeyFrame[] {
                        new Animations.Color(loserColorGlowA, loserColorGlow)
                    });
                }

                winnerLabelContainer = new Rect().Style("center:0sh;top:0.49sh;").AppendTo(staticticContainer).Animate(animDuration * 0.6f, new KeyFrame[] {
                    new Animations.Scale(new UnityEngine.Vector2(1.3f, 1.3f), new UnityEngine.Vector2(1, 1))
                }).SetName("reactionLabel");
                winnerLabel = new Label(font, new Unit(0.04f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                    .SetLineHeight(1)
                    .SDF_SetThreshold(0.1f, 0.5f)
                    .SetText(Localization.GetString("race.ending.cleanTime"), false)
                    .Style("width:0.2447sh;height:0.0328sh;center:0px;middle:0px;color:#9990;")
                    .AppendTo(winnerLabelContainer)
                    .SetOuter(true)
                    .Animate(animDuration * 0.6f, new KeyFrame[] {
                        new Animations.Color(middleColor)
                    }) as Label;

                // The tap hint is created in the same step as the last row, but taps only advance
                // once the final step has set resultShow.
                continueLabel = new Label(new Unit(0.05f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                    .SetText(Localization.GetString("race.ending.tapToContinue"), false)
                    .Style("bottom:0.05sh;height:0.06sh;width:100%;color:#7770;")
                    .AppendTo(container)
                    .FadeIn(0.3f) as Label;
            })
            .Add(1, () => {
                // Taps before this point are handled by the resultPrepare case.
                state = ShowState.resultShow;
            });
        }

        /// <summary>
        /// Builds a new sequence where each direct child of resultWindow gets a 0.015 s step that
        /// slides and fades it out. After that, ShowReward is queued on the same sequence.
        /// </summary>
        void RemoveResult() {
            state = ShowState.rewardPrepare;
            ActionSequence actSec = new ActionSequence(30, true);
            actionList = actSec;

            // Shared by all the step lambdas and flipped at each centred element, so centred items
            // leave alternately right (+0.9) and left (-0.9) in the order the steps run.
            bool left = false;

            resultWindow.EachChildren(e => {
                // Marks each child as outer when it is queued, before its step runs.
                e.SetOuter(true);
                actSec.Add(0.015f, () => {
                    UnityEngine.Color col = e.color;
                    col.a = 0;
                    // Exit direction follows the element's horizontal anchoring: left-anchored
                    // items move to left -0.5, right-anchored ones to right -0.5. Other alignments
                    // only get the child fade below.
                    switch (e.GetAlignH()) {
                        case ElementAlignH.left:
                            e.Animate(0.4f, new KeyFrame[] {
                                new Animations.Left(-0.5f),
                                new Animations.Color(col)
                            });
                            break;
                        case ElementAlignH.right:
                            e.Animate(0.4f, new KeyFrame[] {
                                new Animations.Right(-0.5f),
                                new Animations.Color(col)
                            });
                            break;
                        case ElementAlignH.center:
                            e.Animate(0.4f, new KeyFrame[] {
                                new Animations.Center(left ? -0.9f : 0.9f),
                                new Animations.Color(col)
                            });
                            left = !left;
                            break;
                    }

                    e.EachChildren((child) => {
                        // Only children whose cached object has a mesh renderer are faded. Others,
                        // such as plain Rect holders, are skipped.
                        if (!child.cashedObject.CheckObjectMask(CashedObjectContent.meshRenderer)) return;
                        col = child.color;
                        col.a = 0;
                        child.Animate(0.6f, new KeyFrame[] {
                            new Animations.Color(col)
                        });
                    }, false);
                });
            }, false);

            // Runs after every fade step, on the same sequence, so the reward layout draws into an
            // emptied resultWindow.
            actSec.Add(1, () => {
                ShowReward();
            });
            // The hint fades immediately, not as a queued step, and ApplayReward later creates a
            // new one.
            continueLabel.FadeOut(0.3f);
        }

        /// <summary>
        /// Runs as a step of RemoveResult's sequence and appends more steps to it. The first step
        /// builds the layout. Each reward item then adds four steps, and a last step calls
        /// ProcessReward.
        /// </summary>
        public void ShowReward() {
            // Removes whatever is left of the comparison elements before the wider reward layout
            // is built.
            resultWindow.Empty();

            Atlas atlas = Atlas.Get("raceEnding");
            Font font = Font.Get(null);

            Element leftContainer = null;
            Element rightContainer = null;

            resultWindow.width = new Unit(1.33f, SUnit.screenHeight);

            // This local shadows the progress field inside ShowReward and its lambdas. It is used
            // for the experience bar, while reward items are read from race.members[0].progress.
            LevelProgress progress = PlayerState.GetLevelProgress();

            Atlas sharedAtlas = Atlas.Get("shared");

            // leftContainer and rightContainer are only assigned when this step runs. The per-item
            // steps read them through the closure, so they must stay queued after this step.
            actionList.Add(0.5f, () => {
                Element splitter = new TexturedRect()
                    .SetSprite(atlas["splitter.v"], SpriteSetMode.textureAndSize)
                    .Style("center:0px;middle:0.1sh;color:#fff1;")
                    .Animate(0.3f, new KeyFrame[] {
                        new Animations.Middle(-0.03f),
                        new Animations.Color(UnityEngine.Color.white),
                    }).AppendTo(resultWindow)
                    .SetName("splitter");

                leftContainer = new Rect()
                    .SetName("leftContainer")
                    .Style("height:0.552sh;width:0.640sh;color:#fff1;")
                    .AppendTo(resultWindow);

                rightContainer = new Rect()
                    .SetName("rightContainer")
                    .Style("height:0.552sh;width:0.640sh;color:#fff1;right:0px;")
                    .AppendTo(resultWindow);

                Element headerBack = new TexturedRect()
                    .SetSprite(atlas["reward.header.back"], SpriteSetMode.textureAndSize)
                    .Style("width:100%;height:0.0723sh;top:0.0sh;")
                    .AppendTo(resultWindow)
                    .SetName("titleBack")
                    .Animate(0.4f, new KeyFrame[] {
                        new Animations.Color(UnityEngine.Color.white),
                    });

                Element headerSplitter = new StretchHorizontal(new LanteTra.UI.Unit(0.2f, LanteTra.UI.SUnit.screenHeight))
                    .SetSprite(atlas["reward.header.splitter"], new LanteTra.UI.Unit(30))
                    .Style("left:0px;width:100%;bottom:0px;")
                    .AppendTo(headerBack)
                    .Animate(0.6f, new KeyFrame[]{
                        new Animations.Color(UnityEngine.Color.white),
                    });

                Label headerText = (new Label(font, new Unit(0.064f, SUnit.screenHeight), TextAlign.left, TextVAlign.top))
                    .SetLineHeight(1)
                    .SDF_SetThreshold(0.1f, 0.5f)
                    .SetText(Localization.GetString("race.ending.reward.2"), false)
                    .Style("width:0.2447sh;height:0.0328sh;left:0.04sh;top:0.02sh;color:#fff0;")
                    .Animate(0.4f, new KeyFrame[] {
                        new Animations.Top(-0.007f),
                        new Animations.Color(UnityEngine.Color.white),
                    })
                    .AppendTo(headerBack) as Label;

                // Experience bar track, 0.4015sh wide. The morph matrix shear is applied to the
                // track and both of its fill layers alike.
                expaBG = new StretchHorizontal(new Unit(0.00789f, SUnit.screenHeight))
                    .SetSprite(atlas["level.back"], new LanteTra.UI.Unit(6))
                    .Style("width:0.4015sh;center:0px;top:0.37sh;")
                    .Render_VertexProcessing(RMode_VetrexProcess.morphMatrix)
                    .SetMatrixMeshModif(new UnityEngine.Vector4(0, 0, -0.3f, 0))
                    .AppendTo(rightContainer);
                expaCurrent = new StretchHorizontal(new Unit(0.00789f, SUnit.screenHeight))
                    .SetSprite(atlas["level.current"], new Unit(6))
                    .Render_VertexProcessing(RMode_VetrexProcess.morphMatrix)
                    .SetMatrixMeshModif(new UnityEngine.Vector4(0, 0, -0.3f, 0))
                    .AppendTo(expaBG);
                // The fill maps level progress onto 0.015 to 0.4015 sh, so an empty level still
                // shows a sliver. Progress 0.5, for example, gives 0.015 + 0.3865 * 0.5 = 0.20825
                // sh.
                expaCurrent.width = new Unit(UnityEngine.Mathf.Lerp(0.015f, 0.4015f, progress.progress), SUnit.screenHeight);

                // Child of expaCurrent anchored to its right edge, so it marks the newly gained
                // part at the end of the fill. It stays hidden until the first reward step shows
                // it.
                expaDelta = new StretchHorizontal(new Unit(0.00789f, SUnit.screenHeight))
                    .SetSprite(atlas["level.delta"], new Unit(6))
                    .Style("width:0.13sh;right:-0.px;z-index:10;")
                    .Render_VertexProcessing(RMode_VetrexProcess.morphMatrix)
                    .SetMatrixMeshModif(new UnityEngine.Vector4(0, 0, -0.3f, 0))
                    .AppendTo(expaCurrent)
                    .Hide();

                // Current and next level numbers at the ends of the bar, read from
                // PlayerState.level before any experience is added.
                levelCurrent = new Label(font, new Unit(0.05f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                    .SetLineHeight(1)
                    .SDF_SetThreshold(0.1f, 0.5f)
                    .SetText(PlayerState.level.ToString(), false)
                    .SDF_Effect_Stroke(UnityEngine.Color.black, 0.3f, 0.7f)
                    .Style("width:0.06sh;height:0.05sh;left:0.058sh;top:0.355sh;color:#fff0;")
                    .Animate(0.4f, new KeyFrame[] {
                        new Animations.Color(UnityEngine.Color.white),
                    })
                    .AppendTo(rightContainer).SetOuter(container) as Label;
                levelNext = new Label(font, new Unit(0.05f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                    .SetLineHeight(1)
                    .SDF_SetThreshold(0.1f, 0.5f)
                    .SetText((PlayerState.level + 1).ToString(), false)
                    .SDF_Effect_Stroke(UnityEngine.Color.black, 0.3f, 0.7f)
                    .Style("width:0.06sh;height:0.05sh;left:0.514sh;top:0.355sh;color:#fff0;")
                    .Animate(0.4f, new KeyFrame[] {
                        new Animations.Color(UnityEngine.Color.white),
                    })
                    .AppendTo(rightContainer).SetOuter(container) as Label;

                Element moneyHolder = new TexturedRect()
                    .SetSprite(atlas["reward.digit.holder"], SpriteSetMode.textureAndSize)
                    .Style("width:0.5sh;color:#fff0;center:0px;top:0.125sh;")
                    .Animate(0.5f, new KeyFrame[] {
                        new Animations.Color(UnityEngine.Color.white),
                    })
                    .AppendTo(rightContainer)
                    .SetName("silverHolder");

                new TexturedRect()
                    .SetSprite(sharedAtlas["icon.silver.45"], SpriteSetMode.textureAndSize)
                    .Style("left:0.15sh;top:0.02sh;color:#fff0;")
                    .AppendTo(moneyHolder)
                    .SetName("icon");

                // Starts empty and transparent. The silver incrementor's onUpdate fills it with
                // the formatted running total and shows it.
                totalSilver = new Label(font, new Unit(0.07f, SUnit.screenHeight), TextAlign.left, TextVAlign.top)
                    .MakeDynamic()
                    .SetLineHeight(1)
                    .SDF_SetThreshold(0.1f, 0.5f)
                    .SetAutosize(false, false)
                    .SetTextAreaSize(new UnityEngine.Vector2(400, 60))
                    .SetText("", false)
                    .Style("width:0.06sh;height:0.05sh;left:0.22sh;top:0.003sh;color:#fff0;")
                    .Animate(0.4f, new KeyFrame[] {
                        new Animations.Color(UnityEngine.Color.white),
                    })
                    .AppendTo(moneyHolder) as Label;

                Element expaHolder = new TexturedRect()
                    .SetSprite(atlas["reward.digit.holder"], SpriteSetMode.textureAndSize)
                    .Style("width:0.5sh;color:#fff0;center:0px;top:0.240sh;")
                    .Animate(0.5f, new KeyFrame[] {
                        new Animations.Color(UnityEngine.Color.white),
                    })
                    .AppendTo(rightContainer)
                    .SetName("cogsHolder");

                new TexturedRect()
                    .SetSprite(sharedAtlas["icon.expa.45"], SpriteSetMode.textureAndSize)
                    .Style("left:0.15sh;top:0.02sh;color:#fff0;")
                    .AppendTo(expaHolder)
                    .SetName("icon");

                // Counterpart of totalSilver for experience, fed by cogsIncrement.
                totalCogs = new Label(font, new Unit(0.07f, SUnit.screenHeight), TextAlign.left, TextVAlign.top)
                    .MakeDynamic()
                    .SetLineHeight(1)
                    .SDF_SetThreshold(0.1f, 0.5f)
                    .SetAutosize(false, false)
                    .SetTextAreaSize(new UnityEngine.Vector2(400, 60))
                    .SetText("", false)
                    .Style("width:0.06sh;height:0.05sh;left:0.22sh;top:0.003sh;color:#fff0;")
                    .Animate(0.4f, new KeyFrame[] {
                        new Animations.Color(UnityEngine.Color.white),
                    })
                    .AppendTo(expaHolder) as Label;
            });
            // Items are added in a fixed order: outcome, heating, start, best shifts, good shifts,
            // style. Every item but style adds fixed silver and experience. Style is applied last,
            // as a percentage of what came before.
            List<RewardItem> rewardList = new List<RewardItem>(5);
            ProgressState stats = race.members[0].progress;


            // There is always exactly one outcome item, using the activity's win or lose payout.
            if (stats.winner) {
                rewardList.Add(new RewardItem("reward.icon.win", Localization.GetString("race.ending.reward.win"), race.activity.winMoney, race.activity.winExpa, false));
            }
            else {
                rewardList.Add(new RewardItem("reward.icon.win", Localization.GetString("race.ending.reward.lose"), race.activity.looseMoney, race.activity.looseExpa, false));
            }

            // Heating pays 100 silver and 12 experience at exactly 1, 75 and 6 from 0.75, 50 and 3
            // from 0.5, and nothing below 0.5.
            if (stats.heatingState == 1) {
                rewardList.Add(new RewardItem("reward.icon.heating", Localization.GetString("race.ending.reward.heatBest"), 100, 12, false));
            }
            else if (stats.heatingState >= 0.75) {
                rewardList.Add(new RewardItem("reward.icon.heating", Localization.GetString("race.ending.reward.heatGood"), 75, 6, false));
            }
            else if (stats.heatingState >= 0.5) {
                rewardList.Add(new RewardItem("reward.icon.heating", Localization.GetString("race.ending.reward.heatNormal"), 50, 3, false));
            }

            // startingTier 2 pays 75 and 10, tier 1 pays 50 and 5, and any other value adds no
            // item.
            if (stats.startingTier == 2) {
                rewardList.Add(new RewardItem("reward.icon.start", Localization.GetString("race.ending.reward.bestStart"), 75, 10, false));
            }
            else if (stats.startingTier == 1) {
                rewardList.Add(new RewardItem("reward.icon.start", Localization.GetString("race.ending.reward.goodStart"), 50, 5, false));
            }

            // One best shift pays 50 and 5. N shifts pay 50N silver and 4N experience under an
            // "xN" name, so 3 shifts give 150 and 12.
            if (stats.shiftingBest > 0) {
                int shifts = stats.shiftingBest;
                if (shifts == 1)
                    rewardList.Add(new RewardItem("reward.icon.shift", Localization.GetString("race.ending.reward.shift"), 50, 5, false));
                else
                    rewardList.Add(new RewardItem("reward.icon.shift", Localization.GetString("race.ending.reward.shift") + " x" + shifts, shifts * 50, shifts * 4, false));
            }

            // Good shifts pay 25 and 2 each, with the same "xN" naming once there is more than
            // one, so 4 shifts give 100 and 8.
            if (stats.shiftingGood > 0) {
                int shifts = stats.shiftingGood;
                if (shifts == 1)
                    rewardList.Add(new RewardItem("reward.icon.shift", Localization.GetString("race.ending.reward.shift.good"), 25, 2, false));
                else
                    rewardList.Add(new RewardItem("reward.icon.shift", Localization.GetString("race.ending.reward.shift.good") + " x" + shifts, shifts * 25, shifts * 2, false));
            }

            // The style rating is doubled and stored as a percentage item: rating 5 becomes 10
            // percent of the silver and experience counted before it.
            int styleRating = race.members[0].car.GetStyleRatio();

            int style = styleRating * 2;
            rewardList.Add(new RewardItem("reward.icon.style", Localization.GetString("race.ending.reward.style"), style, style, true));

            float animDuration = LanteTra.UI.GUI.active.screenHeight;

            money = 0;
            expa = 0;

            float silverToTop = LanteTra.UI.GUI.active.screenHeight;

            // Both counters restart from zero for this screen. Each SetValueSmooth call below
            // moves them toward the new running total.
            silverIncrement = new Incrementor(0.25f);
            cogsIncrement = new Incrementor(0.25f);

            silverIncrement.onUpdate = (value) => {
                totalSilver.SetText(value.ToString("N", Helpers.numberFormat), true).Show();
            };

            cogsIncrement.onUpdate = (value) => {
                totalCogs.SetText(value.ToString("N", Helpers.numberFormat), true).Show();
            };

            // Set once the bar reaches a full level. Later items then leave the bar alone even
            // though their experience still counts.
            bool levelUp = false;

            for (int i = 0; i < rewardList.Count; i++) {
                // The lambdas need their own copy of the index: a C# for loop has one i for all
                // iterations, so capturing i would give every step its final value.
                int count = i;

                RewardItem reward = rewardList[i];
                // The player hook may alter each item before its steps are queued. The percentage
                // conversion happens later, when the item's step runs.
                player.RewardProcessing(ref reward);

                Element rewHold = null;

                // Row step: a backing strip, a field sprite and the item name sliding in and
                // fading to gold.
                actionList.Add(0.25f, () => {
                    rewHold = new TexturedRect()
                        .SetSprite(atlas["reward.item.back"], SpriteSetMode.textureAndSize)
                        .Style("width:100%;top:" + ((count * 0.0644f) + 0.1f) + "sh;")
                        .AppendTo(leftContainer);

                    Element icon = new TexturedRect()
                        .SetSprite(atlas["reward.item.feild"], SpriteSetMode.textureAndSize)
                        .Style("right:0px;")
                        .AppendTo(rewHold);

                    new Label(font, new Unit(0.04f, SUnit.screenHeight), TextAlign.left, TextVAlign.top)
                        .SetLineHeight(1)
                        .SDF_SetThreshold(0.1f, 0.5f)
                        .SetText(reward.name, false)
                        .Style("width:100%;height:0.0328sh;left:0.14sh;color:#f8cb4300;top:0.0sh;")
                        .AppendTo(rewHold)
                        .Animate(0.35f, new KeyFrame[]{
                            new Animations.Left(0.075f),
                            new Animations.Color(new UnityEngine.Color(0.972f, 0.796f, 0.262f, 1f)),
                        });
                }).Add(0.15f, () => {
                    // Short flash over the row's icon slot, which fades in and then fades out and
                    // removes itself.
                    Element icon = new TexturedRect()
                        .SetSprite(atlas["reward.icon.blink"], SpriteSetMode.textureAndSize)
                        .Style("middle:0px;z-index:5;left:-0.007sh;")
                        .AppendTo(rewHold)
                        .FadeIn(0.15f)
                        .FadeRemove(0.15f);
                }).Add(0.05f, () => {
                    // Totals step: the totals glow, the item is added to the running totals, and
                    // the experience bar is updated.
                    totalSilver.Animate(0.1f, new KeyFrame[] {
                        new Animations.Label.Overglow(new UnityEngine.Color(0, 0, 0), 0.15f, 0.5f, new UnityEngine.Color(1, 1, 0), 0.15f, 0.5f),
                    });
                    totalCogs.Animate(0.1f, new KeyFrame[] {
                        new Animations.Label.Overglow(new UnityEngine.Color(0, 0, 0), 0.15f, 0.5f, new UnityEngine.Color(1, 1, 0), 0.15f, 0.5f),
                    });

                    // Percentage items are turned into absolute amounts from the totals at the
                    // moment the step runs, rounded half up. For example, 10 percent of 1,235
                    // silver gives (int)(123.5 + 0.5) = 124.
                    if (reward.isPercent) {
                        reward.money = (int)(reward.money * 0.01f * money + 0.5f);
                        reward.expa = (int)(reward.expa * 0.01f * expa + 0.5f);
                    }
                    // These are the fields, not locals, so ProcessReward and ApplayReward see the
                    // final sums.
                    money += reward.money;
                    expa += reward.expa;

                    silverIncrement.SetValueSmooth(money);
                    cogsIncrement.SetValueSmooth(expa);

                    if (!levelUp) {
                        // Both values are fractions of the level span. With min 1000, max 2000,
                        // current 1500 and 200 gained, nextLevelCore is 0.7 (fill at 0.28555sh)
                        // and expaWidth is 0.2 (delta at 0.0923sh).
                        float nextLevelCore = (progress.current + expa - progress.minExpa) / (float)(progress.maxExpa - progress.minExpa);
                        float expaWidth = expa / (float)(progress.maxExpa - progress.minExpa);

                        // On the first item the delta part appears at zero width, so it can grow
                        // from nothing.
                        if (count == 0) {
                            expaDelta.Show();
                            expaDelta.width = new Unit(0, SUnit.screenHeight);
                        }

                        // Still inside the current level: the fill and the delta widen, and the
                        // delta flashes with alpha 2 before settling back to 1.
                        if (nextLevelCore < 1) {
                            expaCurrent.Animate(0.1f, new KeyFrame[] {
                                new Animations.Width(UnityEngine.Mathf.Lerp(0.015f, 0.4015f, nextLevelCore)),
                            });
                            expaDelta.Animate(0.1f, new KeyFrame[] {
                                new Animations.Width(UnityEngine.Mathf.Lerp(0.015f, 0.4015f, expaWidth)),
                                new Animations.Color(new UnityEngine.Color(1, 1, 1, 2)),
                            });
                            expaDelta.Animate(0.1f, new KeyFrame[] {
                                new Animations.Color(new UnityEngine.Color(1, 1, 1, 1)),
                            });
                        }
                        else {
                            // The fill is clamped to full. After the delta animation, both widths
                            // are set directly to 0.4015sh and the delta fades back to normal
                            // colour.
                            nextLevelCore = 1;
                            expaCurrent.Animate(0.1f, new KeyFrame[] {
                                new Animations.Width(UnityEngine.Mathf.Lerp(0.015f, 0.4015f, nextLevelCore)),
                            });
                            expaDelta.Animate(0.1f, () => {
                                expaCurrent.width = new Unit(0.4015f, SUnit.screenHeight);
                                expaDelta.width = new Unit(0.4015f, SUnit.screenHeight);
                                expaDelta.Animate(0.6f, new KeyFrame[] {
                                    new Animations.Color(new UnityEngine.Color(1, 1, 1, 1)),
                                });
                            }, new KeyFrame[] {
                                new Animations.Width(UnityEngine.Mathf.Lerp(0.015f, 0.4015f, expaWidth)),
                                new Animations.Color(new UnityEngine.Color(1.3f, 1.3f, 1.3f, 2)),
                            });

                            // Stops any further bar updates for this screen. The level labels are
                            // not changed here.
                            levelUp = true;
                        }
                    }
                }).Add(0.07f, () => {
                    // Icon step: the item's own icon appears in the row and fades out, the item's
                    // silver value is printed in the row, and the totals glow back.
                    Element money = new TexturedRect()
                        .SetSprite(atlas[reward.icon], SpriteSetMode.textureAndSize)
                        .Style("middle:0px;left:-0.007sh;color:#ffff;tint:overlay;")
                        .AppendTo(rewHold)
                        .Animate(0.1f, new KeyFrame[] {
                            new Animations.Delay()
                        })
                        .Animate(0.6f, new KeyFrame[] {
                            new Animations.Color(new UnityEngine.Color(1, 1, 1, 0))
                        });

                    Element winnerLabelContainer = new Rect()
                        .Style("top:0.023sh;height:1px;left:0.57sh;")
                        .AppendTo(rewHold)
                        .Animate(0.3f, new KeyFrame[] {
                            new Animations.Scale(new UnityEngine.Vector2(1.3f, 1.3f), new UnityEngine.Vector2(1, 1))
                        })
                        .SetName("winnerLabel");
                    Label label = new Label(font, new Unit(0.04f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                        .SetLineHeight(1)
                        .SDF_SetThreshold(0.1f, 0.5f)
                        .Style("height:0.0328sh;center:0px;middle:-0.004sh;width:0.15sh;")
                        .AppendTo(winnerLabelContainer)
                        .SetOuter(true) as Label;
                    // The row shows only the silver amount. Experience appears only in the running
                    // total.
                    label.SetText(reward.money.ToString("N", Helpers.numberFormat), false);

                    totalSilver.Animate(0.25f, new KeyFrame[] {
                        new Animations.Label.Overglow(new UnityEngine.Color(1, 1, 0), 0.15f, 0.5f, new UnityEngine.Color(0, 0, 0), 0.15f, 0.5f),
                    });
                    totalCogs.Animate(0.25f, new KeyFrame[] {
                        new Animations.Label.Overglow(new UnityEngine.Color(1, 1, 0), 0.15f, 0.5f, new UnityEngine.Color(0, 0, 0), 0.15f, 0.5f),
                    });

                    string name = "race.result_hit";
                    // A slightly random volume and pitch keep repeated hit sounds from sounding
                    // identical.
                    float volume = UnityEngine.Random.Range(0.5f, 0.6f);
                    float pitch = UnityEngine.Random.Range(0.95f, 1.05f);

                    SoundManager.PlayIntarface(name, volume, false, 0, pitch, false);

                    // The currency icons beside the totals fade in together with the first item.
                    if (count == 0) {
                        rightContainer["silverHolder/icon"].Animate(0.3f, new KeyFrame[]{
                            new Animations.Color(UnityEngine.Color.white),
                        });
                        rightContainer["cogsHolder/icon"].Animate(0.3f, new KeyFrame[]{
                            new Animations.Color(UnityEngine.Color.white),
                        });
                    }
                });
            }

            // Queued after every item's steps, so the multiplier sees the complete totals.
            actionList.Add(0.01f, () => {
                ProcessReward();
            });
        }

        /// <summary>
        /// Asks the player hook for a final multiplier, starting at 1. A value of 1 goes straight
        /// to rewardShow and credits after 1 s. Any other value first rescales the totals on screen
        /// and waits longer before crediting.
        /// </summary>
        private void ProcessReward() {
            float rewardMultipler = 1;
            player.FinalRewardProcessing(ref rewardMultipler);

            if (rewardMultipler == 1) {
                actionList.Add(0.01f, () => {
                    state = ShowState.rewardShow;
                });
                actionList.Add(1, ApplayReward);
            }
            else {
                actionList.Add(0.01f, () => {
                    // Scaling truncates, so 333 silver at 1.5 gives 499, not 500.
                    money = (int)(money * rewardMultipler);
                    expa = (int)(expa * rewardMultipler);

                    silverIncrement.SetValueSmooth(money);
                    cogsIncrement.SetValueSmooth(expa);
                });
                // rewardShow is reached only after the rescaled totals have had time to count up,
                // and ApplayReward follows 1.8 s later.
                actionList.Add(0.8f, () => {
                    state = ShowState.rewardShow;
                });
                actionList.Add(1.8f, ApplayReward);
            }
        }

        /// <summary>
        /// Credits the totals once, reports them through Manager.Race_RewardApplayed and puts up a
        /// new tap hint. It then sets aditionRewardsProcess and enqueues the extra win rewards.
        /// </summary>
        private void ApplayReward() {
            PlayerState.AddSilver(money, CurrencyStream.in_race_reward);
            PlayerState.AddExperiance(expa);
            Manager.Race_RewardApplayed(race, money, expa);
            SoundManager.PlayIntarface("shared.money_plus");

            // A fresh hint is created because RemoveResult faded the previous one out.
            continueLabel = new Label(new Unit(0.05f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                .SetText(Localization.GetString("race.ending.tapToContinue"), false)
                .Style("bottom:0.05sh;height:0.06sh;width:100%;color:#7770;")
                .AppendTo(container)
                .FadeIn(0.3f) as Label;

            state = ShowState.aditionRewardsProcess;
            // Both extra rewards depend on progress[0].winner, the field array, so a loss enqueues
            // nothing beyond what the chest upgrade handler may have added.
            if (progress[0].winner && race.activity.addRewardInfo.id != Results.RewardActionType.none) {
                var reward = RewardAction.Create(race.activity.addRewardInfo);
                RewardAction.EnqueueRewards(reward);
            }

            if (progress[0].winner && race.activity.bonusCards != null) {
                // cardsAreRandom picks the screen: RandomCardScreen also receives the player
                // member, AllCardScreen only the card list.
                if (race.activity.cardsAreRandom) {
                    RewardAction.EnqueueRewards(new RandomCardScreen(container, race.activity.bonusCards, race.members[0]));
                }
                else {
                    RewardAction.EnqueueRewards(new AllCardScreen(container, race.activity.bonusCards));
                }
            }
        }

        /// <summary>
        /// Ends the screen: disables rewards, sets idle so taps do nothing, pops the race
        /// environment, restarts garage music at volume 0.2 and destroys both thumbnail textures
        /// before Remove. It is called directly from Tap or as the completion callback of
        /// ExecuteRewards.
        /// </summary>
        void CloseWindows() {
            RewardAction.DesableRewards();
            state = ShowState.idle;
            Helpers.PlayClickSound(SoundActionID.escapeButton);
            LanteTra.Environment.PopEnvironment();
            MusicManager.correntVolume = 0.2f;
            MusicManager.Play("garage_1", null);
            UnityEngine.Object.Destroy(textureCarPlayer);
            UnityEngine.Object.Destroy(textureCaropponent);
            // Remove releases the event subscription and the atlas lock taken in the constructor.
            Remove();
        }

        /// <summary>
        /// While extra reward screens run, state is idle, so taps on the container are ignored.
        /// ExecuteRewards gets CloseWindows as its completion callback.
        /// </summary>
        void ProcessAdditionRewards() {
            state = ShowState.idle;

            container.Empty();
            RewardAction.ExecuteRewards(container, CloseWindows);
        }

        /// <summary>
        /// Undoes the constructor's chest event subscription and atlas lock. It is public and is
        /// also reached through CloseWindows.
        /// </summary>
        public void Remove() {
            Manager.onChest_TierUpgraded -= this.Manager_onChest_TierUpgraded;
            Atlas.UnlockTemporary("raceEnding");
        }

        /// <summary>
        /// Phases in the order the screen passes through them: title, comparison build-up,
        /// comparison shown, reward counting, rewards shown, extra rewards, closing and idle.
        /// </summary>
        enum ShowState {
            prepare,
            resultPrepare,
            resultShow,
            rewardPrepare,
            rewardShow,
            aditionRewardsProcess,
            action_close,
            idle
        }
    }
}
