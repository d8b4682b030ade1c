/*
 * Holds the camera and car animations for a race. Each is loaded from a JSON text asset in
 * Resources: the asset is loaded, its text parsed into a dictionary and handed to the matching
 * ParseJSON, then the asset is unloaded.
 */
using DB.Physic.Car;

using LanteTra;
using DB.Cars;
using DB.Cars.Animator;
using UnityEngine;
using System.Collections.Generic;
using LanteTra.DataProcess;

namespace DB.Race
{
	public struct AnimationSet
	{
		public CameraAnimation camera;
		
		public DB.Cars.Animator.Animator[] cars;

		public bool relativeTrack{get; private set;}

		public void SetCameraAnimation (string path)
		{
			TextAsset textAsset = Resources.Load<TextAsset> (path);
			this.camera = CameraAnimation.ParseJSON (Json.Parse(textAsset.text) as Dictionary<string, object>);
			Resources.UnloadAsset (textAsset);
		}

		public void SetCarAnimations (string path1, string path2, bool relativeTrack = true)
		{
			// Always two slots, with index 0 filled from path1 and index 1 from path2. Each call
			// builds a new array, so earlier car animators are dropped.
			cars = new DB.Cars.Animator.Animator[2];

			TextAsset textAsset = Resources.Load<TextAsset> (path1);
			cars [0] = SerializedAnimator.ParseJSON (Json.Parse(textAsset.text) as Dictionary<string, object>);
			Resources.UnloadAsset (textAsset);

			textAsset = Resources.Load<TextAsset> (path2);
			cars [1] = SerializedAnimator.ParseJSON (Json.Parse(textAsset.text) as Dictionary<string, object>);
			Resources.UnloadAsset (textAsset);

			this.relativeTrack = relativeTrack;
		}
	}
}
