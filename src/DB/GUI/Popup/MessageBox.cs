/*
 * Shows a general message popup with a caller-supplied title and text and a single OK button. The
 * button and the escape key both go through Close. Close runs an optional callback that the caller
 * can set at any time before closing with BindCloseAction.
 */
using System;
using LanteTra;
using LanteTra.UI;
using DB.Progress;

namespace DB.GUI.Popup
{
    public class MessageBox: NotificatorBase
    {
        private  Atlas     atlas;
        private  Label     windowText;
        private  NotificationButtonGreen   showButton;

        /// <summary>
        /// Stays null until BindCloseAction is called, and Close skips it while it is null.
        /// </summary>
        private System.Action onCloseAction = null;

        public MessageBox(string title, string text): base(title, null, true) {
            zIndex = 600;
            windowBack.width  = 0.765f.sh();
            windowBack.height = 0.463f.sh();

            atlas = Atlas.LockTemporary("texture/gui/atlas/popup/", "popup");

            windowText = new Label(0.043f.sh(), TextAlign.center, TextVAlign.middle).SetColorFilling().SetText(text).Style("top:0.1sh;width:90%;height:0.1842sh;center:0px;").AppendTo(_container) as Label;

            showButton = (new NotificationButton("OK", Close)).Style("bottom:0.02sh;center:0.0px;width:0.250sh;").AppendTo(_container) as NotificationButtonGreen;

            LanteTra.Environment.current.PushEscapeAction(delegate {
                Close();
                return false;
            });
        }

        public override void Close() {
            base.Close();
            if(onCloseAction != null) onCloseAction();
        }

        /// <summary>
        /// Replaces any earlier callback; only one is kept.
        /// </summary>
        public void BindCloseAction(System.Action action) {
            onCloseAction = action;
        }

        public override void Remove() {
            LanteTra.Environment.current.PopEscapeAction();

            Atlas.UnlockTemporary("popup");
            base.Remove();
        }
    }
}
