// Engine stand-in: touch input fed by the host (the player's typed taps and drags), mouse mirroring the first touch.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position, deltaPosition;
		public TouchPhase phase;
		public float deltaTime;
	}

	public static class Input
	{
		static readonly Queue<Touch[]> queued = new Queue<Touch[]>();
		static Touch[] current = new Touch[0];
		static Vector2 mouse;
		internal static Vector2 pressPosition;

		/// <summary>
		/// Returns the stored array itself, so a caller that changes an element alters later reads.
		/// Unity's touches builds a fresh array on each call.
		/// </summary>
		public static Touch[] touches { get { return current; } }
		public static int touchCount { get { return current.Length; } }
		public static Vector3 mousePosition { get { return mouse; } }
		public static bool GetMouseButtonDown(int b) { return b == 0 && current.Length > 0 && current[0].phase == TouchPhase.Began; }
		public static bool GetMouseButtonUp(int b) { return b == 0 && current.Length > 0 && (current[0].phase == TouchPhase.Ended || current[0].phase == TouchPhase.Canceled); }
		public static bool GetMouseButton(int b) { return b == 0 && current.Length > 0; }

		// Host side: each queued entry is one frame's touches.
		public static bool Idle { get { return queued.Count == 0; } }
		public static void QueueTap(Vector2 p)
		{
			queued.Enqueue(new[] { new Touch { position = p, phase = TouchPhase.Began } });
			queued.Enqueue(new[] { new Touch { position = p, phase = TouchPhase.Ended } });
		}
		public static void QueueDrag(Vector2 a, Vector2 b, int steps)
		{
			if (steps < 1) steps = 1;
			queued.Enqueue(new[] { new Touch { position = a, phase = TouchPhase.Began } });
			Vector2 last = a;
			for (int i = 1; i <= steps; i++)
			{
				Vector2 p = a + (b - a) * ((float)i / steps);
				queued.Enqueue(new[] { new Touch { position = p, deltaPosition = p - last, phase = TouchPhase.Moved, deltaTime = Engine.FrameTime } });
				last = p;
			}
			queued.Enqueue(new[] { new Touch { position = b, phase = TouchPhase.Ended } });
		}
		internal static void BeginFrame()
		{
			current = queued.Count > 0 ? queued.Dequeue() : new Touch[0];
			if (current.Length > 0) mouse = current[0].position;
			if (GetMouseButtonDown(0)) pressPosition = mouse;
		}
		internal static void ResetState() { queued.Clear(); current = new Touch[0]; mouse = Vector2.zero; }
	}
}
