/*
 * Turns taps on this object into a show/hide switch for another object found by name. Update
 * counts a tap only when a press starts on this object and ends without dragging, and each tap
 * starts ToggleHidden. ToggleHidden moves the target to the configured position or back, and can
 * play this object's sprite animation and a sound from ReadingScript.Titlesounds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Tap-toggled item that moves the object named in Params[0] to a new position and back, with
/// this sprite's animation and a sound when asked for.
/// </summary>
public class IB_ShowHidden : IB_Base
{
	/// <summary>
	/// True while the target sits at HiddenNewPosition; ToggleHidden and Interact change it.
	/// </summary>
	bool _ON;
	GameObject HiddenObj;
	string HiddenObjName;
	Vector3 HiddenoriginalPosition;
	Vector3 HiddenNewPosition;
	Ray ray;
	RaycastHit hit;
	bool touchedObj;
	Vector3 position;
	bool _playSound = false;
	AudioSource audioSource;
	string soundEffectClip;
	tk2dAnimatedSprite animations;
    bool _playAnim = false;

	protected override void Start ()
	{
		base.Start ();
		getParameters ();
		// The assignment sits inside the condition, so the original position is stored only if the
		// named object exists at Start. Otherwise only the animation branch of ToggleHidden tries
		// the lookup again.
		if(HiddenObj = GameObject.Find(HiddenObjName)){
			HiddenoriginalPosition = HiddenObj.transform.position;
		}
        if (_playAnim == true) {
            animations = this.gameObject.GetComponent<tk2dAnimatedSprite>();
        }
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
						// The match is by name, so another object with the same name also counts
						// as this one.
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
						// deltaPosition is the change in pixels since the last update, so a step
						// of more than 3 turns the press into a drag and cancels the tap.
						if (touch.deltaPosition.magnitude > 3) {
							touchedObj = false;
						}
					}
				}
				if(touch.phase == TouchPhase.Ended){
					if(touchedObj){
						StartCoroutine(ToggleHidden());
					}
					touchedObj = false;
				}
			}
		}
	}

    void getParameters()
    {
        // Parameter layout: 0 is the target name, 1-3 are the new x/y/z, optional 4 is an
        // animation bool and optional 5 is a sound key. float.Parse and bool.Parse throw on
        // malformed text.
        HiddenObjName = Params[0];
        HiddenNewPosition.x = float.Parse(Params[1]);
        HiddenNewPosition.y = float.Parse(Params[2]);
        HiddenNewPosition.z = float.Parse(Params[3]);
        if (Params.Count > 4){
            _playAnim = bool.Parse(Params[4]);
        }
        if (Params.Count > 5) {
            _playSound = true;
            soundEffectClip = Params[5];
            gameObject.AddComponent<AudioSource>();
            audioSource = GetComponent<AudioSource>();
        }
    }

	IEnumerator ToggleHidden(){
		if(_ON == false){
			if(_playAnim && animations != null){
				if(HiddenObj == null){
					if(HiddenObj = GameObject.Find(HiddenObjName))
						HiddenoriginalPosition = HiddenObj.transform.position;
				}
				animations.Play();
				if(_playSound && ReadingScript.Titlesounds.ContainsKey(soundEffectClip)){
					audioSource.clip = ReadingScript.Titlesounds[soundEffectClip];
					audioSource.Play();
				}
				// The target moves only after the animation and a wait of at least one second: a
				// 0.4 s clip waits 1 s, and a 2.5 s clip waits 2.5 s.
				yield return new WaitForSeconds(Mathf.Max(animations.ClipTimeSeconds, 1));
			}
			else if(_playSound && ReadingScript.Titlesounds.ContainsKey(soundEffectClip)){
				audioSource.clip = ReadingScript.Titlesounds[soundEffectClip];
				audioSource.Play();
			}
           
            HiddenObj.transform.position = HiddenNewPosition;
			_ON = true;
		}
        else
        {
            // On the way back the target moves first and the animation resets at once, with no
            // wait.
            HiddenObj.transform.position = HiddenoriginalPosition;
			if(_playAnim && animations != null){
                animations.StopAndResetFrame();
				if(_playSound && ReadingScript.Titlesounds.ContainsKey(soundEffectClip)){
					audioSource.clip = ReadingScript.Titlesounds[soundEffectClip];
					audioSource.Play();
				}
			}
			else if(_playSound && ReadingScript.Titlesounds.ContainsKey(soundEffectClip)){
				audioSource.clip = ReadingScript.Titlesounds[soundEffectClip];
				audioSource.Play();
			}
            _ON = false;
        }
		yield return null;
	}
	
	protected override void Interact (int state)
	{
		base.Interact (state);
		if(state == 0){
			// Setting _ON first sends ToggleHidden into its return branch, which puts the target
			// back and clears _ON.
			_ON = true;
			StartCoroutine(ToggleHidden());
		}
	}
}
