// Test helper: a fresh engine, app state and data folder per test, the store server stand-in on a free
// loopback port (once per run), and the player's scenes and commands.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using UnityEngine;
using com.soomla.unity;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public static class Harness
{
	// The server's content folder, a copy of the sample content (tests may change it).
	public static readonly string Content = Path.Combine(Path.GetTempPath(), "store-content-" + Environment.ProcessId);
	public static readonly int Port = StartServer();
	public static string DataPath;

	static int StartServer()
	{
		string source = Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "stubs", "StoreServer", "content");
		string content = Content;
		Copy(source, content);
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		StoreServer.Program.Start(port, content);
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + port);
		return port;
	}

	static void Copy(string from, string to)
	{
		Directory.CreateDirectory(to);
		foreach (string f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)), true);
		foreach (string d in Directory.GetDirectories(from)) Copy(d, Path.Combine(to, Path.GetFileName(d)));
	}

	// A new device: empty data folder, engine and app statics cleared, then the scene loaded and started.
	public static void Start(string scene = "store", string dataPath = null)
	{
		Debug.Quiet = true;
		Engine.Reset();
		DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "unity-data-" + Guid.NewGuid().ToString("N"));
		Application.persistentDataPath = DataPath;
		OwnedBooks.ownedbooks.Clear();
		OwnedDiscount.owneddiscounts.Clear();
		BooksBuffer.books.Clear();
		LandingPage._NoBooksError = false;
		LandingPage.drag = false;
		StoreLoader.DemoMode = false;
		ExampleLocalStoreInfo.CurrencyBalance = 0;
		ReadingScript.Titlesounds = new System.Collections.Generic.Dictionary<string, AudioClip>();
		AppStore.TestPays = false;
		Player.RegisterScenes();
		Engine.LoadNow(scene);
		Engine.Step();
	}

	// The same device started again: engine and memory cleared, data folder kept.
	public static void Restart(string scene = "store") { Start(scene, DataPath); }

	public static void Run(float seconds) { Engine.Run(seconds); }

	// Steps until the condition holds (downloads arrive in real time), failing after the limit.
	public static void Until(Func<bool> condition, float seconds = 20)
	{
		DateTime end = DateTime.UtcNow.AddSeconds(seconds);
		while (!condition())
		{
			if (DateTime.UtcNow > end) throw new TimeoutException("condition not reached");
			Engine.Step();
			System.Threading.Thread.Sleep(5);
		}
	}

	public static void Do(string command) { Player.Run(command); }

	public static GameObject Find(string name) { return GameObject.Find(name); }

	public static bool Drawn(string content) { return GUI.LastFrame.Any(i => i.Content == content); }

	public static GUI.Item Item(string content) { return GUI.LastFrame.First(i => i.Content == content); }

	// Taps the middle of the last frame's draw item showing that content.
	public static void TapGui(string content, int index = 0)
	{
		Rect r = GUI.LastFrame.Where(i => i.Content == content).ElementAt(index).Rect;
		Do("tap " + (int)(r.x + r.width / 2) + " " + (int)(r.y + r.height / 2));
	}
}
