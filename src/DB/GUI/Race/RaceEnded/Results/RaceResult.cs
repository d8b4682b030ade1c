/*
 * Builds and plays the animated end-of-race result screen for a two-member drag race, setting the
 * player (member 0) against the opponent (member 1). The constructor snapshots both members'
 * progress, renders their car thumbnails and sets up the color palette. Execute draws the title,
 * then queues each later visual step on one shared ActionSequence: the car and versus intro from
 * AddTitle, one main time row plus three extra rows chosen by drag mode, and finally the
 * tap-to-continue label. A tap before the last step runs completes the queue and stops animations;
 * a tap after it clears the screen and reports completion.
 */
using System;
using UnityEngine;
using LanteTra;
using LanteTra.UI;
using Rect = LanteTra.UI.Rect;
using Event = LanteTra.UI.Event;

namespace DB.GUI.Race.RaceEnded.Results
{
    using Activty;
    using DB.Race;
    using Cars;
    using Animations = LanteTra.UI.Animations;

    /// <summary>
    /// Reward step shown after a race ends; every row compares member 0's value with member 1's,
    /// and a lower value counts as better for member 0.
    /// </summary>
    public class RaceResult : RewardAction
    {
        //components
        Element               title;
        /// <summary>
        /// Progress of member 0 at index 0 and member 1 at index 1; every comparison method and
        /// winner check reads from this array.
        /// </summary>
        ProgressState[]        membersProgres;

        Race                   race;
        /// <summary>
        /// Timed queue that every visual step is added to; it is created in AddTitle, so no
        /// comparison may be queued before AddTitle runs.
        /// </summary>
        ActionSequence        actionList;

        //global attributes
        Color                 winnerColor;
        Color                 loserColor;

        /// <summary>
        /// Same RGB as the solid colors but with alpha 0, used as the start value so labels fade in
        /// to their final tint.
        /// </summary>
        Color                 winnerColorA;
        Color                 loserColorA;

        /// <summary>
        /// Translucent glow tints for the sprites behind each value; the matching A fields below
        /// are their fully transparent starting points.
        /// </summary>
        Color                 winnerColorGlow;
        Color                 loserColorGlow;

        Color                 winnerColorGlowA;
        Color                 loserColorGlowA;

        /// <summary>
        /// Gray for the small row captions and the difference header between the two columns.
        /// </summary>
        Color                 middleColor;

        Color                 neutralColorA;
        Color                 neutralColor;
        Color                 neutralColorGlowA;
        Color                 neutralColorGlow;

        //gui components                
        Atlas                 raceEndedAtlas;

        /// <summary>
        /// Localized header above the difference column; it is drawn only when the lookup returned
        /// non-null.
        /// </summary>
        string                diffelenseText;

        /// <summary>
        /// Becomes true one update after the continue label appears, and switches ParentTap from
        /// skipping the sequence to closing the screen.
        /// </summary>
        bool                  outputComplited;
        /// <summary>
        /// 182x88 ARGB32 thumbnails filled by PrepareCarThumbs and destroyed by RemoveCarThumbs.
        /// </summary>
        Texture2D             textureCarPlayer;
        Texture2D             textureCaropponent;


        /// <summary>
        /// True when member 0's race time is -1; every row then shows the false-start text and
        /// dashes and is colored as a loss.
        /// </summary>
        bool                  falstart;

        string                folstartString;

        /// <summary>
        /// Panel that holds the intro, rows and splitter; RemoveResult animates its direct children
        /// away.
        /// </summary>
        Element               statisticContainer;
        /// <summary>
        /// Count of extra rows added so far, used to stack each new row 0.07 screen heights below
        /// the previous one.
        /// </summary>
        int                   additionIndex;

        Element               continueLabel;

        /// <summary>
        /// Delegate that, for elements holding a mesh renderer, starts them as transparent white
        /// and fades them to opaque white over 0.6 seconds.
        /// </summary>
        static Action<Element> amb = ( e ) => { if (e.cashedObject.CheckObjectMask( CashedObjectContent.meshRenderer ))
                    {
                        e.color = new Color( 1f, 1f, 1f, 0f );
                        e.Animate( 0.6f, new Animations.Color( new Color( 1f, 1f, 1f, 1f ) ) );
                    } };

        /// <summary>
        /// Reads members 0 and 1 directly, so the race needs at least two members.
        /// </summary>
        public RaceResult (Race race) : base()
        {
            this.race = race;

            membersProgres = new ProgressState[]{race.members[0].progress, race.members[1].progress};

            // Needs race to be set first, because it reads both members' physics and cars.
            PrepareCarThumbs ();

            winnerColor = new Color ( 0.552f, 0.776f, 0.141f, 1f );
            loserColor = new Color ( 0.929f, 0.109f, 0.141f, 1f );

            winnerColorA = new Color ( 0.552f, 0.776f, 0.141f, 0f );
            loserColorA = new Color ( 0.929f, 0.109f, 0.141f, 0f );

            winnerColorGlow = new Color ( 0f, 1f, 0f, 0.3f );
            loserColorGlow = new Color ( 1f, 0f, 0f, 0.2f );

            winnerColorGlowA = new Color ( 0f, 1f, 0f, 0f );
            loserColorGlowA = new Color ( 1f, 0f, 0f, 0f );

            neutralColor = new Color ( 0.75f, 0.75f, 0.75f, 1f );
            neutralColorA = new Color ( 0.75f, 0.75f, 0.75f, 0f );
            neutralColorGlow = new Color ( 0.75f, 0.75f, 0.75f, 0.23f );
            neutralColorGlowA = new Color ( 0.75f, 0.75f, 0.75f, 0f );

            middleColor = new Color ( 0.58f, 0.58f, 0.58f, 1f );

            raceEndedAtlas = Atlas.Get ("raceEnding");

            diffelenseText = Localization.GetString ("race.ending.difference");

            blockClearing = true;
        }

        /// <summary>
        /// Resets each member's physics, prewarms it by 200 and syncs its model so RenderThumb
        /// draws the car in that reset pose.
        /// </summary>
        void PrepareCarThumbs()
        {
            textureCarPlayer = new Texture2D ( 182, 88, TextureFormat.ARGB32, false );
            textureCaropponent = new Texture2D ( 182, 88, TextureFormat.ARGB32, false );

            Physic.Car.CarPhysic physic = race.members [0].physic;

            physic.Reset ();
            physic.Prewarm ( 200 );
            physic.SinchronizeModel ();

            // Member 1's velocity, position and rotation are saved before the reset so they can be
            // put back after rendering; member 0's state is not saved.
            physic = race.members [1].physic;
            Vector3 vel = physic.velocity;
            Vector3 pos = physic.position;
            Quaternion rot = physic.rotation;

            physic.Reset ();
            physic.Prewarm ( 200 );
            physic.SinchronizeModel ();

            Cars.Car.RenderThumb ( textureCarPlayer, race.members [0].car );
            Cars.Car.RenderThumb ( textureCaropponent, race.members [1].car );

            physic.position = pos;
            physic.velocity = vel;
            physic.rotation = rot;
            // rotationInv is set from the restored rotation so the two fields agree again after
            // the reset changed them.
            physic.rotationInv = Quaternion.Inverse ( rot );
        }

        /// <summary>
        /// Destroys both thumbnail textures; Remove calls it through a one-second Timer instead of
        /// directly.
        /// </summary>
        void RemoveCarThumbs()
        {
            Texture2D.Destroy ( textureCarPlayer );
            Texture2D.Destroy ( textureCaropponent );
        }


        protected override void Execute (Action onComplited, Element parentElement)
        {
            base.Execute (onComplited, parentElement);
            //create tile
            title =  new Rect ().AppendTo ( parentElement ).Style ("center:0px;top:0.3289sh;");

            // Backing sprite of the title; the heading label is placed inside it, so both scale
            // and crop together with title.
            Element titleBack = new TexturedRect ().SetSprite ( raceEndedAtlas ["winner_back"] ).Style ( "center:0px;top:0px;width:1.215sh;" ).AppendTo ( title ).SetOuter ( true );


            // Heading text depends only on member 0's winner flag.
            Label titleLabel = new Label ( (Unit)new ScreenHeight ( 0.055f ), TextAlign.center, TextVAlign.top ).SetLineHeight ( 1f ).SDF_SetThreshold ( 0.04f ).SetText ( Localization.GetString ( membersProgres [0].winner ? "race.ending.title.win" : "race.ending.title.lose" ) ).Style ( "width:0.83sh;height:0.1sh;top:0.028sh;center:0px;" ).AppendTo ( titleBack ) as Label;

            // Title starts at 1.3 scale; the second animation chain shrinks it to 1 while moving
            // it up.
            title.scale = new Vector3 ( 1.3f, 1.3f );

            // Holds the full screen width in pixels; each use divides it as needed.
            float midleOfWidh = Screen.width;

           // Crop rectangle grows from the half-width value to the full width over 0.6s, then a 1s
           // delay holds the title; with a 1920-pixel screen it goes from 960 to 1920.
           title.Animate ( 0.6f,
                    new Animations.CropRect ( new StyleRect ( midleOfWidh / 2f, 0f, midleOfWidh / 2f, 1000f, SUnit.pixel ), new StyleRect ( 0f, 0f, midleOfWidh, 1000f, SUnit.pixel ) ) )
                .Animate ( 1f, new Animations.Delay () );

           // After the reveal, the title moves up to 0.0855 and settles from 1.3 to normal scale
           // over 0.4s, then waits 0.4s.
           title.Animate ( 0.4f,  new Animations.Top ( 0.0855f ), new Animations.Scale ( new Vector2 ( 1f, 1f ) ) ).Animate ( 0.4f, new Animations.Delay () );

            // Two flare sprites start at the center and remove themselves when their slide ends.
            Element fl1 = new TexturedRect ().SetSprite ( raceEndedAtlas ["winner_left"] ).Style ( "center:0px;" ).SetOuter ( parentElement ).AppendTo ( titleBack );
            Element fl2 = new TexturedRect ().SetSprite ( raceEndedAtlas ["winner_left"] ).Style ( "center:0px;" ).SetOuter ( parentElement ).AppendTo ( titleBack );

            // Targets are half the screen width divided by the title's 1.3 starting scale; on a
            // 1920-pixel screen that is about ±738.5, one flare going each way.
            fl1.Animate ( 0.6f, () => { fl1.Remove (); }, new Animations.Center ( midleOfWidh / 2f / 1.3f ) );
            fl2.Animate ( 0.6f, () => { fl2.Remove (); }, new Animations.Center ( -midleOfWidh / 2f / 1.3f ) );

            // Has to be set before any Compare_ method runs, since each one reads it.
            falstart = membersProgres [0].raceTime == -1;
            folstartString = Localization.GetString ("race.ending.folstart");

            // Creates actionList and statisticContainer and queues the intro; the comparisons
            // below add to that same queue after it.
            AddTitle ();

            // Only drag races get comparison rows; any other race or mode skips them, but the
            // continue label is still queued.
            DB.Race.Drag.Drag_Base dragRace = race as DB.Race.Drag.Drag_Base;
            if (dragRace != null)
                switch (dragRace.mode)
                {
                    case DB.Race.Drag.DragRaceMode.classic:
                    case DB.Race.Drag.DragRaceMode.expert:
                        // Classic and expert show reaction time as the third row; rollon shows
                        // rollout in that place.
                        MainCompare_Time ();
                        Compare_To100 ();
                        Compare_Reaction ();
                        Compare_NetTime ();
                        break;

                    case DB.Race.Drag.DragRaceMode.rollon:
                        MainCompare_Time ();
                        Compare_To100 ();
                        Compare_Rollout ();
                        Compare_NetTime ();
                        break;
                }
            
            CompliteOutput ();            

            // The tap handler is removed again in Remove.
            parentElement.onTap += ParentTap;
        }

        /// <summary>
        /// Main row: a negative diff means member 0 finished sooner and is shown as positive; for
        /// example 10.500 vs 10.800 gives diff -0.300, so the left side turns green and the right
        /// red. On a false start diff is forced to 1, which gives a negative result.
        /// </summary>
        void MainCompare_Time()
        {
            float diff = falstart ? 1f : (membersProgres[0].raceTime - membersProgres[1].raceTime);
            AddMainComparsion ( falstart ? folstartString : membersProgres [0].raceTime.ToString ( "0.000" ),
                falstart ? "- - -" : diff.ToString ( "0.000" ), falstart ? "- - -" : membersProgres [1].raceTime.ToString ( "0.000" ), diff < 0 ? ComparsionResult.positive : diff == 0 ? ComparsionResult.neutral : ComparsionResult.negative );
        }

        /// <summary>
        /// Same pattern as the main row for the 0-100 time: lower is better, equal values are
        /// neutral, and a false start forces diff to 1.
        /// </summary>
        void Compare_To100()
        {
            float diff = falstart ? 1f : (membersProgres[0].to100 - membersProgres[1].to100);
            AddOtherComparsion ( falstart ? folstartString : membersProgres[0].to100.ToString ( "0.000" ), Localization.GetString("race.ending.0-100"),
                falstart ? "- - -" : membersProgres [1].to100.ToString ( "0.000" ), diff < 0 ? ComparsionResult.positive : diff == 0 ? ComparsionResult.neutral : ComparsionResult.negative );
        }

        /// <summary>
        /// Reaction row, colored by the same lower-is-better rule.
        /// </summary>
        void Compare_Reaction()
        {
            float diff = falstart ? 1f : (membersProgres[0].reaction - membersProgres[1].reaction);
            AddOtherComparsion ( falstart ? folstartString : membersProgres[0].reaction.ToString ( "0.000" ), Localization.GetString("race.ending.reaction"),
                falstart ? "- - -" : membersProgres [1].reaction.ToString ( "0.000" ), diff < 0 ? ComparsionResult.positive : diff == 0 ? ComparsionResult.neutral : ComparsionResult.negative );
        }

        /// <summary>
        /// Rollout row, used only in rollon mode; same lower-is-better rule.
        /// </summary>
        void Compare_Rollout()
        {
            float diff = falstart ? 1f : (membersProgres[0].rollout - membersProgres[1].rollout);
            AddOtherComparsion ( falstart ? folstartString : membersProgres[0].rollout.ToString ( "0.000" ), Localization.GetString("race.ending.rollout"),
                falstart ? "- - -" : membersProgres [1].rollout.ToString ( "0.000" ), diff < 0 ? ComparsionResult.positive : diff == 0 ? ComparsionResult.neutral : ComparsionResult.negative );
        }

        /// <summary>
        /// Net time is race time minus reaction; for example 10.500 - 0.300 = 10.200 for one side,
        /// and that value is compared with the other side's net time.
        /// </summary>
        void Compare_NetTime()
        {
            // Computed even on a false start, but its values are only shown when falstart is
            // false.
            float left = membersProgres [0].raceTime - membersProgres [0].reaction;
            float right = membersProgres [1].raceTime - membersProgres [1].reaction;

            float diff = falstart ? 1f : (left - right);
            AddOtherComparsion ( falstart ? folstartString : (left).ToString ( "0.000" ), Localization.GetString("race.ending.cleanTime"), falstart ? "- - -" : (
                                        right).ToString ( "0.000" ), diff < 0 ? ComparsionResult.positive : diff == 0 ? ComparsionResult.neutral : ComparsionResult.negative );
        }

        /// <summary>
        /// Must run before any comparison is queued, because it creates the queue and the container
        /// the rows are added to.
        /// </summary>
        void AddTitle()
        {
	        actionList = new ActionSequence ( 15, true );
	        
            // Container sits on z-index 5 below the car thumbnails' 15, so the cars draw over the
            // glows and labels.
            statisticContainer = new Rect().Style("width:0.9342sh;height:0.5960sh;center:0sh;top:0.23sh;z-index:5;").AppendTo(parentElement).SetName("ResultWindow");

            CreateCarPreview ();
        }

        /// <summary>
        /// Queues the intro in order: player car slides in, then its glow and the opponent car,
        /// then the opponent glow with the vs pop, a vs burst, dashes with winner/loser labels, and
        /// last the names with the difference header.
        /// </summary>
        void CreateCarPreview()
        {
            
            // Easing curve shared by the car slide-ins and the glow fades.
            AnimationCurve carCurve = LanteTra.Tools.Unity.Common.CurveDeserealize("0:-0.005291005:0.5609194:0.5609194;0.9180338:1.04513:0.05100769:0.05100769;1:0.9924587:-1.454356:-1.454356");

            actionList.Add(1.8f, () => 
             {
                 SoundManager.PlayIntarface("race.result_car");

                 // Player car slides from off the left edge to 0.0657 while fading from
                 // transparent to opaque white.
                 Element carHolder = new TexturedRect ().SetTexture ( textureCarPlayer, new StyleRect(182f, 0f, 0f, 88f, SUnit.pixel) ).Style ( "top:0.0197sh;left:-0.2697sh;color:#fff0;width:0.2394sh;height:0.1157sh;z-index:15;" ).SetOuter ( parentElement )
                            .AppendTo ( statisticContainer ).Animate ( 0.4f, carCurve, new Animations.Left ( 0.0657f ), new Animations.Color ( new Color ( 1f, 1f, 1f, 1f ) ) );
             } ).Add ( 0.4f, () =>
                    {
                        // Glow behind member 0's car is green if member 0 won, otherwise red.
                        new TexturedRect ().SetSprite ( raceEndedAtlas ["winner.glow"] ).Style ( "top:-0.02sh;left:-0.08sh;color:#0f00;width:0.5262sh;height:0.4104sh;" ).SetOuter ( parentElement )
                            .AppendTo ( statisticContainer ).Animate ( 1.2f, carCurve, new Animations.Color ( membersProgres [0].winner ? winnerColorGlow : loserColorGlow ) );

                        new TexturedRect ().SetTexture ( textureCaropponent ).Style ( "top:0.0197sh;right:-0.2697sh;color:#fff0;width:0.2394sh;height:0.1157sh;z-index:15;" ).SetOuter ( parentElement )
                                        .AppendTo ( statisticContainer ).Animate ( 0.4f, carCurve, new Animations.Right ( 0.0657f ), new Animations.Color ( new Color ( 1f, 1f, 1f, 1f ) ) );
                    } ).Add ( 0.4f, () =>
                    {
                        // Glow behind the opponent uses the opposite tint of the left one.
                        new TexturedRect ().SetSprite ( raceEndedAtlas ["winner.glow"] ).Style ( "top:-0.02sh;right:-0.08sh;color:#f000;width:0.5262sh;height:0.4104sh;" ).SetOuter ( parentElement )
                            .AppendTo ( statisticContainer ).Animate ( 0.8f, carCurve, new Animations.Color ( membersProgres [0].winner ? loserColorGlow : winnerColorGlow ) );
                        
                        SoundManager.PlayIntarface("race.result_vs");

                        // The vs badge pops from 0 to 1.1 scale and settles to 1.
                        Element holder = new Rect().Style("center:0sh;top:0.0802sh;").AppendTo(statisticContainer).Animate(0.3f, new Animations.Scale(new Vector2(0f, 0f), new Vector2(1.1f, 1.1f))).Animate ( 0.15f, new Animations.Scale(new Vector2(1f, 1f )) );

                        Element vs = new TexturedRect().SetSprite( raceEndedAtlas ["vs"] ).Style("center:0sh;middle:0px;color:#fff0;").SetOuter(parentElement).AppendTo(holder)
                        .Animate(0.45f, new Animations.Color(new Color(1f, 1f, 1f, 1f)));
                    } ).Add ( 0.25f, () => 
                   {
                       // Second vs copy grows from 1.1 to 1.5 while fading out, then removes its
                       // own holder.
                       Element holder = new Rect ().Style ( "center:0sh;top:0.0802sh;" ).AppendTo ( statisticContainer ).Animate(0.35f, new Animations.Scale ( new Vector2 ( 1.1f, 1.1f ), new Vector2 ( 1.5f, 1.5f ) )).SetName("vsTmp");
                       Element vs = new TexturedRect ().SetSprite ( raceEndedAtlas ["vs"] ).Style ( "center:0px;middle:0px;color:#fffe;" ).SetOuter ( parentElement ).AppendTo ( holder )
                               .Animate ( 0.35f, () => { holder.Remove (); }, new Animations.Color ( new Color ( 1f, 1f, 1f, 0f ) ) );
                   })
                .Add(0.25f, () =>
                             {
                                 AnimationCurve curve = LanteTra.Tools.Unity.Common.CurveDeserealize("0:0:0.7853724:0.7853724;0.8533048:0.9560583:0.497914:0.497914;1:1:0.1815265:0.1815265");

                                 Element dash = new TexturedRect ().SetSprite ( raceEndedAtlas ["vs_dash"] ).Style ( "center:0.052sh;top:0.0778sh;color:#fff1;" ).SetOuter ( parentElement ).AppendTo ( statisticContainer ).Animate(0.2f, curve, new Animations.Center ( 0.085f ), new Animations.Color(new Color(1f, 1f, 1f, 1f)) );
                                 Element dash2 = new TexturedRect ().SetSprite ( raceEndedAtlas ["vs_dash"] ).Style ( "center:-0.052sh;top:0.0778sh;color:#fff1;" ).SetOuter ( parentElement ).AppendTo ( statisticContainer ).Animate(0.2f, curve, new Animations.Center ( -0.085f ), new Animations.Color(new Color(1f, 1f, 1f, 1f)) );

                                 SoundManager.PlayIntarface("race.result_player_winner");

                                  // Left label shows member 0's result and the right label the
                                  // reverse; the winnerLabel variable is reused for all four
                                  // elements.
                                  Element winnerLabel = new Rect().Style("left:0.1763sh;top:0.162sh;").AppendTo(statisticContainer).Animate(0.3f, new Animations.Scale(new Vector2(1.3f, 1.3f), new Vector2(1f, 1f))).SetName("winnerLabel");
                                  winnerLabel =  new Label((Unit)new ScreenHeight(0.027f), TextAlign.center, TextVAlign.top).SetLineHeight(1f).SDF_SetThreshold(0.13f).SetText ( Localization.GetString( membersProgres [0].winner ? "race.ending.winner" : "race.ending.loser" ) ).Style ( "width:0.2447sh;height:0.0328sh;center:0px;middle:0px;color:#fff0;" ).AppendTo(winnerLabel).SetOuter(true)
                                    .Animate ( 0.3f, new Animations.Color ( new Color ( 1, 1, 1, 0.9f ) ) ) as Label;

                                  winnerLabel = new Rect().Style("right:0.1763sh;top:0.162sh;").AppendTo(statisticContainer).Animate(0.3f, new Animations.Scale(new Vector2(1.3f, 1.3f), new Vector2(1f, 1f))).SetName("loserLabel");
                                  winnerLabel = new Label((Unit)new ScreenHeight(0.027f), TextAlign.center, TextVAlign.top).SetLineHeight(1f).SDF_SetThreshold(0.13f).SetText ( Localization.GetString( membersProgres [0].winner ? "race.ending.loser" : "race.ending.winner" ) ).Style ( "width:0.2447sh;height:0.0328sh;center:0px;middle:0px;color:#fff0;" ).AppendTo(winnerLabel).SetOuter(true)
                                    .Animate ( 0.3f, new Animations.Color ( new Color ( 1, 1, 1, 0.9f ) ) ) as Label;
                             }).Add(0.3f, () =>
                                          {
                                              Element winnerLabel = new Rect().Style("left:0.1763sh;top:0.190sh;").AppendTo(statisticContainer).Animate(0.3f, new Animations.Scale(new Vector2(1.3f, 1.3f), new Vector2(1f, 1f))).SetName("winnerLabel");
                                              winnerLabel = new Label((Unit)new ScreenHeight(0.045f), TextAlign.center, TextVAlign.top).SetLineHeight(1f).SDF_SetThreshold(0.1f).SetText ( Localization.GetString( "race.ending.player" ) ).Style ( "width:0.40sh;height:0.0328sh;center:0px;middle:0px;color:#fff0;" ).AppendTo(winnerLabel).SetOuter(true)
                                                  .Animate ( 0.3f, new Animations.Color ( new Color ( 1, 1, 1, 1f ) ) ) as Label;

                                              winnerLabel = new Rect().Style("right:0.1763sh;top:0.190sh;").AppendTo(statisticContainer).Animate(0.3f, new Animations.Scale(new Vector2(1.3f, 1.3f), new Vector2(1f, 1f))).SetName("loserLabel");
                                              // Right-hand name comes from the race activity's
                                              // opponent; the left side always shows the localized
                                              // player string.
                                              winnerLabel = new Label((Unit)new ScreenHeight(0.045f), TextAlign.center, TextVAlign.top).SetLineHeight(1f).SDF_SetThreshold(0.1f).SetText ( race.activity.opponent.name ).Style ( "width:0.40sh;height:0.0328sh;center:0px;middle:0px;color:#fff0;" ).AppendTo(winnerLabel).SetOuter(true)
                                                  .Animate ( 0.3f, new Animations.Color ( new Color ( 1, 1, 1, 1f ) ) ) as Label;

                                              Element titleAndDiffHolder = new Rect().Style("center:0sh;top:0.195sh;").AppendTo(statisticContainer).Animate(0.3f, new Animations.Scale(new Vector2(1.3f, 1.3f), new Vector2(1f, 1f))).SetName("diffLabel");

                                              // Skipped when the localized header came back null,
                                              // leaving only the empty holder.
                                              if (diffelenseText != null)
                                                  winnerLabel = new Label((Unit)new ScreenHeight(0.04f), TextAlign.center, TextVAlign.top).SetLineHeight(1f).SDF_SetThreshold(0.1f).SetText ( diffelenseText ).Style ( "width:0.2447sh;height:0.0328sh;center:0px;middle:0px;color:#9990;" ).AppendTo(titleAndDiffHolder).SetOuter(true)
                                                      .Animate ( 0.3f, new Animations.Color ( middleColor ) ) as Label;
                                          });            
        }

        /// <summary>
        /// Outcome from member 0's side: positive means member 0 did better, negative worse,
        /// neutral equal.
        /// </summary>
        enum ComparsionResult
        {
            positive,
            negative,
            neutral
        }

        /// <summary>
        /// Plays its sound when called, not when the queued step runs, then queues the large value
        /// row at 0.240 and the splitter after it.
        /// </summary>
        void AddMainComparsion(string left, string diff, string right, ComparsionResult comparsion)
        {
            SoundManager.PlayIntarface("race.result_hit");

            actionList.Add ( 0.3f, () =>
                    {
                        Element leftHolder = new Rect().Style("left:0.1763sh;top:0.240sh;").AppendTo(statisticContainer).Animate(0.3f, new Animations.Scale(new Vector2(1.3f, 1.3f), new Vector2(1f, 1f))).SetName("leftLabel");
                        Label leftLabel = new Label((Unit)new ScreenHeight(0.06f), TextAlign.center, TextVAlign.top).SetLineHeight(1f).SDF_SetThreshold(0.08f).SetText ( left ).Style ( "width:0.2447sh;height:0.0328sh;center:0px;middle:0px;" ).AppendTo(leftHolder).SetOuter(true) as Label;
                        Element leftGlow = new TexturedRect ().SetSprite ( raceEndedAtlas ["winner.glow.small"] ).Style ( "center:0px;top:-0.065sh;color:#0f00;width:0.3682sh;height:0.175sh;" ).SetOuter ( parentElement ).AppendTo ( leftHolder );

                        Element rightHolder = new Rect().Style("right:0.1763sh;top:0.240sh;").AppendTo(statisticContainer).Animate(0.3f, new Animations.Scale(new Vector2(1.3f, 1.3f), new Vector2(1f, 1f))).SetName("rightLabel");
                        Label rightLabel = new Label((Unit)new ScreenHeight(0.06f), TextAlign.center, TextVAlign.top).SetLineHeight(1f).SDF_SetThreshold(0.08f).SetText ( right ).Style ( "width:0.2447sh;height:0.0328sh;center:0px;middle:0px;" ).AppendTo(rightHolder).SetOuter(true) as Label;
                        Element rightGlow = new TexturedRect ().SetSprite ( raceEndedAtlas ["winner.glow.small"] ).Style ( "center:0px;top:-0.065sh;color:#0f00;width:0.3682sh;height:0.175sh;" ).SetOuter ( parentElement ).AppendTo ( rightHolder );

                        Element diffHolder = new Rect().Style("center:0sh;top:0.240sh;").AppendTo(statisticContainer).Animate(0.3f, new Animations.Scale(new Vector2(1.3f, 1.3f), new Vector2(1f, 1f))).SetName("diffLabel");
                        Label diffLabel = new Label((Unit)new ScreenHeight(0.06f), TextAlign.center, TextVAlign.top).SetLineHeight(1f).SDF_SetThreshold(0.08f).SetText ( diff ).Style ( "width:0.2447sh;height:0.0328sh;center:0px;middle:0px;" ).AppendTo(diffHolder).SetOuter(true) as Label;

                        // Positive tints left and difference green and right red; negative is the
                        // mirror; neutral tints all three gray.
                        switch (comparsion)
                        {
                            case ComparsionResult.positive:
                                leftLabel.Animate(0.3f, new Animations.Color(winnerColorA, winnerColor));
                                leftGlow.Animate(0.75f, new Animations.Color(winnerColorGlowA, winnerColorGlow));

                                diffLabel.Animate(0.3f, new Animations.Color(winnerColorA, winnerColor));

                                rightLabel.Animate(0.3f, new Animations.Color(loserColorA, loserColor));
                                rightGlow.Animate(0.75f, new Animations.Color(loserColorGlowA, loserColorGlow));
                                break;

                            case ComparsionResult.neutral:
                                leftLabel.Animate(0.3f, new Animations.Color(neutralColorA, neutralColor));
                                leftGlow.Animate(0.75f, new Animations.Color(neutralColorGlowA, neutralColorGlow));

                                diffLabel.Animate(0.3f, new Animations.Color(neutralColorA, neutralColor));

                                rightLabel.Animate(0.3f, new Animations.Color(neutralColorA, neutralColor));
                                rightGlow.Animate(0.75f, new Animations.Color(neutralColorGlowA, neutralColorGlow));
                                break;

                            case ComparsionResult.negative:
                                leftLabel.Animate(0.3f, new Animations.Color(loserColorA, loserColor));
                                leftGlow.Animate(0.75f, new Animations.Color(loserColorGlowA, loserColorGlow));

                                diffLabel.Animate(0.3f, new Animations.Color(loserColorA, loserColor));

                                rightLabel.Animate(0.3f, new Animations.Color(winnerColorA, winnerColor));
                                rightGlow.Animate(0.75f, new Animations.Color(winnerColorGlowA, winnerColorGlow));
                                break;
                        }
                    } );
            // Splitter is two copies of one sprite side by side, the right one mirrored with
            // FlopU, so its width is twice the sprite's.
            actionList.Add ( 0.4f, () =>
                {
                    Element splitter = new Rect().SetName("splitter").Style("top:0.305sh;center:0sh;").AppendTo(statisticContainer);
                    AtlasSprite splitterTex = raceEndedAtlas ["splitter"];
                    splitter.height = splitterTex.height;
                    splitter.width = splitterTex.width * 2f;
                    new TexturedRect().SetSprite(splitterTex).Style("left:0px;").AppendTo(splitter);
                    new TexturedRect().SetSprite(splitterTex.FlopU()).Style("right:0px;").AppendTo(splitter);
                } );
        }

        /// <summary>
        /// Extra rows stack downward: the first gets 0.34 screen heights, the second 0.41, the
        /// third 0.48.
        /// </summary>
        void AddOtherComparsion(string left, string title, string right, ComparsionResult comparsion)
        {
            // Offset is computed before the increment and captured by the queued step, so each row
            // keeps its own position whenever the step runs.
            Unit topOffset = (Unit)new ScreenHeight ( 0.34f + additionIndex * 0.07f );
            ++additionIndex;

            actionList.Add ( 0.2f, () =>
                            {
                                SoundManager.PlayIntarface("race.result_hit");

                                Element leftHolder = new Rect().Style("left:0.1763sh;").AppendTo(statisticContainer).Animate(0.3f, new Animations.Scale(new Vector2(1.3f, 1.3f), new Vector2(1f, 1f))).SetName("leftLabel");
                                Label leftLabel = new Label((Unit)new ScreenHeight(0.05f), TextAlign.center, TextVAlign.top).SetLineHeight(1f).SDF_SetThreshold(0.1f).SetText ( left ).Style ( "width:0.2447sh;height:0.0328sh;center:0px;middle:0px;" ).AppendTo(leftHolder).SetOuter(true) as Label;
                                Element leftGlow = new TexturedRect ().SetSprite ( raceEndedAtlas ["winner.glow.small"] ).Style ( "center:0px;top:-0.075sh;color:#0f00;width:0.3682sh;height:0.175sh;" ).SetOuter ( parentElement ).AppendTo ( leftHolder );

                                // The fixed top in these styles is replaced by topOffset a few
                                // lines below.
                                Element rightHolder = new Rect().Style("right:0.1763sh;top:0.34sh;").AppendTo(statisticContainer).Animate(0.3f, new Animations.Scale(new Vector2(1.3f, 1.3f), new Vector2(1f, 1f))).SetName("rightLabel");
                                Label rightLabel = new Label((Unit)new ScreenHeight(0.05f), TextAlign.center, TextVAlign.top).SetLineHeight(1f).SDF_SetThreshold(0.1f).SetText ( right ).Style ( "width:0.2447sh;height:0.0328sh;center:0px;middle:0px;" ).AppendTo(rightHolder).SetOuter(true) as Label;
                                Element rightGlow = new TexturedRect ().SetSprite ( raceEndedAtlas ["winner.glow.small"] ).Style ( "center:0px;top:-0.075sh;color:#0f00;width:0.3682sh;height:0.175sh;" ).SetOuter ( parentElement ).AppendTo ( rightHolder );

                                Element reactionHolder = new Rect().Style("center:0sh;top:0.34sh;").AppendTo(statisticContainer).Animate(0.3f, new Animations.Scale(new Vector2(1.3f, 1.3f), new Vector2(1f, 1f))).SetName("reactionLabel");
                                Label reactionLabel = new Label((Unit)new ScreenHeight(0.04f), TextAlign.center, TextVAlign.top).SetLineHeight(1f).SDF_SetThreshold(0.1f).SetText ( title ).Style ( "width:0.2447sh;height:0.0328sh;center:0px;middle:0px;color:#9990;" ).AppendTo ( reactionHolder ).SetOuter ( true )
                                        .Animate ( 0.3f, new Animations.Color ( middleColor ) ) as Label;

                                leftHolder.top = topOffset;
                                rightHolder.top = topOffset;
                                // The caption sits 0.007 below the two values.
                                reactionHolder.top = topOffset + 0.007f;

                                // Same coloring as the main row, except there is no difference
                                // label to tint.
                                switch (comparsion)
                                {
                                    case ComparsionResult.positive:
                                        leftLabel.Animate(0.3f, new Animations.Color(winnerColorA, winnerColor));
                                        leftGlow.Animate(0.75f, new Animations.Color(winnerColorGlowA, winnerColorGlow));

                                        rightLabel.Animate(0.3f, new Animations.Color(loserColorA, loserColor));
                                        rightGlow.Animate(0.75f, new Animations.Color(loserColorGlowA, loserColorGlow));
                                        break;

                                    case ComparsionResult.neutral:
                                        leftLabel.Animate(0.3f, new Animations.Color(neutralColorA, neutralColor));
                                        leftGlow.Animate(0.75f, new Animations.Color(neutralColorGlowA, neutralColorGlow));

                                        rightLabel.Animate(0.3f, new Animations.Color(neutralColorA, neutralColor));
                                        rightGlow.Animate(0.75f, new Animations.Color(neutralColorGlowA, neutralColorGlow));
                                        break;

                                    case ComparsionResult.negative:
                                        leftLabel.Animate(0.3f, new Animations.Color(loserColorA, loserColor));
                                        leftGlow.Animate(0.75f, new Animations.Color(loserColorGlowA, loserColorGlow));

                                        rightLabel.Animate(0.3f, new Animations.Color(winnerColorA, winnerColor));
                                        rightGlow.Animate(0.75f, new Animations.Color(winnerColorGlowA, winnerColorGlow));
                                        break;
                                }
                            } );
        }

        /// <summary>
        /// Last queued step: shows the tap-to-continue label and then enables closing.
        /// </summary>
        void CompliteOutput()
        {
            
            actionList.Add ( 0.2f, () =>
                             {
                continueLabel = new Label(new Unit(0.05f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).SetText(Localization.GetString("race.ending.tapToContinue")).Style("bottom:0.05sh;height:0.06sh;width:100%;color:#7770;").AppendTo(parentElement).FadeIn(0.3f);

                // The flag is set after the current update, so taps handled before then still take
                // the skip branch of ParentTap.
                LanteTra.Application.ExecuteAfterUpdate ( () => outputComplited = true );
            } );
        }

        /// <summary>
        /// Two-stage tap: first it hurries the intro to its end, and after output is complete it
        /// clears the screen and completes the action.
        /// </summary>
        void ParentTap(Element pSender, Event pEvent)
        {
            if (outputComplited )
            {
                // Unhooks this handler first, so further taps cannot start the exit again.
                Remove ();
                RemoveResult ();
                Complited ();
            }
            else
            {
                // Completes the rest of the queue, then stops animations on the parent and its
                // children.
                actionList.Complite ();

                StopAnimation(parentElement);
            }
        }

        /// <summary>
        /// Stops animations on the target itself, then on each child.
        /// </summary>
        void StopAnimation(Element target)
        {
            target.StopAnimation ( true );

            target.EachChildren ( (e) => { e.StopAnimation ( true ); }, true );
        }

        /// <summary>
        /// Fades and slides each direct child of the container away, staggered by 0.05s per child;
        /// the fourth child, for example, waits 0.15s.
        /// </summary>
        void RemoveResult()
        {            
            bool left = false;
            int childCount = 0;

            statisticContainer.EachChildren ( (e) =>
                {
                    e.SetOuter(true);
                    Color col = e.color;
                    col.a = 0f;

                    // An Animate call with only a duration serves as the delay before the slide,
                    // and the first child gets none.
                    if (childCount > 0)
                        e.Animate(0.05f * childCount);

                    ++childCount;

                    // Left-aligned items exit left and right-aligned items exit right; centered
                    // items alternate, the first going to +0.9, the next to -0.9.
                    switch (e.GetAlignH())
                    {
                    case ElementAlignH.left:                
                        e.Animate ( 0.4f, new Animations.Left( -0.5f ), new Animations.Color(col));
                        break;

                    case ElementAlignH.right:
                        e.Animate ( 0.4f, new Animations.Right( -0.5f ), new Animations.Color(col));
                        break;

                    case ElementAlignH.center:
                        e.Animate ( 0.4f, new Animations.Center( left ? -0.9f : 0.9f ), new Animations.Color(col));
                        left = !left;
                        break;
                    }

                    // Grandchildren that hold a mesh renderer fade to alpha 0 over 0.6s; col is
                    // reused, and each child's own color is read first.
                    e.EachChildren ( (child) =>
                        {
                            if (child.cashedObject.CheckObjectMask( CashedObjectContent.meshRenderer ))
                            {
                                col = child.color;
                                col.a = 0f;
                                child.Animate(0.6f, new Animations.Color(col));
                            }
                        }, false );
                }, false );

            // continueLabel exists here, because this path runs only after outputComplited is set,
            // which happens after the label is created.
            continueLabel.FadeRemove ( 0.3f );
        }

        void Remove ()
        {
            parentElement.onTap -= ParentTap;

            // Thumbnail textures are destroyed one second later, which leaves them in place while
            // RemoveResult's fade-outs run.
            new Timer ( 1f, RemoveCarThumbs, "RaceEnding.RaceResult.RemoveCarThumbs" );
        }
    }
}
