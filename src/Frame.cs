using UnityEngine;
using System;
using System.Collections.Generic;


/// <summary>
/// Serializable so Unity can show and store these fields and lists in the inspector.
/// </summary>
[System.Serializable]
public class Frame
{
	 public int  Page = 0;
     public int order = 0;
     public string SpriteName;
     public string SpriteColName;
     public bool _IsAnimated = false;
     public Vector3  Position;
     public GameObject activeSprite;
     public bool _HasNarrations = false;
     public bool _HasSubframes = false;
     public bool _HasInteractive = false;
     public List<Narration> Narrations = new List<Narration>();
     public List<SubFrame> SubFrames = new List<SubFrame>();
     public List<IB> InteractiveBehaviors = new List<IB>();
}


/// <summary>
/// Parameters stay strings; each behaviour parses its own entries by position.
/// </summary>
[Serializable]
public class IB
{

	// The  Interactive Behavior Associated to the Subframe
    public string IB_Name;

    //List of parameters that are used by Interactives Classes that are stored separately the ReadingMachine dependent. 
    public List<string > IB_Parameters = new List<string>();
}
