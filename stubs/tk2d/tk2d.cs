// Stand-in for the 2D Toolkit (tk2d) library: sprites chosen by name from a collection, and sprite
// animation clips timed by the engine's frame time.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteCollectionData
{
	public List<string> spriteNames;
	public tk2dSpriteCollectionData(params string[] names) { spriteNames = new List<string>(names); }
}

public class tk2dSprite : MonoBehaviour
{
	public tk2dSpriteCollectionData Collection = new tk2dSpriteCollectionData();
	public int spriteId;
	Color _color = Color.white;
	Vector2 _size = new Vector2(1, 1);

	public Color color
	{
		get { return _color; }
		// Sets the renderer's material colour, which gives the renderer its own material copy;
		// tk2d puts the colour in the sprite's mesh instead.
		set { _color = value; if (renderer != null) renderer.material.color = value; }
	}
	// Sprite size in world units (host setting); the renderer takes it.
	public Vector2 size
	{
		get { return _size; }
		set { _size = value; if (renderer != null) renderer.size = value; }
	}
	public string CurrentSpriteName
	{
		get { return spriteId >= 0 && spriteId < Collection.spriteNames.Count ? Collection.spriteNames[spriteId] : null; }
	}

	protected void Awake()
	{
		if (renderer == null) gameObject.AddComponent<MeshRenderer>();
		renderer.size = _size;
	}

	public int GetSpriteIdByName(string name)
	{
		int id = Collection.spriteNames.IndexOf(name);
		if (id < 0) Debug.LogError("tk2dSprite: no sprite named " + name);
		return id < 0 ? 0 : id;
	}
}

public class tk2dSpriteAnimationClip
{
	public enum WrapMode { Loop, LoopSection, Once, PingPong, RandomFrame, RandomLoop, Single }
	public string name;
	public int frameCount;
	public float fps;
	public WrapMode wrapMode;
	public tk2dSpriteAnimationClip(string name, int frameCount, float fps, WrapMode wrapMode)
	{
		this.name = name; this.frameCount = frameCount; this.fps = fps; this.wrapMode = wrapMode;
	}
}

public class tk2dSpriteAnimation
{
	public tk2dSpriteAnimationClip[] clips;
	public tk2dSpriteAnimation(params tk2dSpriteAnimationClip[] clips) { this.clips = clips; }
}

public class tk2dAnimatedSprite : tk2dSprite
{
	public delegate void AnimationCompleteDelegate(tk2dAnimatedSprite sprite, int clipId);
	public AnimationCompleteDelegate animationCompleteDelegate;
	public tk2dSpriteAnimation anim = new tk2dSpriteAnimation();
	public int clipId;
	tk2dSpriteAnimationClip current;
	bool playing;
	float time;

	public bool Playing { get { return playing; } }
	public tk2dSpriteAnimationClip CurrentClip
	{
		get { return current ?? (clipId >= 0 && clipId < anim.clips.Length ? anim.clips[clipId] : null); }
	}
	// Seconds played of the current clip.
	public float ClipTimeSeconds { get { return time; } }

	public int GetClipIdByName(string name)
	{
		for (int i = 0; i < anim.clips.Length; i++)
			if (anim.clips[i].name == name) return i;
		return -1;
	}

	public bool IsPlaying(string name) { return playing && current != null && current.name == name; }

	public void Play() { Play(clipId); }
	public void Play(string name) { Play(GetClipIdByName(name)); }
	void Play(int id)
	{
		if (id < 0 || id >= anim.clips.Length) { Debug.LogError("tk2dAnimatedSprite: no clip " + id); return; }
		clipId = id;
		current = anim.clips[id];
		time = 0;
		playing = current.wrapMode != tk2dSpriteAnimationClip.WrapMode.Single;
	}

	public void StopAndResetFrame()
	{
		playing = false;
		time = 0;
	}

	/// <summary>
	/// Only the clock advances: the shown sprite never changes frame, unlike tk2d, and only Once
	/// clips ever end here.
	/// </summary>
	protected void Update()
	{
		if (!playing) return;
		time += Time.deltaTime;
		if (current.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once && (current.fps <= 0 || time * current.fps >= current.frameCount))
		{
			playing = false;
			if (animationCompleteDelegate != null) animationCompleteDelegate(this, clipId);
		}
	}
}
