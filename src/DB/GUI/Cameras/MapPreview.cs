/*
 * Flies the camera along a quadratic Bezier through three points over about five seconds, then
 * calls StartHeating on the race. Progress is eased by one curve. Position uses the eased value
 * directly, while rotation slerps between two orientations using its square root, so the turn runs
 * ahead of the movement.
 */
using LanteTra.Math;
using DB.Race.Drag;
using LanteTra.Tools.Unity;
using LanteTra.UI;
using UnityEngine;

namespace DB.GUI.Cameras
{
    public class MapPreview : CameraController
    {
        private Vector3[] positions;
        private Quaternion[] rotations;
        private float progress;
        private Drag_Base race;
        private AnimationCurve curve;

        public MapPreview(Drag_Base race)
        {
            this.race = race;
            positions = new Vector3[] 
            {
                new Vector3(4.64f, 6.81f, 28.4f),
                new Vector3(-7.72f, 3.95f, -8.03f),
                new Vector3(-1.8f, 0.42f, -51.36f),
            };
            rotations = new Quaternion[]
            {
                Quaternion.Euler(0f, 351f, 0f),
                Quaternion.Euler(356.2f, 297.2f, 0),
            };
            curve = Common.CurveDeserealize("0:0:0:0;0.4085806:0.6202455:2.129578:2.129578;1:1:0.03863577:0.03863577");
        }

        public override void Update()
        {
            base.Update();
            // Advances at 0.2 per second, so progress passes 1 after about five seconds.
            progress+=Time.deltaTime * 0.2f;

            // Past 1, the camera is left at its last pose and the race is told to start heating.
            if (progress > 1f)
            {
                race.StartHeating();
                return;
            }

            float t = curve.Evaluate(progress);
            Vector3 position = new Vector3
            (
                Interpolation.BezierQuadratic(positions[0].x, positions[1].x, positions[2].x, t),
                Interpolation.BezierQuadratic(positions[0].y, positions[1].y, positions[2].y, t),
                Interpolation.BezierQuadratic(positions[0].z, positions[1].z, positions[2].z, t)
            );

            camera.position = position;
            // The square root makes rotation lead the movement: an eased t of 0.25 already turns
            // the camera halfway.
            camera.rotation = Quaternion.Slerp(rotations[0], rotations[1], Mathf.Pow(t, 0.5f));
        }
    }
}
