/*
 * Plays or stops a sound from ReadingScript.Titlesounds when this object is tapped. Outside comic
 * mode, an auto-sound item instead starts at load and ignores taps. Interact(1) starts auto items,
 * and Interact(0) stops any item.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IB_ToggleSound : IB_Base
{
	bool _ON;
	bool _Soundloop;
	tk2dAnimatedSprite animations;
	Ray ray;
	RaycastHit hit;
	bool touchedObj;
	Vector3 position;
	string soundEffectClip;
	AudioSource audioSource;
	bool _AutoSound;

	protected override void Start ()
	{
		getParameters ();
		base.Start ();
		ReadingScript RS = Camera.main.GetComponent<ReadingScript>();
		if (!RS._Iscomic) {
			// Outside comic mode an auto item starts playing as soon as it loads; Interact(1) does
			// nothing for tap-driven items.
			Interact (1);
		}
	}
	
	protected override void Update ()
	{
		base.Update ();
		if(_Animates && !_AutoSound){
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
		// Parameter layout: 0 is the sound key, optional 1 is an auto-play bool and optional 2 is
		// a loop bool. The AudioSource is added in every case.
		soundEffectClip = Params [0];
		gameObject.AddComponent<AudioSource>();
		audioSource = GetComponent<AudioSource>();
		if(Params.Count > 1){
			_AutoSound = bool.Parse(Params[1]);
			if(_AutoSound){
				// Auto items are marked as already touched.
				_Firsttouch = true;
			}
		}
		if(Params.Count >2){
			_Soundloop = bool.Parse(Params [2]);
		}
	}
	
	IEnumerator Toggle(){
		if(_ON == false){
			if(ReadingScript.Titlesounds.ContainsKey(soundEffectClip)){
				audioSource.clip = ReadingScript.Titlesounds[soundEffectClip];
				// Looping is set again from _Soundloop on each play.
				audioSource.audio.loop = _Soundloop;
				audioSource.Play();
			}
			_ON = true;
		}
		else
		{
			audioSource.Stop();
			_ON = false;
		}
		yield return null;
	}
	
	protected override void Interact (int state)
	{
		base.Interact (state);
		if(state == 0){
			_ON = true;
			StartCoroutine(Toggle());
		}
		if(state == 1 && _AutoSound){
			// Clearing _ON makes Toggle take its play branch even while the sound is on, which
			// restarts it from the beginning.
			_ON = false;
			StartCoroutine(Toggle());
		}
	}
}
