/*
 * Plays this object's sprite animation, and optionally a sound from ReadingScript.Titlesounds, on
 * Interact(1) and stops both on Interact(0); Start parses Params and starts playing itself unless
 * the reader is in comic mode.
 */
using UnityEngine;


public class IB_AutoAnimate : IB_Base
{

    tk2dAnimatedSprite animations;

    //If the subframe has sound... 
    bool _playSound = false;
    bool _Soundloop = false;
    AudioSource audioSource;
    string soundEffectClip;
	// Use this for initialization
	protected override void Start ()
	{
        _Firsttouch = false;
		
        animations = gameObject.GetComponent<tk2dAnimatedSprite>();
        


        getParameters();

        ReadingScript readingScript = Camera.main.GetComponent<ReadingScript>();
        if (!readingScript._Iscomic)
        {
            Interact(1);
        }
    }

    protected override void Update()
    {
    }
    private void getParameters()
    {

        // Params[0] names a Titlesounds key; the AudioSource is added once here and reused by each
        // Interact.
        if (Params.Count > 0)
        {
            _playSound = true;
            soundEffectClip = Params[0];
            gameObject.AddComponent<AudioSource>();
            audioSource = GetComponent<AudioSource>();
        }

        if (Params.Count > 1)
        {
            // Params[1] must parse as a bool or Start throws; true loops both the clip and the
            // sound.
            _Soundloop = bool.Parse(Params[1]);
        }
    }

    protected override void Interact(int state)
    {
        base.Interact(state);

        // A component added and messaged at once, as IB_Delay does, gets Interact before Start, so
        // the sprite is fetched here.
        if (animations == null)
        {
            animations = gameObject.GetComponent<tk2dAnimatedSprite>();
        }

        if (state == 0)
        {
        animations.StopAndResetFrame();
        if (_playSound)
            audioSource.Stop();
        
        }

        if (state == 1)
        {
            if (_Soundloop)
                animations.CurrentClip.wrapMode = tk2dSpriteAnimationClip.WrapMode.Loop;
            animations.Play();
            if (_playSound && ReadingScript.Titlesounds.ContainsKey(soundEffectClip))
            {
                audioSource.clip = ReadingScript.Titlesounds[soundEffectClip];
                audioSource.audio.loop = _Soundloop;
                audioSource.Play();
            }
        }

        
    }
}
