// Stand-in for the engine's screen and input (a 750x1334 portrait phone on which nothing is pressed).
using System;

namespace UnityEngine
{
	/// <summary>
	/// Imitates the engine's screen and input classes for a run without a device: Screen holds
	/// settable static values, and every Input query gives a fixed, idle answer.
	/// </summary>
	public struct Resolution { public int width, height, refreshRate; public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz"; }

	public static class Screen
	{
		public static int width { get; private set; } = 750;
		public static int height { get; private set; } = 1334;
		public static float dpi => 326f;
		public static bool fullScreen { get; set; } = true;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static bool autorotateToPortrait { get; set; } = true;
		public static bool autorotateToPortraitUpsideDown { get; set; } = true;
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
		public static Rect safeArea => new Rect(0, 0, width, height);
		public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
		public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; fullScreen = fullscreen; }
		/// <summary>
		/// The preferred refresh rate is ignored here, and currentResolution always reports 60 Hz.
		/// The engine passes the rate on to the display.
		/// </summary>
		public static void SetResolution(int w, int h, bool fullscreen, int preferredRefreshRate) => SetResolution(w, h, fullscreen);
	}

	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum TouchType { Direct, Indirect, Stylus }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 rawPosition { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
		public TouchType type { get; set; }
	}

	public static class Input
	{
		public static int touchCount => 0;
		public static Touch[] touches => new Touch[0];
		public static bool touchSupported => true;
		public static bool multiTouchEnabled { get; set; } = true;
		/// <summary>
		/// Throws for every index because touchCount is always 0. The engine also throws for an
		/// index outside the current touches, so callers that check touchCount first behave the
		/// same.
		/// </summary>
		public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
		public static Vector3 mousePosition => Vector3.zero;
		public static Vector2 mouseScrollDelta => Vector2.zero;
		public static bool mousePresent => false;
		public static bool anyKey => false;
		public static bool anyKeyDown => false;
		public static string inputString => "";
		public static Vector3 acceleration => new Vector3(0, -1, 0);
		public static DeviceOrientation deviceOrientation => DeviceOrientation.Portrait;
		public static bool GetMouseButton(int button) => false;
		public static bool GetMouseButtonDown(int button) => false;
		public static bool GetMouseButtonUp(int button) => false;
		public static bool GetKey(KeyCode key) => false;
		public static bool GetKeyDown(KeyCode key) => false;
		public static bool GetKeyUp(KeyCode key) => false;
		public static bool GetKey(string name) => false;
		public static bool GetKeyDown(string name) => false;
		public static bool GetKeyUp(string name) => false;
		public static bool GetButton(string name) => false;
		public static bool GetButtonDown(string name) => false;
		public static bool GetButtonUp(string name) => false;
		public static float GetAxis(string name) => 0f;
		public static float GetAxisRaw(string name) => 0f;
	}
}
