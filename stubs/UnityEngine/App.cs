// Engine stand-in: time, logging, application and screen settings of the device.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float timeScale = 1;
		public static int frameCount { get; private set; }
		internal static void Advance() { frameCount++; deltaTime = Engine.FrameTime * timeScale; time += deltaTime; }
		internal static void Reset() { time = 0; deltaTime = 0; frameCount = 0; timeScale = 1; }
	}

	public static class Debug
	{
		public static bool Quiet = Environment.GetEnvironmentVariable("UNITY_QUIET") == "1";
		public static void Log(object message) { if (!Quiet) Console.Error.WriteLine("[Log] " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("[Error] " + message); }
		public static void LogException(Exception e) { Console.Error.WriteLine("[Exception] " + e); }
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		static string dataPath;
		public static string persistentDataPath
		{
			get
			{
				if (dataPath == null) dataPath = System.IO.Path.GetFullPath(Environment.GetEnvironmentVariable("UNITY_DATA") ?? "data");
				System.IO.Directory.CreateDirectory(dataPath);
				return dataPath;
			}
			set { dataPath = value; }
		}
		// The device's network when the player starts: env UNITY_NETWORK (wifi, carrier or none), default wifi.
		public static NetworkReachability internetReachability = Environment.GetEnvironmentVariable("UNITY_NETWORK") == "none" ? NetworkReachability.NotReachable
			: Environment.GetEnvironmentVariable("UNITY_NETWORK") == "carrier" ? NetworkReachability.ReachableViaCarrierDataNetwork : NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string loadedLevelName { get; internal set; }
		public static readonly List<string> OpenedURLs = new List<string>();
		public static void LoadLevel(string name) { Engine.RequestLevel(name); }
		public static void OpenURL(string url) { OpenedURLs.Add(url); Console.WriteLine("OpenURL " + url); }
		public static void Quit() { Engine.Quit = true; }
		internal static void ResetState() { OpenedURLs.Clear(); internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
	}

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = LandscapeLeft }

	public static class Screen
	{
		public static int width { get { return 1280; } }
		public static int height { get { return 800; } }
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
		public static bool autorotateToLandscapeLeft, autorotateToLandscapeRight, autorotateToPortrait, autorotateToPortraitUpsideDown;
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }
		/// <summary>
		/// SetResolution does nothing in this stub, so width and height stay 1280 by 800, unlike
		/// Unity, which changes the resolution.
		/// </summary>
		public static void SetResolution(int w, int h, bool fullscreen) { }
	}
}
