// Stand-in for the NerdFlurry analytics plug-in (Flurry): events are printed to standard error,
// not sent anywhere.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NerdFlurryUI : MonoBehaviour
{
	public NerdFlurry mNerdFlurry = new NerdFlurry();
}

public class NerdFlurry
{
	public void LogEvent(string eventName, bool timed)
	{
		Console.Error.WriteLine("[Flurry] " + eventName + (timed ? " (timed)" : ""));
	}

	public void LogEvent(string eventName, Dictionary<string, string> parameters, bool timed)
	{
		Console.Error.WriteLine("[Flurry] " + eventName + " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}" + (timed ? " (timed)" : ""));
	}

	public void EndTimedEvent(string eventName)
	{
		Console.Error.WriteLine("[Flurry] end " + eventName);
	}
}
