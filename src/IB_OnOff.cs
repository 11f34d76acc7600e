/*
 * Switches a tk2d animated sprite between two named clips on each tap, optionally playing one
 * sound clip on every switch. Update turns a clean tap into Toggle(), which flips _ON and plays
 * the On or Off clip. Interact(0) instead runs Toggle(bool), which leaves the sprite stopped on
 * its first frame in the off state without sound.
 */
using UnityEngine;
using System.Collections;

public class IB_OnOff : IB_Base {
	private bool _ON = false;
	private string OnClip;
	private string OffClip;
	private tk2dAnimatedSprite animations;
	private Ray ray;
	private RaycastHit hit;
	private bool touchedObj;
	private Vector3 position;
	private bool _playSound = false;
	private string soundEffectClip;
	private AudioSource audioSource;
	// Use this for initialization
	protected override void Start () {
		base.Start ();
		animations = gameObject.GetComponent<tk2dAnimatedSprite>();
		getParameters ();
	}
	
	// Update is called once per frame
	protected override void Update () {
		base.Update();
		if (_Animates) {
			ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			foreach (Touch t in Input.touches) {
				Vector3 fingerpos = new Vector3(t.position.x,t.position.y,
				                                Camera.main.farClipPlane);
				position = Camera.main.ScreenToWorldPoint(fingerpos);
				position.z = this.gameObject.transform.position.z;
				ray = Camera.main.ScreenPointToRay(new Vector3(t.position.x, t.position.y, Camera.main.nearClipPlane));
				
				// A tap arms only when the touch begins on a collider whose GameObject has this
				// object's name; more than 3 pixels of movement in one frame cancels it.
				if (t.phase == TouchPhase.Began
				    && Physics.Raycast(ray.origin,ray.direction, out hit)
				    && hit.collider.gameObject.name == gameObject.name){
					if (!_Firsttouch) {
						_Firsttouch = true;
					}
					touchedObj = true;
				}
				if (t.phase == TouchPhase.Moved){
					if (touchedObj){
						if (t.deltaPosition.magnitude > 3) {
							touchedObj = false;
						}
					}
				}
				if (t.phase == TouchPhase.Ended){
					if (touchedObj) {
						StartCoroutine(this.Toggle());
					}
					touchedObj = false;
				}
			}
		} // end if animates
	}
	
	/// <summary>
	/// Params[0] and Params[1] name the on and off clips; any third item is taken as the sound clip
	/// name and turns sound on.
	/// </summary>
	private void getParameters(){
		OnClip = Params [0];
		OffClip = Params [1];
		if (Params.Count > 2) {
			_playSound = true;
			soundEffectClip = Params[2];
			gameObject.AddComponent<AudioSource>();
			audioSource = this.gameObject.GetComponent<AudioSource>();
		}
	}
	
	
	private IEnumerator Toggle(){
		if (!_ON) {
			animations.clipId = animations.GetClipIdByName(OnClip);
			animations.Play();
			_ON = true;
		} else {
			animations.clipId = animations.GetClipIdByName(OffClip);
			animations.Play();
			_ON = false;
		}
		// The sound plays on both the on and the off switch, and only if ReadingScript.Titlesounds
		// holds the name.
		if (_playSound) {
			if (ReadingScript.Titlesounds.ContainsKey(soundEffectClip)) {
				audioSource.clip = ReadingScript.Titlesounds[soundEffectClip];
				audioSource.Play ();
			}	
		}
		yield return null;
	}
	
	private IEnumerator Toggle(bool sound){
		if (!_ON) {
			animations.clipId = animations.GetClipIdByName(OnClip);
			animations.Play();
			_ON = true;
		} else {
			// This branch halts the current clip on its first frame rather than playing the Off
			// clip.
			animations.StopAndResetFrame ();
			_ON = false;
		}
		yield return null;
	}
	
	protected override void Interact(int state){
		base.Interact (state);
		if (state == 0) {
			// Setting _ON first forces Toggle(bool) into its stop branch, so state 0 always ends
			// with _ON false.
			_ON = true;
			StartCoroutine(Toggle(false));
		}
	}
}
