/*
 * Serializable frame description: sprite names, a position, animation and interaction flags, and
 * IB entries.
 */
using UnityEngine;
using com.soomla.unity;

[System.Serializable]
public class SubFrame{
	public string SpriteName;
	public string SpriteColName;
	public bool _IsAnimated;
	public Vector3 Position;
	public bool _HasInteractive;
	public System.Collections.Generic.List<IB> InteractiveBehaviors = new System.Collections.Generic.List<IB>();
}
