/*
 * Turns taps on this object into an on/off switch for its own tk2d animation. On plays the clip
 * named in Params[0]; off stops it and resets it to the first frame. Toggle also plays an optional
 * sound on either change, and Interact(0) switches off without sound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IB_Toggle : IB_Base
{
	bool _ON;
	string OnClip;
	tk2dAnimatedSprite animations;
	Ray ray;
	RaycastHit hit;
	bool touchedObj;
	Vector3 position;
	bool _playSound = false;
	string soundEffectClip;
	AudioSource audioSource;

	protected override void Start ()
	{
		base.Start ();
		animations = this.gameObject.GetComponent<tk2dAnimatedSprite>();
		getParameters ();
	}
	
	protected override void Update ()
	{
		base.Update ();
		if(_Animates){
			ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			foreach(Touch touch in Input.touches){
				
				position = new Vector3(touch.position.x, touch.position.y, Camera.main.farClipPlane);
				position = Camera.main.ScreenToWorldPoint(position);
				position.z = this.gameObject.transform.position.z;
				ray = Camera.main.ScreenPointToRay(new Vector3(touch.position.x, touch.position.y, Camera.main.nearClipPlane));
				if(touch.phase == TouchPhase.Began){
					if(Physics.Raycast(ray.origin, ray.direction ,out hit)){
						if (hit.collider.gameObject.name == this.gameObject.name){
							if(!_Firsttouch){
								_Firsttouch = true;
							}
							touchedObj = true;
						}
					}
				}
				if(touch.phase == TouchPhase.Moved){
					if(touchedObj){
						if (touch.deltaPosition.magnitude > 3) {
							touchedObj = false;
						}
					}
				}
				if(touch.phase == TouchPhase.Ended){
					if(touchedObj){
						StartCoroutine(Toggle());
					}
					touchedObj = false;
				}
			}
		}
	}

	void getParameters ()
	{
		// Params[0] is the clip name. Any second entry is a sound key and adds an AudioSource to
		// this object.
		OnClip = (Params[0]);
		if (Params.Count > 1) {
			_playSound = true;
			soundEffectClip = Params [1];
			gameObject.AddComponent<AudioSource> ();
			audioSource = gameObject.GetComponent<AudioSource> ();
		}
	}

	IEnumerator Toggle(){
		if(_ON == false){
			// The clip is chosen by name each time it switches on, replacing whatever clip the
			// sprite had.
			animations.clipId = animations.GetClipIdByName(OnClip);
			animations.Play();
			_ON = true;
		}
		else
		{
			animations.StopAndResetFrame();
			_ON = false;
		}
		// The sound plays on both on and off, provided its key is loaded in Titlesounds.
		if (_playSound && ReadingScript.Titlesounds.ContainsKey (soundEffectClip)) {
			audioSource.clip = ReadingScript.Titlesounds [soundEffectClip];
			audioSource.Play ();
		}
		yield return null;
	}

	/// <summary>
	/// Does the same switch as Toggle() but plays no sound; Interact uses this version.
	/// </summary>
	IEnumerator Toggle(bool sound){
		if(_ON == false){
			animations.clipId = animations.GetClipIdByName(OnClip);
			animations.Play();
			_ON = true;
		}
		else{
			animations.StopAndResetFrame();
			_ON = false;
		}
		yield return null;
	}

	protected override void Interact (int state)
	{
		base.Interact (state);
		if(state == 0){
			// Forcing _ON true makes Toggle(false) take the off branch, so the animation stops and
			// _ON ends false.
			_ON = true;
			StartCoroutine(Toggle(false));
		}
	}
}
