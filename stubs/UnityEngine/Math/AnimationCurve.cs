// Stand-in for the Unity engine: AnimationCurve, keys in time order joined by cubic Hermite pieces.
// Before the first key and after the last the curve holds their values.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class AnimationCurve
	{
		List<Keyframe> m_Keys = new List<Keyframe>();

		public AnimationCurve(params Keyframe[] keys)
		{
			if (keys != null)
			{
				m_Keys.AddRange(keys);
				Sort();
			}
		}

		public AnimationCurve()
		{
		}

		// a copy: changing it does not change the curve
		public Keyframe[] keys
		{
			get { return m_Keys.ToArray(); }
		}

		// a straight line from (timeStart, valueStart) to (timeEnd, valueEnd)
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float slope = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, slope, slope), new Keyframe(timeEnd, valueEnd, slope, slope));
		}

		// stable, so keys of equal time keep their order
		void Sort()
		{
			m_Keys = m_Keys.OrderBy(k => k.time).ToList();
		}

		int IndexOfTime(float time)
		{
			for (int i = 0; i < m_Keys.Count; i++)
			{
				if (m_Keys[i].time == time) return i;
			}
			return -1;
		}

		// the new key's index, or -1 when a key is already at that time
		public int AddKey(Keyframe key)
		{
			if (IndexOfTime(key.time) >= 0) return -1;
			int index = 0;
			while (index < m_Keys.Count && m_Keys[index].time < key.time) index++;
			m_Keys.Insert(index, key);
			return index;
		}

		// takes key index out and puts key in, in time order; if another key is already at key's time,
		// key goes in at the old key's time. Gives the new index.
		public int MoveKey(int index, Keyframe key)
		{
			if (index < 0 || index >= m_Keys.Count) throw new ArgumentOutOfRangeException("index");
			float oldTime = m_Keys[index].time;
			m_Keys.RemoveAt(index);
			if (IndexOfTime(key.time) >= 0) key.time = oldTime;
			int at = 0;
			while (at < m_Keys.Count && m_Keys[at].time <= key.time) at++;
			m_Keys.Insert(at, key);
			return at;
		}

		// sets the key's in and out tangents to one slope through it, from the slopes to its neighbours;
		// weight 0 takes their mean, towards -1 or 1 it leans to the slope before or after the key
		public void SmoothTangents(int index, float weight)
		{
			if (index < 0 || index >= m_Keys.Count) return;
			Keyframe k = m_Keys[index];
			bool hasPrev = index > 0 && m_Keys[index - 1].time < k.time;
			bool hasNext = index < m_Keys.Count - 1 && m_Keys[index + 1].time > k.time;
			float slopeIn = hasPrev ? (k.value - m_Keys[index - 1].value) / (k.time - m_Keys[index - 1].time) : 0f;
			float slopeOut = hasNext ? (m_Keys[index + 1].value - k.value) / (m_Keys[index + 1].time - k.time) : 0f;
			float tangent;
			if (hasPrev && hasNext)
			{
				tangent = ((1f - weight) * slopeIn + (1f + weight) * slopeOut) * 0.5f;
			}
			else
			{
				tangent = hasPrev ? slopeIn : slopeOut;
			}
			k.inTangent = tangent;
			k.outTangent = tangent;
			m_Keys[index] = k;
		}

		public float Evaluate(float time)
		{
			int count = m_Keys.Count;
			if (count == 0) return 0f;
			if (time <= m_Keys[0].time) return m_Keys[0].value;
			if (time >= m_Keys[count - 1].time) return m_Keys[count - 1].value;
			int i = 1;
			while (m_Keys[i].time < time) i++;
			Keyframe k0 = m_Keys[i - 1];
			Keyframe k1 = m_Keys[i];
			float dt = k1.time - k0.time;
			if (dt <= 0f) return k1.value;
			// an infinite tangent makes a step: hold the first key's value
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
			float s = (time - k0.time) / dt;
			float s2 = s * s;
			float s3 = s2 * s;
			float h00 = 2f * s3 - 3f * s2 + 1f;
			float h10 = s3 - 2f * s2 + s;
			float h01 = -2f * s3 + 3f * s2;
			float h11 = s3 - s2;
			return h00 * k0.value + h10 * k0.outTangent * dt + h01 * k1.value + h11 * k1.inTangent * dt;
		}
	}
}
