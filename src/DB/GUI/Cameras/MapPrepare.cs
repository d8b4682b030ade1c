/*
 * Plays a scripted camera intro of three shots and reports the end through onComplited. Each shot
 * moves the camera from a start pose to an end pose over its duration, eased by its curve. When
 * 0.3 of a shot remains, a full-screen fade to black and back covers the cut. A tap anywhere on
 * the GUI root ends the sequence early, and Update then removes the tap handler and calls
 * onComplited.
 */
using LanteTra.Tools.Unity;
using LanteTra.UI;
using UnityEngine;
using System;
using DB.Race.Drag;
using DB.Race;
using Event = LanteTra.UI.Event;

namespace DB.GUI.Cameras
{
    public class MapPrepare : CameraController
    {
        /// <summary>
        /// Seconds elapsed in the current shot; reset to 0 when the shot changes, which drops any
        /// overshoot.
        /// </summary>
        private float progress;
        private int currentKey;
        private CameraKey[] keys;
        private bool ended;
        public Action onComplited;
        /// <summary>
        /// Limits the cut fade to one per shot; cleared when the next shot begins.
        /// </summary>
        private bool fadeStart;

        /// <summary>
        /// Shots play in array order. Each key holds start and end position, start and end
        /// rotation, a duration in seconds and a serialized easing curve.
        /// </summary>
        public MapPrepare(DB.Race.Race race, Action onComplited)
        {
            keys = new CameraKey[] 
            {
                new CameraKey
                (
                    new Vector3(6.5f, 3.46f, -2.45f),
                    new Vector3(6.5f, 2.95f, 1.09f),
                    Quaternion.Euler(51.53f, -126.6f, 22.22f),
                    Quaternion.Euler(48.2f, -133.9f, 20.1f),
                    4f,
                    "0:0:0:0;1:1:0:0"
                ),
                new CameraKey
                (
                    new Vector3(-7.41f, 1.11f, 0.54f),
                    new Vector3(-7.41f, 0.55f, 0.54f),
                    Quaternion.Euler(3.99f, -263.6f, 358.8f),
                    Quaternion.Euler(359.7f, -263.6f, 359.3f),
                    3.5f,
                    "0:0:0:0;1:1:0:0"
                ),
                new CameraKey
                (
                    new Vector3(5.58f, 1.79f, 1.43f),
                    new Vector3(-5.88f, 1.79f, 1.43f),
                    Quaternion.Euler(32.7f, 188.3f, 0f),
                    Quaternion.Euler(32.7f, 157.1f, 0f),
                    5f,
                    "0:0:0:0;1:1:0:0"
                ),
            };

            this.onComplited = onComplited;
            LanteTra.UI.GUI.active.rootNode.OnTap(OnRootTap);
        }

        /// <summary>
        /// Only sets the flag; unsubscribing and the callback happen in Update.
        /// </summary>
        private void OnRootTap(Element element, Event evnt)
        {
            Debug.Log("Tap tap tap");
            ended = true;
        }

       

        public override void Update()
        {
            base.Update();

            if (ended)
            {
                LanteTra.UI.GUI.active.rootNode.OnTap_Remove(OnRootTap);
                if (onComplited != null)
                    onComplited();
                return;
            }

            progress += Time.deltaTime;

            CameraKey key = keys[currentKey];

            // For example, the first shot lasts 4, so at progress 4 the second shot starts from 0.
            // After the third shot, currentKey equals keys.Length and the sequence ends without
            // moving the camera that frame.
            if (progress >= key.duration)
            {
                progress = 0;
                ++currentKey;
                fadeStart = false;
                if (currentKey == keys.Length)
                {
                    ended = true;
                    return;
                }
                key = keys[currentKey];
            }

            // Fires once when less than 0.3 of the shot remains, for example after 3.7 of a
            // 4-second shot, so the screen is dark around the cut.
            if (progress > key.duration - 0.3f  && !fadeStart)
            {
                Element fade = null;
                // Declared before assignment so the removal callback can refer to this element
                // once its animations finish.
                fade = new TexturedRect()
                    .Style("width:100%;height:100%;color:#0000;z-index:50;")
                    .Animate(0.3f, new LanteTra.UI.Animations.Color(new Color(0, 0, 0, 1)))
                    .Animate(0.3f, ()=>fade.Remove(), new LanteTra.UI.Animations.Color(new Color(0, 0, 0, 0)))
                    .AppendToRoot();

                fadeStart = true;
            }

            // Normalized shot time, eased by the curve, drives both the position lerp and the
            // rotation slerp.
            float position = key.curve.Evaluate(progress / key.duration);
            camera.position = Vector3.Lerp(key.positionS, key.positionE, position);
            camera.rotation = Quaternion.Slerp(key.rotationS, key.rotationE, position);
        }

        /// <summary>
        /// One shot's poses and timing; the curve string is parsed once, when the key is built.
        /// </summary>
        struct CameraKey
        {
            public Vector3    positionS;
            public Vector3    positionE;
            public Quaternion rotationS;
            public Quaternion rotationE;
            public AnimationCurve   curve;
            public float duration;

            public CameraKey(Vector3 ps, Vector3 pe, Quaternion rs, Quaternion re, float d, string curve)
            {
                positionS = ps;
                positionE = pe;
                rotationS = rs;
                rotationE = re;
                duration = d;
                this.curve = Common.CurveDeserealize(curve);
            }
        }
    }
}
