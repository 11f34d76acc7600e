// The "example" scene: just what LakeRipple, AnimationScript and PingPongLerp read (no scene of the project has them).
using UnityEngine;

public static class ExampleScene
{
	public static void Build()
	{
		GameObject cam = new GameObject("Main Camera") { tag = "MainCamera" };
		cam.transform.position = new Vector3(0, 0, -10);
		cam.AddComponent<Camera>().orthographicSize = 12.5f;
		LakeRipple lake = cam.AddComponent<LakeRipple>();
		Sprite("Lake", 0, -8, 36, 8, "Lake", null, 0);
		lake.ripple = Sprite("Ripple", 0, -8, 3, 2, null, "Ripple", 0.4f);
		lake.ripple.renderer.enabled = false;
		Sprite("Lightning", -12, 8, 3, 6, "Lightning", "Lightning", 1);
		Sprite("Rabbit", 12, 0, 3, 3, "Rabbit", "Rabbit", 1);
		AnimationScript bat = Sprite("Bat", 0, 6, 3, 2, null, "Fly", 2).gameObject.AddComponent<AnimationScript>();
		bat._Animates = true;
		bat.Bat = bat.GetComponent<tk2dAnimatedSprite>();
		PingPongLerp lerp = new GameObject("DayToNight").AddComponent<PingPongLerp>();
		lerp.M1 = new Material("SkyDayNight");
		lerp.M2 = new Material("GroundDayNight");
		lerp.Sun = Sprite("Sun", -4, 9, 3, 3, null, null, 0).gameObject;
		lerp.MushroomOn = Sprite("MushroomOn", 4, -2, 2, 2, null, null, 0).gameObject;
		lerp.MushroomOn.renderer.enabled = false;
	}

	// An animated sprite at x, y with one clip played once over the given seconds; a tagged one gets a collider.
	static tk2dAnimatedSprite Sprite(string name, float x, float y, float w, float h, string tag, string clip, float seconds)
	{
		GameObject g = new GameObject(name);
		g.transform.position = new Vector3(x, y, 0);
		tk2dAnimatedSprite s = g.AddComponent<tk2dAnimatedSprite>();
		s.size = new Vector2(w, h);
		s.Collection = new tk2dSpriteCollectionData(name);
		if (clip != null) s.anim = new tk2dSpriteAnimation(new tk2dSpriteAnimationClip(clip, (int)(seconds * 20), 20, tk2dSpriteAnimationClip.WrapMode.Once));
		if (tag != null) { g.tag = tag; g.AddComponent<BoxCollider>(); }
		return s;
	}
}
