/*
 * A hidden training quest that walks the player through a first car upgrade in the garage, driven
 * by global events subscribed in Init and removed in Remove. The phase field holds the state: in
 * phase 1, a transition out of a race environment has its target replaced with null, and a ready
 * garage scene opens an intro dialog followed by hints on the bottom bar, the car menu and the
 * tuning tree in turn. Choosing the highlighted upgrade dims the screen with explanations.
 * Installing an upgrade sets phase 10, after which an ending dialog leads to Complite. Phase is
 * saved alongside the base data.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using LanteTra.Common;
using DB.GUI.Garage.Tuning;

namespace DB.Progress.Quests.Training
{
    public class Tuning : HiddenQuest
    {
        private DB.GUI.DialogWindow dialogWindow = null;

        /// <summary>
        /// Tutorial state: 1 at the start and 10 once an upgrade has been installed;
        /// ShowTunigTreeInfo does nothing from 2 up.
        /// </summary>
        private int phase = 1;

        private TreeElement[] tuningTree = null;
        private DB.GUI.Garage.Tuning.MenuTuningTree tuningTreeToolkit = null;

        /// <summary>
        /// Becomes 1 when the intro dialog closes; until then bottom bar toolkit changes show no
        /// hint.
        /// </summary>
        private int dialogsStage = 0;

        private DB.GUI.Tutorial.InfoWindow infoWindow = null;

        /// <summary>
        /// Set when the tree dialog is first created, so later openings of the tree go straight to
        /// the element hint.
        /// </summary>
        private bool secondDialogInited = false;
        private DB.GUI.Tutorial.InfoWindow treeInfoWindow = null;

        /// <summary>
        /// Id of the upgrade the tree hint points at; selecting any other upgrade is ignored.
        /// </summary>
        private int targetUpgradeID = 0;

        /// <summary>
        /// Dimmed full-screen overlay shown after the target upgrade is chosen; it is non-null
        /// while the escape action pushed with it is still on the stack.
        /// </summary>
        private LanteTra.UI.TexturedRect blockBackground = null;

        public Tuning(): base(QuestID.training_Tuning)
        {
        }

        public override void AfterCreate()
        {
            base.AfterCreate();
            // A newly created quest starts at phase 1.
            phase = 1;
        }

        public override void Init()
        {
            base.Init();

            DB.Events.Manager.onEnvironmentStateChanged += OnEnvironmentStateChanged;
            DB.Events.Manager.onGarageToolkitChanged += OnToolkitChanged;
            DB.Events.Manager.onCarUpgradeInstalled += OnCarUpgradeIntalled;
            DB.Events.Manager.onEnvironmentTransition += EnvironmantsTransaction;
        }

        private void EnvironmantsTransaction(DB.Events.Environment_Transition evnt)
        {
            if(phase == 1 && evnt.from is DB.Environments.Race)
            {
                evnt.ReplaceTagretEnvironment(null);
            }
        }

        private void OnEnvironmentStateChanged(DB.Events.Environment_StateChanged evnt)
        {
            if(evnt.environment is DB.Environments.OwnerGarage && evnt.state == LanteTra.Environment_State.sceneReady)
            {
                if(phase == 1)
                {
                    // All seven bottom bar flags are turned off, so the intro dialog runs with the
                    // bar disabled.
                    GUI.Garage.BottomBar.current.EnableButtons(false, false, false, false, false, false, false);

                    InitDialogs();
                }

                // Coming back to a ready garage after the install shows the ending dialog.
                if(phase == 10)
                {
                    InitEndingDialogs();
                }
            }
        }

        private void OnToolkitChanged(DB.Events.Garage_ToolkitChanged evnt)
        {
            //Тулкит нижней панельки
            if(evnt.toolkit is DB.GUI.Garage.BottomBar)
            {
                // Bottom bar hints wait for the intro dialog to close; in phase 10 a bottom bar
                // toolkit change opens the ending dialog instead.
                if(dialogsStage >= 1)
                {
                    if(phase == 10)
                    {
                        InitEndingDialogs();
                    }
                    else
                    {
                        ShowUpgradeInfo();
                    }
                }
            }
            //Тулкит нижнего меню
            else if(evnt.toolkit is DB.GUI.Garage.Menu_Car)
            {
                ShowTuningInfo();
            }
            //Тулкит дерева апгрейдов
            else if(evnt.toolkit is DB.GUI.Garage.Tuning.MenuTuningTree)
            {
                MenuTuningTree tree = evnt.toolkit as MenuTuningTree;
                // The tree's elements are kept for ShowTunigTreeInfo, which searches them for a
                // ready upgrade.
                tuningTree = tree.iconHolder.treeElements;

                // After the install the selection handler is not added again, because the overlay
                // step is over.
                if(phase != 10)
                {
                    tree.onElementSelect += TuningElementSelected;
                }

                tuningTreeToolkit = tree;
                TutingTreeOpened();
            }
        }

        //Первый диалог
        private void InitDialogs()
        {
            float startTime = Time.realtimeSinceStartup;
            dialogWindow = new GUI.DialogWindow("training/training.tuning.intro", delegate ()
            {
                // The dialog starts no sooner than 0.6 seconds after the request: if the callback
                // runs 0.25 s later, a timer waits the remaining 0.35 s, and if it runs later than
                // 0.6 s the dialog starts at once.
                float delay = (0.6f - (Time.realtimeSinceStartup - startTime));

                dialogWindow.BindEvents(DialogClosed);

                if (delay <= 0.0f)
                {
                    dialogWindow.Start();
                }
                else
                {
                    new LanteTra.Timer(delay, dialogWindow.Start, "Training_Tuning.dialog_N1");
                }
            });
        }

        private void InitEndingDialogs()
        {
            float startTime = Time.realtimeSinceStartup;
            dialogWindow = new GUI.DialogWindow("training/training.tuning.ending", delegate ()
            {
                // Same scheme with a 0.2 second minimum; closing this dialog, with any exit code,
                // completes the quest.
                float delay = (0.2f - (Time.realtimeSinceStartup - startTime));

                dialogWindow.BindEvents((int c) =>
                {
                    Complite();
                });

                if (delay <= 0.0f)
                {
                    dialogWindow.Start();
                }
                else
                {
                    new LanteTra.Timer(delay, dialogWindow.Start, "Training_Tuning.dialog_N2");
                }
            });
        }

        private void DialogClosed(int exitCode)
        {
            // Only the second of the seven flags is enabled.
            GUI.Garage.BottomBar.current.EnableButtons(false, true, false, false, false, false, false);
            dialogsStage = 1;
            ShowUpgradeInfo();
        }

        private void ShowUpgradeInfo()
        {
            if(phase == 10)
            {
                return;
            }

            // One hint window is reused: if it exists it slides to the new spot over 0.33 s,
            // otherwise a new one is placed there by style, in screen-height units.
            if(infoWindow != null)
            {
                infoWindow.Animate(0.33f, new LanteTra.UI.Animations.Bottom(0.23f), new LanteTra.UI.Animations.Center(-0.39f));
            }
            else
            {
                infoWindow = new GUI.Tutorial.InfoWindow();
                infoWindow.Style("bottom:0.23sh;center:-0.39sh;");
            }

            infoWindow.SetText(LanteTra.Localization.GetString("training.tuning.tapBottomIcon"), 0.7f);

            infoWindow.SetArrow(GUI.Tutorial.ArrowSide.bottom, GUI.Tutorial.ArrowPosition.middle).StartArrawAnimation();
        }

        private void ShowTuningInfo()
        {
            if (phase == 10)
            {
                return;
            }

            if (infoWindow != null)
            {
                // Same reuse as in ShowUpgradeInfo, with the window moved higher and its arrow on
                // the top side.
                infoWindow.Animate(0.33f, new LanteTra.UI.Animations.Bottom(0.40f), new LanteTra.UI.Animations.Center(-0.488f));
            }
            else
            {
                infoWindow = new GUI.Tutorial.InfoWindow();
                infoWindow.Style("bottom:0.40sh;center:-0.488sh;");
            }

            infoWindow.SetText(LanteTra.Localization.GetString("training.tuning.tapTuningIcon"), 0.7f);

            infoWindow.SetArrow(GUI.Tutorial.ArrowSide.top, GUI.Tutorial.ArrowPosition.middle).StartArrawAnimation();
        }

        private void TutingTreeOpened()
        {
            if (phase == 10)
            {
                return;
            }

            // The moving hint is removed once the tree is open, and the next ShowUpgradeInfo or
            // ShowTuningInfo builds a new one.
            if (infoWindow != null)
            {
                infoWindow.Remove();
                infoWindow = null;
            }

            // The tree dialog plays only on the first opening; closing it shows the element hint.
            if (secondDialogInited)
            {
                ShowTunigTreeInfo();
            }
            else
            {
                float startTime = Time.realtimeSinceStartup;

                secondDialogInited = true;
                dialogWindow = new GUI.DialogWindow("training/training.tuning.tree", delegate ()
                {
                    float delay = (0.3f - (Time.realtimeSinceStartup - startTime));

                    dialogWindow.BindEvents(DialogTreeClosed);

                    if (delay <= 0.0f)
                    {
                        dialogWindow.Start();
                    }
                    else
                    {
                        new LanteTra.Timer(delay, dialogWindow.Start, "Training_Tuning.dialog_N3");
                    }
                });
            }
        }

        private void DialogTreeClosed(int exitCode)
        {
            ShowTunigTreeInfo();
        }

        private void ShowTunigTreeInfo()
        {
            if(phase >= 2)
            {
                return;
            }

            // The hint points at the first element whose upgrade is ready; if none is ready, no
            // hint appears and targetUpgradeID keeps its value.
            for(int i = 0; i < tuningTree.Length; i++)
            {
                TreeElement el = tuningTree[i];

                if(el != null && el.upgrade.CheckReady())
                {
                    targetUpgradeID = el.upgrade.id;

                    #region Создание окошка с всплывающим текстом
                    treeInfoWindow = new GUI.Tutorial.InfoWindow();
                    treeInfoWindow.Style("bottom:-0.20sh;center:-0px;").SetOuter(LanteTra.UI.GUI.active.rootNode);
                    treeInfoWindow.SetText(LanteTra.Localization.GetString("training.tuning.tapTreeElement"), 0.7f);
                    treeInfoWindow.SetArrow(GUI.Tutorial.ArrowSide.top, GUI.Tutorial.ArrowPosition.middle).StartArrawAnimation();
                    treeInfoWindow.AppendTo(el.icon);
                    #endregion

                    break;
                }
            }
        }

        private void TuningElementSelected(DB.Cars.UpgradeDesc upgrade)
        {
            if(targetUpgradeID != upgrade.id)
            {
                return;
            }

            // The handler removes itself, so the overlay is built once for each subscription.
            tuningTreeToolkit.onElementSelect -= TuningElementSelected;

            if (treeInfoWindow != null)
            {
                treeInfoWindow.Remove();
                treeInfoWindow = null;
            }

            // The overlay covers the whole screen at z-index 24, fades to black at 0.8 alpha over
            // 0.3 s, and hosts the three explanation windows below.
            blockBackground = new LanteTra.UI.TexturedRect().Style("width:100%;height:100%;color:#0000;z-index:24;").Animate(0.3f,
                new LanteTra.UI.Animations.Color(0.0f, 0.0f, 0.0f, 0.8f)).AppendToRoot() as LanteTra.UI.TexturedRect;

            #region Прорисовка объяснений на заблокированном окне
            GUI.Tutorial.InfoWindow info = new GUI.Tutorial.InfoWindow();
            info.SetText(LanteTra.Localization.GetString("training.tuning.upgradewInfo"), 0.7f).Style("top:0.26sh;center:0px;").AppendTo(blockBackground);

            info = new GUI.Tutorial.InfoWindow();
            info.SetText(LanteTra.Localization.GetString("training.tuning.resourcesList"), 0.7f).Style("bottom:0.2sh;center:-0.4sh;").AppendTo(blockBackground);

            // On narrower screens, with an aspect ratio under 1.4, the resources note moves from
            // -0.4 to -0.32 screen heights off centre.
            if(LanteTra.UI.GUI.active.aspectRation < 1.4f)
            {
                info.center = new LanteTra.UI.Unit(-0.32f, LanteTra.UI.SUnit.screenHeight);
            }

            info = new GUI.Tutorial.InfoWindow();
            info.SetText(LanteTra.Localization.GetString("training.tuning.button"), 0.7f).SetArrow(GUI.Tutorial.ArrowSide.bottom, GUI.Tutorial.ArrowPosition.middle).StartArrawAnimation().
                Style("bottom:0.2sh;center:0.34sh;").AppendTo(blockBackground);
            #endregion

            // The pushed escape action returns false while the overlay is up; OnCarUpgradeIntalled
            // pops it.
            LanteTra.Environment.current.PushEscapeAction(()=> false);
        }

        private void OnCarUpgradeIntalled(DB.Events.Cars_UpgradeInstalled evnt)
        {
            // The pop is tied to the overlay, so it happens only when the matching push did.
            if (blockBackground != null)
            {
                LanteTra.Environment.current.PopEscapeAction();
                blockBackground.Remove();
                blockBackground = null;
            }

            // Any installed upgrade moves the quest to its ending phase, whether or not the
            // overlay was shown.
            phase = 10;
        }

        public override void Complite()
        {
            // The unlock flags are set and the available button is enabled before base.Complite
            // runs.
            GameProgress.SetFlag(ProgressFlag.partition_available_upgrade);
            GUI.Garage.BottomBar.current.EnableAvailableButton();

            GameProgress.SetFlag(ProgressFlag.partition_available_dealer);

            GameProgress.SetFlag(ProgressFlag.partition_available_upgrade_styling);

            base.Complite();
        }

        #region Save&Load
        public override void ParceJSON(Dictionary<string, object> json)
        {
            base.ParceJSON(json);

            // A save without the key loads as phase 0, not 1.
            phase = json.GetInt("phase", 0);
        }

        protected override void ToJSON(StringBuilder stream)
        {
            base.ToJSON(stream);

            // Written with a leading comma after the base fields, under the key that ParceJSON
            // reads back.
            stream.Append(",\"phase\":").Append(phase);
        }
        #endregion

        protected override void Remove()
        {
            base.Remove();

            // Each subscription made in Init is removed here; the tree selection handler is
            // removed separately in TuningElementSelected.
            DB.Events.Manager.onEnvironmentStateChanged -= OnEnvironmentStateChanged;
            DB.Events.Manager.onGarageToolkitChanged -= OnToolkitChanged;
            DB.Events.Manager.onCarUpgradeInstalled -= OnCarUpgradeIntalled;
            DB.Events.Manager.onEnvironmentTransition -= EnvironmantsTransaction;
        }
    }
}
