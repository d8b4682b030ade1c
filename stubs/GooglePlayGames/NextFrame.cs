// Stand-in for Google Play Games: the service answers a call on a later frame, never inside it; this object
// runs the answers of the calls made in one frame at the next frame's Update.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GooglePlayGames
{
	class NextFrame : MonoBehaviour
	{
		static NextFrame instance;
		static readonly List<Action> answers = new List<Action>();

		internal static void Run(Action answer)
		{
			if (instance == null)
			{
				var holder = new GameObject("PlayGamesAnswers");
				DontDestroyOnLoad(holder);
				instance = holder.AddComponent<NextFrame>();
			}
			answers.Add(answer);
		}

		void Update()
		{
			Action[] due = answers.ToArray();
			answers.Clear();
			foreach (Action answer in due) answer();
		}
	}
}
