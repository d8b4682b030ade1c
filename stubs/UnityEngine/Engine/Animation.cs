// Stand-in for the Unity engine: Animation and Animator; they keep what they are given and move nothing.
// An enabled Animator makes the frame loop send OnAnimatorIK(0) to the scripts of its object.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour
	{
		internal bool isPlaying;

		public bool Play()
		{
			isPlaying = true;
			return true;
		}

		public void Stop()
		{
			isPlaying = false;
		}
	}

	public class Animator : Behaviour
	{
		private readonly Dictionary<int, float> floats = new Dictionary<int, float>();
		private readonly Dictionary<AvatarIKGoal, Vector3> ikPositions = new Dictionary<AvatarIKGoal, Vector3>();
		private readonly Dictionary<AvatarIKGoal, Quaternion> ikRotations = new Dictionary<AvatarIKGoal, Quaternion>();
		private readonly Dictionary<AvatarIKGoal, float> ikPositionWeights = new Dictionary<AvatarIKGoal, float>();
		private readonly Dictionary<AvatarIKGoal, float> ikRotationWeights = new Dictionary<AvatarIKGoal, float>();

		// a stable number for a parameter name
		public static int StringToHash(string name)
		{
			unchecked
			{
				int h = (int)2166136261;
				foreach (char c in name) h = (h ^ c) * 16777619;
				return h;
			}
		}

		public void SetFloat(int id, float value)
		{
			floats[id] = value;
		}

		public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition)
		{
			ikPositions[goal] = goalPosition;
		}

		public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation)
		{
			ikRotations[goal] = goalRotation;
		}

		public void SetIKPositionWeight(AvatarIKGoal goal, float value)
		{
			ikPositionWeights[goal] = value;
		}

		public void SetIKRotationWeight(AvatarIKGoal goal, float value)
		{
			ikRotationWeights[goal] = value;
		}
	}

	public enum AvatarIKGoal
	{
		LeftFoot,
		RightFoot,
		LeftHand,
		RightHand
	}
}
