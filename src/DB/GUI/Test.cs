/*
 * Builds a full-screen test screen with a status label, an atlas registered under "test" and five
 * draggable sprites. Hovering a finger over a sprite tints it red, and moving the finger away
 * restores it. Finger-down marks the sprite with a "binded" attribute, swaps its sprite by finger
 * id and makes it follow that finger until the touch ends. Update ticks RotationController and
 * writes its angle into the label every frame, replacing any text set earlier.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using LanteTra.UI;
using LanteTra;
using Animations = LanteTra.UI.Animations;

/**
 * This namespace contains graphical user interface classes of the showroom.
 */
namespace DB.GUI {
    public class Test : TexturedRect
    {
        private string[] logs;
        private Label statusLabel;
        private StringBuilder sb;

        public Test() {
            Style("width:100%;height:100%;color:#000000;").AppendToRoot();

            // Holds the 20 most recent lines, starting as "0" to "19". AddString shifts them and
            // rebuilds the label text from this array.
            logs = new string[20];
            statusLabel = new Label(new Unit(0.03f, SUnit.screenHeight), TextAlign.left, TextVAlign.top)
                .SetLineHeight(1.0f)
                .SDF_SetThreshold(0.2f, 0.65f)
                .SetText(string.Empty)
                .Style("width:100%;height:100px;left:0.1sh;bottom:0.06sh;z-index:10;color:#fff;")
                .AppendTo(this) as Label;

            sb = new StringBuilder();
            for (int i = 0; i < logs.Length; i++) {
                logs[i] = i.ToString();

                sb.AppendLine(logs[i]);
            }

            // Registers the atlas with a converter that turns a sprite size into screen-height
            // units by dividing it by 500.
            Atlas.Add("test",
                Resources.Load("texture/gui/atlas/test/atlas") as Texture2D,
                (Resources.Load("texture/gui/atlas/test/map") as TextAsset).text,
                size => new Unit(size / 500, SUnit.screenHeight));


            RotationController.Init();

            for (int i = 0; i < 5; i++) {
                Element e = new TexturedRect()
                    .SetSprite(Atlas.Get("test")["menu." + i])
                    .Style(";top:" + (100 * i) + "px;left:" + (100 + 160 * i) + "px;z-index:20;")
                    .AppendTo(this);

                // While "binded" is set the sprite is being dragged, and the hover tint is
                // skipped.
                e.OnFingerOver((s, ev) => {
                    if (s.attr.ContainsKey("binded"))
                        return;
                        s.StopAnimation()
                            .Animate(0.3f,
                                new Animations.Color(Color.red),
                                new Animations.PixrlCorrection(-10));
                })
                .OnFingerOut((s, ev) => {

                    var ftState = ev.addParams as FingerTouchState;
                    // During a drag, the out effect runs only once the touch has ended, so the
                    // tint is kept while dragging.
                    if (s.attr.ContainsKey("binded") && ftState.state != FingerState.touchEnded)
                        return;
                    s.StopAnimation()
                        .Animate(0.3f,
                            new Animations.Color(Color.white),
                            new Animations.PixrlCorrection(0));
                })
                .OnFingerDown((s, ev) => {
                    if (s.attr.ContainsKey("binded"))
                        return;
                    s.SetAttribute("binded", true);
                    // The grab offset is captured, so the sprite keeps its position relative to
                    // the finger while it follows.
                    Vector2 positionOffset = ev.relCursorPoint;
                    FingerTouchState ftState = ev.addParams as FingerTouchState;
                    (s as TexturedRect).SetSprite(Atlas.Get("test")["menu." + ftState.fingerId]);
                    ftState.onUpdate += f => {
                        s.left = new Unit(f.position.x - positionOffset.x);
                        s.top = new Unit(f.position.y - positionOffset.y);
                    };
                    // When the touch ends, the rotation controller is re-initialized and the
                    // marker cleared, so hover and new drags work again.
                    ftState.onEnded += f => {
                        RotationController.Init();
                        s.attr.Remove("binded");
                    };
                });

            }

        }

        /// <summary>
        /// Shifts every entry one slot toward index 0, dropping the oldest. It then stores text in
        /// the last slot and rebuilds the label from all 20 lines.
        /// </summary>
        private void AddString(string text) {
            sb.Length = 0;
            for (int i = 1; i < logs.Length; i++) {
                logs[i - 1] = logs[i];
                sb.AppendLine(logs[i - 1]);
            }
            logs[logs.Length - 1] = text;
            sb.AppendLine(text);
            statusLabel.SetText(sb.ToString());
        }

        public override void Update() {
            base.Update();
            RotationController.Update();
            statusLabel.SetText(" rotation angle:" + RotationController.angle);
        }
    }
}
