// L1–L3: LakeRipple, AnimationScript and PingPongLerp in the player's example scene.
using UnityEngine;
using Xunit;

public class ExampleTests
{
	static GameObject F(string name) { return GameObject.Find(name); }
	static tk2dAnimatedSprite Anim(string name) { return F(name).GetComponent<tk2dAnimatedSprite>(); }

	[Fact]
	public void L1_LakeTapsRippleInTurnAndTaggedObjectsPlayTheirClips()
	{
		Harness.Start("example");
		GameObject ripple = F("Ripple");
		// A tap at screen (320, 650) shows the ripple at world (-10, -7.81).
		Harness.Do("tap 320 650");
		Assert.True(ripple.renderer.enabled);
		Assert.Equal(-10, ripple.transform.position.x, 2);
		Assert.Equal(-7.81, ripple.transform.position.y, 2);
		// A second tap while that ripple still shows does not move it at once: it stays at x -10
		// and is at x 10, playing its clip, within 0.35 s.
		Harness.Do("tap 960 650");
		Assert.Equal(-10, ripple.transform.position.x, 2);
		Harness.Run(0.35f);
		Assert.Equal(10, ripple.transform.position.x, 2);
		Assert.True(ripple.renderer.enabled && Anim("Ripple").IsPlaying("Ripple"));
		// The second ripple has hidden within another 0.5 s.
		Harness.Run(0.5f);
		Assert.False(ripple.renderer.enabled);
		// Tapping a tagged object by name plays its clip of the same name.
		Harness.Do("tap Rabbit");
		Assert.True(Anim("Rabbit").IsPlaying("Rabbit"));
		Harness.Do("tap Lightning");
		Assert.True(Anim("Lightning").IsPlaying("Lightning"));
	}

	[Fact]
	public void L2_BatPlaysForTwoSecondsOnItsNameAndPullBackStopsIt()
	{
		Harness.Start("example");
		AnimationScript script = F("Bat").GetComponent<AnimationScript>();
		tk2dAnimatedSprite bat = Anim("Bat");
		// An AnimateNow message carrying another name leaves the bat still; only its own name
		// starts it.
		Harness.Do("send Bat AnimateNow Owl");
		Assert.False(bat.Playing);
		Harness.Do("send Bat AnimateNow Bat");
		// The play lasts about two seconds: the sprite and the script's _animate flag are both on
		// at 1.9 s and both off by 2.1 s.
		Harness.Run(1.9f);
		Assert.True(bat.Playing && script._animate);
		Harness.Run(0.2f);
		Assert.False(bat.Playing || script._animate);
		Harness.Do("send Bat AnimateNow Bat");
		Harness.Run(0.5f);
		// PullBack halfway through stops both and rewinds the clip clock to 0.
		Harness.Do("send Bat AnimateNow PullBack");
		Assert.False(bat.Playing || script._animate);
		Assert.Equal(0, bat.ClipTimeSeconds);
	}

	[Fact]
	public void L3_BlendsBothMaterialsHidesSunThenShowsMushroom()
	{
		Harness.Start("example");
		PingPongLerp lerp = F("DayToNight").GetComponent<PingPongLerp>();
		// One second in, the first material's blend is part way between 0 and 1.
		Harness.Run(1);
		Assert.InRange(lerp.M1.GetFloat("_Blend"), 0.2f, 0.8f);
		// By the time the sun hides, both materials have fully blended, and the mushroom then
		// shows between 1.4 s and 1.6 s later.
		Harness.Until(() => !lerp.Sun.renderer.enabled);
		Assert.True(lerp.M1.GetFloat("_Blend") >= 1 && lerp.M2.GetFloat("_Blend") >= 1);
		Harness.Run(1.4f);
		Assert.False(lerp.MushroomOn.renderer.enabled);
		Harness.Run(0.2f);
		Assert.True(lerp.MushroomOn.renderer.enabled);
	}
}
