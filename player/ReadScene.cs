// The reading scene: the Main Camera with the app's reading machine (ReadingScript builds the pages).
using UnityEngine;

public static class ReadScene
{
	public static void Build()
	{
		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 0, -10);
		Camera c = cam.AddComponent<Camera>();
		c.orthographic = true;
		c.orthographicSize = 12.5f;
		cam.AddComponent<AudioSource>();
		cam.AddComponent<ReadingScript>();
	}
}
