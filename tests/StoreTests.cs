using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using com.soomla.unity;
using Xunit;

public class StoreTests
{
	[Fact]
	public void StoreDebug()
	{
		Debug.Quiet = true; Console.WriteLine(Harness.Port);
		Application.persistentDataPath = "/tmp/me/ud-dbg-" + Guid.NewGuid().ToString("N");
		Console.SetIn(new StringReader("wait 1\ntap StorePicket\nwait 2\ntap 70 292\ngui\nquit\n"));
		Player.Main(new string[0]);
		StoreLoader s = GameObject.Find("Main Camera").GetComponent<StoreLoader>();
		foreach (var f in typeof(StoreLoader).GetFields(BindingFlags.NonPublic|BindingFlags.Instance|BindingFlags.Public))
			Console.WriteLine(f.Name + "=" + f.GetValue(s));
		Assert.True(false);
	}
}
