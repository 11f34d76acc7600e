/*
 * Holds one page's number, two sprite names and its list of frames.
 */
using UnityEngine;

[System.Serializable]
public class Page{

	public int Pagenum;
	public string SpriteName;
	public string SpriteColName;
	public System.Collections.Generic.List<Frame> Frames = new System.Collections.Generic.List<Frame>();

}
