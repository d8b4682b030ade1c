/*
 * Runs the first-car picker, which offers four fixed cars that can be browsed by page switcher or
 * by horizontal swipe. Prepare builds the intro dialog, and the end dialog is only created inside
 * the intro's callback. ShowDialog starts the intro after one second. When the intro reports back,
 * the picker UI appears and swipes are accepted. Choosing a car hides the UI and starts the end
 * dialog after one second. The end dialog's events lead to SelectCar, and its constructor callback
 * removes the preloader and signals ResourcesLoaded.
 */
using UnityEngine;
using System.Collections.Generic;

using LanteTra;
using LanteTra.UI;
using LanteTra.Math;

using DB.Environments;


namespace DB.GUI.Controllers
{
    public class FirstCarSelectGUI : LanteTra.UI.GUI
    {
        FirstCarSelect selectEnv;
                
        /// <summary>
        /// Starts at 0, which matches the label's initial text names[0]; FocusToCar keeps it within
        /// 0..3.
        /// </summary>
        int currentCarIndex;
        PageSwitcher pageSwitcher;

        Label carNameLabel;
        string[] names;

        Preloader preloader;
        ChooseCarButton button;

        DialogWindow dialog_Intro;
        DialogWindow dialog_End;

        /// <summary>
        /// Until ShowChooseInterface sets this, FingerDown ignores touches, so nothing can be
        /// swiped while the intro dialog runs.
        /// </summary>
        bool inited = false;

        public FirstCarSelectGUI(FirstCarSelect environment)
            : base(environment)
        {
            selectEnv = environment;

            // There is one page per car. Selecting a page calls PageSwitched, which focuses that
            // car.
            pageSwitcher =
                new PageSwitcher(4, PageSwitched)
                .Style("center:-0.25sh;bottom:0.075sh;")
                .AppendToRoot()
                .Hide() as PageSwitcher;


            // Each index matches the car index passed to selectEnv.FocusToCar, so the order must
            // match the environment's cars.
            names = new string[4]{
                "Cobalt",
                "240 SX",
                "M3 E30",
                "Celica"
            };

            rootNode.OnFingerDown(FingerDown);

            carNameLabel = new Label(new Unit(0.09f, SUnit.screenHeight), TextAlign.left, TextVAlign.top)
                .SetText(names[0])
                .SDF_Effect_Stroke(Color.black, 0.5f, 0.5f).Style("top:0.1sh;left:0.05sh;width:0.8sh;")
                .AppendToRoot()
                .Hide() as Label;

            button = new ChooseCarButton("Выбрать", ChooseCurrentCar)
                .Style("width:0.5sh;bottom:0.05sh;right:0.05sh;")
                .AppendToRoot()
                .Hide() as ChooseCarButton;

            // If a preloader is already shown, it is moved under this screen's root; otherwise a
            // new game preloader is created.
            if (Preloader.current == null)
            {
                preloader = new Preloader(PreloaderType.game);
            }
            else
            {
                preloader = Preloader.current;
                preloader.AppendTo(rootNode);
            }
            preloader.SetStatusText(Localization.GetString("preloader.loading"));
        }

        public void Prepare()
        {
            // dialog_End is assigned only when the intro's callback runs, so ChooseCurrentCar
            // depends on that callback having happened first.
            dialog_Intro = new DialogWindow("training/chooseCar.init", delegate
            {
                dialog_End = new DialogWindow("training/chooseCar.end", delegate
                {
                    preloader.Remove();
                    selectEnv.ResourcesLoaded();
                });
            });
        }

        public void ShowDialog()
        {
            new Timer(1.0f, () =>
            {
                dialog_Intro.BindEvents(ShowChooseInterface).Start();
            }, "FirstCarSelectGUI.Prepare");
        }


        void ShowChooseInterface(int code)
        {
            inited = true;
            // The choose button stays hidden until a car is focused, because FocusToCar shows it.
            button.Hide();
            pageSwitcher.Show();
            carNameLabel.Show();

            selectEnv.ShowHelp();
        }

        void ChooseCurrentCar()
        {
            button.Hide();
            pageSwitcher.Hide();
            carNameLabel.Hide();

            new Timer(1.0f, () =>
            {
                dialog_End.BindEvents(GoToGarage).Start();
            }, "FirstCarSelectGUI.ChooseCurrentCar");
        }

        void GoToGarage(int code)
        {
            selectEnv.SelectCar();
        }

        void FingerDown(Element pSender, LanteTra.UI.Event pEvent)
        {
            FingerTouchState touchState = pEvent.touchState;
            // The flag belongs to this one touch, so a single swipe moves at most one car however
            // far the finger travels.
            bool touchHandled = false;

            if (!inited)
            {
                return;
            }

            touchState.onUpdate += (t) =>
            {
                if (touchHandled)
                {
                    return;
                }
                
                // The horizontal travel is measured in screen heights. On a 1080 px tall screen,
                // the 0.08 threshold is about 86 px. Dragging right selects the previous car and
                // dragging left selects the next.
                Vector2 dir = t.position - t.startPosition;
                dir.x /= screenHeight;

                if (dir.x > 0.08f)
                {
                    touchHandled = true;
                    FocusToCar(currentCarIndex - 1);
                    pageSwitcher.SwitchPage(currentCarIndex);
                }
                else if (dir.x < -0.08f)
                {
                    touchHandled = true;
                    FocusToCar(currentCarIndex + 1);
                    pageSwitcher.SwitchPage(currentCarIndex);
                }

            };

        }

        void PageSwitched(int pageSwitched)
        {
            Debug.Log("switched! ");
            FocusToCar(pageSwitched);
        }

        void FocusToCar(int carIndex)
        {
            // Out-of-range indices are clamped to 0..3. For example, swiping right on car 0 asks
            // for -1, which becomes 0; the button is then shown and the method returns because the
            // index did not change.
            if (carIndex < 0)
            {
                carIndex = 0;
            }

            if (carIndex > 3)
            {
                carIndex = 3;
            }
            
            button.Show();
            if (currentCarIndex == carIndex)
            {
                return;
            }

            // The index is updated inside the call. The label then fades to transparent over 0.2
            // s, the text swap sits in that animation's callback, and the label fades back in over
            // 0.2 s.
            selectEnv.FocusToCar(currentCarIndex = carIndex);
            carNameLabel.Animate(0.2f, delegate
            {
                carNameLabel.SetText(names[currentCarIndex]);
            }, new LanteTra.UI.Animations.Color(1, 1, 1, 0)

            ).Animate(0.2f,
               new LanteTra.UI.Animations.Color(1, 1, 1, 1)
            );

          
        }

        public override void Remove()
        {
            base.Remove();
        }

    }

}
