/*
 * Serializable data: an order, two sprite names, a position and a clip name.
 */
using UnityEngine;

[System.Serializable]
public class Narration{
	public int order;
	public string SpriteName;
	public string SpriteColName;
	public Vector3 Position;
	public string NarrationClipName;	
}
