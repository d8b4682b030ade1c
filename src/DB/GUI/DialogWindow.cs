/*
 * Runs a scripted character dialog read from a localized JSON resource. Each state in it either
 * shows a character replica with answer buttons or closes the window with an exit code. The
 * constructor parses the file, suspends appearing and loads each listed character bundle in turn;
 * once all are loaded, onReady is scheduled, which by default is Start, showing state 0 and
 * resuming appearing. SetState finds the state by id and hands replicas to SetReplica, which
 * builds its layout once and then only refreshes it. Each answer button calls SetState again, so
 * navigation runs through that one method, and Remove unloads the character bundles.
 */
using UnityEngine;
using System.Collections.Generic;
using LanteTra;
using LanteTra.UI;
using LanteTra.Common;
using LanteTra.DataProcess;
using DB.Events;
using Rect = LanteTra.UI.Rect;
using Animations = LanteTra.UI.Animations;

namespace DB.GUI
{
    public class DialogWindow : WindowSimple
    {
        /// <summary>
        /// Index of the next character bundle to load; it equals the number of characters once
        /// loading is done.
        /// </summary>
        private int charactersLoadedCount = 0;
        private Dictionary<string, object> dialog;
        private string dialogName;

        /// <summary>
        /// Receives the exit code when an exit state closes the window.
        /// </summary>
        private System.Action<int> onClose;
        /// <summary>
        /// Receives the state id after a replica state has been shown.
        /// </summary>
        private System.Action<int> onStateChanged;
        private System.Action onReady;

        /// <summary>
        /// The path includes Localization.prefix, so each language has its own dialog files; a
        /// missing file throws at once.
        /// </summary>
        public DialogWindow(string name, System.Action onReady)
        {
            string path = "local/" + Localization.prefix + "/dialogs/" + name;

            TextAsset loadedFile = Resources.Load<TextAsset>(path);
            if (loadedFile == null)
                throw new System.Exception("Dialog not found " + path);
            dialog = Json.Parse(loadedFile.text) as Dictionary<string, object>;
            dialogName = name;
            // With no onReady given, Start runs once the bundles are loaded and shows state 0.
            this.onReady = onReady ?? new System.Action(Start);
            // Only the parsed dictionary is kept, so the text asset is released straight away.
            Resources.UnloadAsset(loadedFile);
            // Keeps the window from appearing until Start calls ContinueApearing after the first
            // state is set.
            SuspendApearing();
            CheckCharactersLoaded();
        }

        /// <summary>
        /// Replaces both callbacks, so an omitted argument clears a callback bound earlier.
        /// </summary>
        public DialogWindow BindEvents(System.Action<int> onClose = null, System.Action<int> onStateChanged = null)
        {
            this.onClose = onClose;
            this.onStateChanged = onStateChanged;
            return this;
        }

        /// <summary>
        /// Scans the "states" array in order for a matching "id"; a state with no id reads as -99
        /// and matches no state number of 0 or more. Errors while applying a state are logged to
        /// metrics and swallowed. Only a missing id throws. A state type other than replica or exit
        /// does nothing but still counts as found.
        /// </summary>
        public void SetState(int index)
        {
            var states = dialog.GetArray("states");
            for (int i = 0; i < states.Count; i++)
            {
                var state = states.GetJSON(i);
                int id = state.GetInt("id", -99); //0 - is common begin
                if (id != index)
                    continue;

                DialogStateType type = (DialogStateType)state.GetInt("type", 0);
                try
                {
                    switch (type)
                    {
                        case DialogStateType.replica: SetReplica(state); if (onStateChanged != null) onStateChanged(index); break;
                        // The window is closed before onClose runs, and the code comes from
                        // exit.code, defaulting to 0.
                        case DialogStateType.exit: Close(); if (onClose != null) onClose(state.GetJSON("exit").GetInt("code", 0)); break;
                    }
                }
                catch (System.Exception ex)
                {
                    // The metric is a nested chain of dialog, dialog name, state and exception
                    // message.
                    Metrics.LogEvent("issue",
                        new MetricEventParam("dialog",
                        new MetricEventParam(dialogName,
                        new MetricEventParam("state_" + id,
                        new MetricEventParam(ex.Message)))));
                    Metrics.LogError("Dialog " + dialogName + " chenge state to: " + id + " Exception: " + ex.Message, ex.StackTrace);
                }
                return;
            }
            throw new System.Exception("Unknown state " + index + " in dialog " + dialogName);
        }


        /// <summary>
        /// The name plate, avatar, text label and action holder are built on the first replica and
        /// reused for every later one.
        /// </summary>
        bool replicaInited = false;
        TexturedRect characterAvatar;
        StretchHorizontal nameBack;
        Label characterName;
        Label replicaText;
        Element actionHolder;

        /// <summary>
        /// The disappear animation uses half of this, 0.5 s, scaled per element: the avatar takes
        /// 0.5 s, the name back 0.4 s, the name 0.6 s, the text 0.5 s and the actions 0.425 s.
        /// </summary>
        const float fadeTime = 1f;
        void SetReplica(Dictionary<string, object> state)
        {
            var replica = state.GetJSON("replica");
            int characterId = replica.GetInt("characterID");
            int characterVar = replica.GetInt("characterVar");
            if (!replicaInited)
            {
                var atlas = Atlas.Get("shared");

                replicaInited = true;
                nameBack = new StretchHorizontal(0.12f.screenHeight())
                .SetSprite(atlas["window.dialog.name.back"], 31)
                    .Style("height:0.094sh;left:0.0sh;z-index:17;width:0.5921sh;bottom:0px;color:#fff0;")
                    .Animate(0.8f,
                        new Animations.Color(Color.white)
                        )
                    .AppendTo(container) as StretchHorizontal;

                new StretchHorizontal(0.12f.screenHeight())
                .SetSprite(atlas["window.dialog.name.splitter"], 31)
                    .Style("height:0.0039sh;width:0.5921sh;top:0px;color:#fff0;")
                    .Animate(1.1f,
                        new Animations.Color(Color.white)
                        )
                    .AppendTo(nameBack);

                characterName = new Label(0.06f.screenHeight(), TextAlign.center, TextVAlign.top).SetColorFilling(Color.white, new Color(0.55f, 0.75f, 0.98f), FontColorFilling.verticalGradient)
                    .Style("width:100%;height:0.0592sh;top:0.008sh;")
                    .AppendTo(nameBack) as Label;
                // Below a 1.4 aspect ratio the text shrinks from 0.04 to 0.037 sh, its area
                // narrows from 0.9 to 0.8 sh, and the avatar starts and settles further left.
                if (LanteTra.UI.GUI.active.aspectRation < 1.4f)
                {
                    characterAvatar = new TexturedRect()
                        .Style("bottom:0px;left:-0.2sh;width:0.5526sh;height:0.5789sh;z-index:15;color:#fff0;")
                        .Animate(1f, CurvesPrefab.smoothStop,
                            new Animations.Color(Color.white),
                            new Animations.Left(-0.05f)
                            )
                        .SetOuter(true, this)
                        .AppendTo(container) as TexturedRect;
                    replicaText = new Label(0.037f.screenHeight(), TextAlign.left, TextVAlign.top).SetAutosize(false, false)
                        .SetTextAreaSize(new Vector2(Screen.height * 0.8f, 20))
                        .Style("width:0.8sh;right:0.02sh;middle:-0.05sh;")
                        .AppendTo(container) as Label;
                }
                else
                {
                    characterAvatar = new TexturedRect()
                        .Style("bottom:0px;left:-0.1sh;width:0.5526sh;height:0.5789sh;z-index:15;color:#fff0;")
                        .Animate(1f, CurvesPrefab.smoothStop,
                            new Animations.Color(Color.white),
                            new Animations.Left(0f)
                            )
                        .SetOuter(true, this)
                        .AppendTo(container) as TexturedRect;
                    replicaText = new Label(0.04f.screenHeight(), TextAlign.left, TextVAlign.top).SetAutosize(false, false)
                        .SetTextAreaSize(new Vector2(Screen.height * 0.9f, 20))
                        .Style("width:0.9sh;right:0.053sh;middle:0px;")
                        .AppendTo(container) as Label;
                }

                actionHolder = new Rect().Style("width:0.8486sh;height:0.108sh;color:#fff2;right:0.06sh;bottom:0.01sh;").AppendTo(container);

                // Registered inside the one-time setup, so the fade-out handler is attached only
                // once however many replicas are shown.
                onDesapear += delegate
                {
                    float t = fadeTime * 0.5f;

                    characterAvatar.Animate(
                        t * 1f, new Animations.Left(-0.2f), new Animations.Color(new Color(1, 1, 1, 0)));

                    nameBack
                        .Animate(t * 0.8f, new Animations.Left(-0.3f),
                            new Animations.Color(new Color(1, 1, 1, 0)))
                        ;
                    characterName
                        .FadeOut(t * 1.2f)
                        ;
                    replicaText
                        .Animate(t * 1f, new Animations.Right(-0.5f),
                            new Animations.Color(new Color(1, 1, 1, 0)))
                        ;
                    actionHolder.FadeOutRecursively(t * 0.85f);
                };
            }



            replicaText.SetText(replica.GetString("text", "...... ...... ......"), true);
            // Setting the height from the measured text size makes the label box fit the wrapped
            // text.
            replicaText.height = replicaText.fontParams.calculatedSize.y;
            // Clears the previous state's buttons before adding the new ones.
            actionHolder.Empty();
            var actions = replica.GetArray("actions");
            for (int i = 0; i < actions.Count; i++)
            {
                var action = actions.GetJSON(i);
                // Copied into a local inside the loop, so each button's lambda keeps its own
                // target state.
                int targetState = action.GetInt("state");
                // Buttons are placed from the right in steps of 0.42 sh: the first at right 0 sh,
                // the second at right 0.42 sh.
                new ActionButton(Localization.GetString(action.GetString("text")), () => { SetState(targetState); })
                    .Style("width:0.3421sh;right:" + (0.42f * i) + "sh;")
                    .AppendTo(actionHolder)
                    ;
            }

            // The name comes from the "character.<id>.name.short" key; the avatar is the texture
            // named by characterVar in the "character_<id>" bundle, which CheckCharactersLoaded
            // loads beforehand.
            characterName.SetText(Localization.GetString("character." + characterId + ".name.short"));
            characterAvatar.SetTexture(BundleManager.GetBundle("character_" + characterId).GetObject<Texture>(characterVar.ToString()));
        }



        public void Start()
        {
            SetState(0);
            ContinueApearing();
        }
        /// <summary>
        /// Same as Start but opens at the given state instead of state 0.
        /// </summary>
        public void Start(int state)
        {
            SetState(state);
            ContinueApearing();
        }

        /// <summary>
        /// Loads one bundle at a time, and each load's callback advances the counter and calls this
        /// method again. With two characters, bundle 0 loads, the count becomes 1, bundle 1 loads,
        /// the count becomes 2, and onReady is scheduled. With no characters, onReady is scheduled
        /// at once.
        /// </summary>
        void CheckCharactersLoaded()
        {
            var _characters = dialog.GetArray("characters");
            if (_characters.Count != charactersLoadedCount)
            {
                var id = _characters.GetInt(charactersLoadedCount);
                BundleManager.LoadBundle("textures/character/char_" + id, "character_" + id, (b) =>
                {
                    charactersLoadedCount++;
                    CheckCharactersLoaded();
                });
            }
            else
                LanteTra.Application.ExecuteAfterUpdate(onReady);
        }


        /// <summary>
        /// Unloads each character bundle under the same "character_&lt;id&gt;" name it was loaded
        /// with.
        /// </summary>
        public override void Remove()
        {
            base.Remove();
            var _characters = dialog.GetArray("characters");
            for (int i = 0; i < _characters.Count; i++)
            {
                var id = _characters.GetInt(i);
                BundleManager.UnloadBundle("character_" + id);
            }
        }


        /// <summary>
        /// A big round answer button, taller at 0.105 sh, with a larger 0.045 sh font moved down by
        /// 0.023 sh; it uses label directly, so it needs a non-null title.
        /// </summary>
        public class ActionButton : ButtonShared
        {
            public ActionButton(string title, System.Action tapAction) : base(title, tapAction, TextureSprite.roundBig)
            {
                height = new Unit(0.105f, SUnit.screenHeight);

                label.SetFontSize(new Unit(0.045f, SUnit.screenHeight))
                    .Style("top:0.023sh;");
            }
        }

    }
}
