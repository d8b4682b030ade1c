// Stand-in for the Unity engine: Input, the device's touches, keys, mouse and sensors.
// A caller (the host, a test) hands them in between frames; the frame loop (Player) makes them this
// frame's state: a key is "down" (GetKeyDown) and a touch "Began"/"Ended" only in the frame it happened.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		private class Finger
		{
			public Vector2 position;
			public Vector2 lastPosition;
			public bool began;
			public bool released;
		}

		private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> pressedSince = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> downThisFrame = new HashSet<KeyCode>();
		private static readonly SortedDictionary<int, Finger> fingers = new SortedDictionary<int, Finger>();
		private static Touch[] rawTouches;
		private static Touch[] _touches = new Touch[0];
		private static string typed = string.Empty;
		private static string _inputString = string.Empty;
		private static float scroll;
		private static float _scroll;
		private static Vector3 _mousePosition = Vector3.zero;
		private static Vector3 _acceleration = new Vector3(0f, 0f, -1f);
		private static readonly Gyroscope _gyro = new Gyroscope();

		public static Touch[] touches
		{
			get { return (Touch[])_touches.Clone(); }
		}

		public static int touchCount
		{
			get { return _touches.Length; }
		}

		public static Vector3 mousePosition
		{
			get { return _mousePosition; }
		}

		public static Vector3 acceleration
		{
			get { return _acceleration; }
		}

		public static Gyroscope gyro
		{
			get { return _gyro; }
		}

		// the characters typed this frame
		public static string inputString
		{
			get { return _inputString; }
		}

		public static bool GetKey(KeyCode key)
		{
			return held.Contains(key) || downThisFrame.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return downThisFrame.Contains(key);
		}

		// "Mouse ScrollWheel" is the wheel's turn this frame; other axes are at rest
		public static float GetAxis(string axisName)
		{
			// Any other axis name gives 0 in this stub, unlike Unity, which reads the axis from
			// its input settings and throws for a name not set up there.
			return axisName == "Mouse ScrollWheel" ? _scroll : 0f;
		}

		// --- fed by the caller ---

		// a key goes down (true) or up (false)
		public static void SetKey(KeyCode key, bool down)
		{
			if (down)
			{
				if (!held.Contains(key)) pressedSince.Add(key);
				held.Add(key);
			}
			else
			{
				held.Remove(key);
			}
		}

		// text typed on the keyboard, given as inputString in the next frame
		public static void TypeText(string text)
		{
			typed += text;
		}

		public static void SetMouse(Vector3 position)
		{
			_mousePosition = position;
		}

		public static void SetScroll(float delta)
		{
			scroll += delta;
		}

		public static void SetAcceleration(Vector3 value)
		{
			_acceleration = value;
		}

		// a finger touches the screen at position (pixels, origin bottom left)
		public static void TouchDown(int fingerId, Vector2 position)
		{
			Finger f = new Finger();
			f.position = position;
			f.lastPosition = position;
			f.began = true;
			fingers[fingerId] = f;
		}

		public static void TouchMove(int fingerId, Vector2 position)
		{
			Finger f;
			if (fingers.TryGetValue(fingerId, out f)) f.position = position;
		}

		public static void TouchUp(int fingerId)
		{
			Finger f;
			if (fingers.TryGetValue(fingerId, out f)) f.released = true;
		}

		// the touches of the next frame exactly as given (phases included), in place of the fingers above
		public static void SetTouches(params Touch[] touches)
		{
			rawTouches = touches;
		}

		// --- called by the frame loop ---

		internal static void BeginFrame()
		{
			downThisFrame.Clear();
			downThisFrame.UnionWith(pressedSince);
			pressedSince.Clear();
			_inputString = typed;
			typed = string.Empty;
			_scroll = scroll;
			scroll = 0f;
			if (rawTouches != null)
			{
				_touches = rawTouches;
				rawTouches = null;
			}
			else
			{
				_touches = FingerTouches();
			}
			// on a touch screen the mouse follows the first finger
			if (_touches.Length > 0) _mousePosition = _touches[0].position;
		}

		private static Touch[] FingerTouches()
		{
			List<Touch> list = new List<Touch>();
			foreach (KeyValuePair<int, Finger> pair in fingers)
			{
				Finger f = pair.Value;
				TouchPhase phase;
				if (f.began) phase = TouchPhase.Began;
				else if (f.released) phase = TouchPhase.Ended;
				else if (f.position != f.lastPosition) phase = TouchPhase.Moved;
				else phase = TouchPhase.Stationary;
				list.Add(new Touch(pair.Key, f.position, phase));
			}
			return list.ToArray();
		}

		internal static void EndFrame()
		{
			List<int> gone = new List<int>();
			foreach (KeyValuePair<int, Finger> pair in fingers)
			{
				Finger f = pair.Value;
				if (!f.began && f.released) gone.Add(pair.Key);
				f.began = false;
				f.lastPosition = f.position;
			}
			foreach (int id in gone) fingers.Remove(id);
		}

		internal static void Clear()
		{
			held.Clear();
			pressedSince.Clear();
			downThisFrame.Clear();
			fingers.Clear();
			rawTouches = null;
			_touches = new Touch[0];
			typed = string.Empty;
			_inputString = string.Empty;
			scroll = 0f;
			_scroll = 0f;
		}
	}

	public struct Touch
	{
		private int _fingerId;
		private Vector2 _position;
		private TouchPhase _phase;

		public Touch(int fingerId, Vector2 position, TouchPhase phase)
		{
			_fingerId = fingerId;
			_position = position;
			_phase = phase;
		}

		public int fingerId
		{
			get { return _fingerId; }
		}

		public Vector2 position
		{
			get { return _position; }
		}

		public TouchPhase phase
		{
			get { return _phase; }
		}
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public class Gyroscope
	{
		public bool enabled;
	}

	// the keys the game reads
	public enum KeyCode
	{
		/// <summary>
		/// These members count from 0 in this order, unlike Unity's KeyCode, where Tab is 9 and
		/// Escape is 27, so a key kept as a number does not match Unity's value.
		/// </summary>
		None,
		Tab,
		Escape,
		Delete,
		Home,
		End,
		LeftArrow,
		RightArrow,
		LeftShift,
		LeftControl,
		G,
		Keypad2,
		Keypad4,
		Keypad6,
		Keypad8
	}
}
