/*
 * Drives a comic panel element that plays an optional tk2d sprite animation, up to three iTween
 * motions (move, scale, rotate) and an optional sound, and can later snap back to its starting
 * pose. Start parses the positional Params strings into tween hashtables, captures the starting
 * transform and, outside comic mode, calls Interact(1). Update turns a clean tap on this object
 * into Toggle(), which can only start playback. Interact drives Toggle(bool), which either starts
 * playback or stops everything and restores the captured pose, and _ON decides which of these
 * runs.
 */
using UnityEngine;
using System.Collections;

public class IB_MotionComics : IB_Base {
	/// <summary>
	/// Tween mode, shared in meaning with Scaler and Rotator: 0 none, 1 the By variant, 2 To, 3
	/// From; any other nonzero value still parses a table but runs no tween.
	/// </summary>
	private int Mover = 0;
	private int Scaler = 0;
	private int Rotator = 0;
	private bool _playSound = false;
	private bool _colliderActive = true;
	private bool _Auto;
	private string soundEffectClip;
	private AudioSource audioSource;
	private bool _playAnim;
	private tk2dAnimatedSprite animations;
	/// <summary>
	/// Set once playback starts; Toggle() refuses to play while it is set, and only Toggle(bool)
	/// clears it.
	/// </summary>
	private bool _ON = false;
	private Ray ray;
	private RaycastHit hit;
	private bool touchedObj;
	private Vector3 position;
	private Hashtable Movetable;
	private Hashtable Scaletable;
	private Hashtable Rotatetable;
	/// <summary>
	/// Index in Params of the next tween table: 6 without sound, 7 with sound because Params[6]
	/// then holds the clip name; each parsed table advances it by one.
	/// </summary>
	private int Hashcount = 6;
	private Vector3 origPos;
	private Vector3 origScale;
	private Quaternion origRot;
	/// <summary>
	/// Set while Toggle(bool) runs, so a call that arrives before it is cleared returns without
	/// acting.
	/// </summary>
	private bool toggling = false;
	// Use this for initialization
	
	protected override void Start () {
		getParameters ();
		if (_playAnim) {
			animations = gameObject.GetComponent<tk2dAnimatedSprite>();
		}
		base.Start ();
		// The pose is captured before any tween runs, so Toggle(bool) restores exactly this
		// position, scale and rotation.
		origPos = gameObject.transform.position;
		origScale = gameObject.transform.localScale;
		origRot = gameObject.transform.rotation;
		if (!_colliderActive) {
			gameObject.transform.collider.enabled = false;		
		}
		ReadingScript readingScript = Camera.main.GetComponent<ReadingScript> ();
		// Outside comic reading, Interact(1) starts playback at once for auto elements and
		// otherwise only reaches the base handler.
		if (!readingScript._Iscomic) {
			Interact(1);		
		}
	}
	
	// Update is called once per frame
	protected override void Update () {
		base.Update();
		if (_Animates && !_Auto) {
			ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			foreach (Touch t in Input.touches) {
				Vector3 fingerpos = new Vector3(t.position.x,t.position.y,
				                                Camera.main.farClipPlane);
				position = Camera.main.ScreenToWorldPoint(fingerpos);
				position.z = this.gameObject.transform.position.z;
				ray = Camera.main.ScreenPointToRay(new Vector3(t.position.x, t.position.y, Camera.main.nearClipPlane));
				
				// A tap arms only when the touch begins on a collider whose GameObject has this
				// object's name, so any object with the same name also arms it.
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
						// Moving more than 3 pixels in a single frame cancels the tap, so a swipe
						// across the element does not trigger it.
						if (t.deltaPosition.magnitude > 3) {
							touchedObj = false;
						}
					}
				}
				if (t.phase == TouchPhase.Ended){
					if (touchedObj) {
						StartCoroutine(this.Toggle());
					}
					// Cleared on every Ended touch, so the next tap must again begin on the
					// object.
					touchedObj = false;
				}
			}
		} // end if animates
	}
	
	/// <summary>
	/// Params layout: 0 Mover, 1 Scaler, 2 Rotator, 3 auto flag, 4 animation flag, 5 sound flag,
	/// then the sound clip name if sound is on, one table per nonzero mode, and an optional
	/// collider flag. Example: sound on, Mover 2, Rotator 1 puts the move table at 7, the rotate
	/// table at 8 and the collider flag at 9.
	/// </summary>
	private void getParameters(){
		Mover = int.Parse (Params [0]);
		Scaler = int.Parse (Params [1]);
		Rotator = int.Parse (Params[2]);
		_Auto = bool.Parse (Params [3]);
		if (_Auto) {
			_Firsttouch = true;		
		}
		_playAnim = bool.Parse (Params [4]);
		_playSound = bool.Parse (Params [5]);
		if (_playSound) {
			Hashcount = 7;
			soundEffectClip = Params[6];
			gameObject.AddComponent<AudioSource>();
			audioSource = this.GetComponent<AudioSource>();
		}
		if (Mover != 0) {
			Movetable = new Hashtable ();
			// A table is comma separated key and typed value pairs whose value starts with a type
			// letter, so "time,f2,easetype,slinear" gives time as float 2 and easetype as
			// "linear". An odd item count, an empty value or a repeated key throws.
			string[] vals = Params [Hashcount].Split (',');
			for (int ins = 0; ins < vals.Length; ins=ins+2) {
				string typeOfValue = vals[ins+1].Substring (0,1);
				switch (typeOfValue) {
				case "s":
					Movetable.Add(vals[ins], vals[ins+1].Substring (1,vals[ins+1].Length-1));
					break;
				case "d":
					Movetable.Add(vals[ins], double.Parse (vals[ins+1].Substring (1,vals[ins+1].Length-1)));
					break;
				case "f":
					Movetable.Add(vals[ins], float.Parse (vals[ins+1].Substring (1,vals[ins+1].Length-1)));
					break;
				case "b":
					Movetable.Add(vals[ins], bool.Parse (vals[ins+1].Substring (1,vals[ins+1].Length-1)));
					break;
				// "g" finds a scene object by name and drops the pair if none exists; unknown type
				// letters are dropped as well.
				case "g":
					GameObject tempGO = GameObject.Find(vals[ins+1].Substring (1,vals[ins+1].Length-1));
					if(tempGO !=null){
						Movetable.Add (vals[ins], tempGO);
					}
					break;
				default:
					break;
					
				}
			}
			Hashcount++;
		}

		if (Scaler != 0) {
			Scaletable = new Hashtable ();
			string[] vals = Params [Hashcount].Split (',');
			for (int ins = 0; ins < vals.Length; ins=ins+2) {
				string typeOfValue = vals[ins+1].Substring (0,1);
				switch (typeOfValue) {
				case "s":
					Scaletable.Add(vals[ins], vals[ins+1].Substring (1,vals[ins+1].Length-1));
					break;
				case "d":
					Scaletable.Add(vals[ins], double.Parse (vals[ins+1].Substring (1,vals[ins+1].Length-1)));
					break;
				case "f":
					Scaletable.Add(vals[ins], float.Parse (vals[ins+1].Substring (1,vals[ins+1].Length-1)));
					break;
				case "b":
					Scaletable.Add(vals[ins], bool.Parse (vals[ins+1].Substring (1,vals[ins+1].Length-1)));
					break;
				case "g":
					GameObject tempGO = GameObject.Find(vals[ins+1].Substring (1,vals[ins+1].Length-1));
					if(tempGO !=null){
						Scaletable.Add (vals[ins], tempGO);
					}
					break;
				default:
					break;
					
				}
			}
			Hashcount++;
		}
		if (Rotator != 0) {
			Rotatetable = new Hashtable ();
			string[] vals = Params [Hashcount].Split (',');
			for (int ins = 0; ins < vals.Length; ins=ins+2) {
				string typeOfValue = vals[ins+1].Substring (0,1);
				switch (typeOfValue) {
				case "s":
					Rotatetable.Add(vals[ins], vals[ins+1].Substring (1,vals[ins+1].Length-1));
					break;
				case "d":
					Rotatetable.Add(vals[ins], double.Parse (vals[ins+1].Substring (1,vals[ins+1].Length-1)));
					break;
				case "f":
					Rotatetable.Add(vals[ins], float.Parse (vals[ins+1].Substring (1,vals[ins+1].Length-1)));
					break;
				case "b":
					Rotatetable.Add(vals[ins], bool.Parse (vals[ins+1].Substring (1,vals[ins+1].Length-1)));
					break;
				case "g":
					GameObject tempGO = GameObject.Find(vals[ins+1].Substring (1,vals[ins+1].Length-1));
					if(tempGO !=null){
						Rotatetable.Add (vals[ins], tempGO);
					}
					break;
				default:
					break;
					
				}
			}
			Hashcount++;
		}
		if (Params.Count > Hashcount) {
			_colliderActive = bool.Parse (Params [Hashcount]);		
		}




	}
	
	
	/// <summary>
	/// Plays the animation, tweens and sound once; while _ON is set it ends at once, so further
	/// taps do nothing until Interact(0) resets the element.
	/// </summary>
	private IEnumerator Toggle(){
		if (!_ON) {
			if (_playAnim) {
				animations.Play ();		
			}
			switch (Mover) {
			case 0: break;
			case 1: iTween.MoveBy(gameObject, Movetable);
				break;
			case 2: iTween.MoveTo(gameObject, Movetable);
				break;
			case 3: iTween.MoveFrom(gameObject, Movetable);
				break;
			}

			switch (Scaler) {
			case 0: break;
			case 1: iTween.ScaleBy(gameObject, Scaletable);
				break;
			case 2: iTween.ScaleTo(gameObject, Scaletable);
				break;
			case 3: iTween.ScaleFrom(gameObject, Scaletable);
				break;
			}
			
			switch (Rotator) {
			case 0: break;
			case 1: iTween.RotateBy(gameObject, Rotatetable);
				break;
			case 2: iTween.RotateTo(gameObject, Rotatetable);
				break;
			case 3: iTween.RotateFrom(gameObject, Rotatetable);
				break;
			}
			if (_playSound){
				// Clips come by name from the shared ReadingScript.Titlesounds dictionary; a name
				// missing there plays nothing.
				if (ReadingScript.Titlesounds.ContainsKey(soundEffectClip)) {
					audioSource.clip = ReadingScript.Titlesounds[soundEffectClip];
					audioSource.Play ();
				}
			}
			_ON = true;
		} else {
			yield break;
		}
		yield return null;
	}
	
	/// <summary>
	/// Overload used by Interact: it turns the item on if off, otherwise stops tweens, restores the
	/// pose captured in Start, stops the sound and resets the animation frame.
	/// </summary>
	private IEnumerator Toggle(bool Exiting){
		
		while (toggling) {
			yield break;

		}
		toggling = true;
		if (!_ON) {
			if (_playAnim) {
				animations.Play ();		
			}
			switch (Mover) {
			case 0: break;
			case 1: iTween.MoveBy(gameObject, Movetable);
				break;
			case 2: iTween.MoveTo(gameObject, Movetable);
				break;
			case 3: iTween.MoveFrom(gameObject, Movetable);
				break;
			}
			switch (Scaler) {
			case 0: break;
			case 1: iTween.ScaleBy(gameObject, Scaletable);
				break;
			case 2: iTween.ScaleTo(gameObject, Scaletable);
				break;
			case 3: iTween.ScaleFrom(gameObject, Scaletable);
				break;
			}
			switch (Rotator) {
			case 0: break;
			case 1: iTween.RotateBy(gameObject, Rotatetable);
				break;
			case 2: iTween.RotateTo(gameObject, Rotatetable);
				break;
			case 3: iTween.RotateFrom(gameObject, Rotatetable);
				break;
			}
			if (_playSound){
				if (ReadingScript.Titlesounds.ContainsKey(soundEffectClip)) {
					audioSource.clip = ReadingScript.Titlesounds[soundEffectClip];
					audioSource.Play ();
				}
			}
			_ON = true;
		} else {
			// Tweens are stopped before the pose is restored so none keeps moving the object
			// afterwards; the true argument also stops tweens on its children.
			iTween.Stop(gameObject,true);
			gameObject.transform.position = origPos;
			gameObject.transform.localScale = origScale;
			gameObject.transform.rotation = origRot;
			if (_playSound) {
				audioSource.Stop ();
			}
			if (_playAnim) {
				animations.StopAndResetFrame ();		
			}
			_ON = false;

		}
		toggling = false;
		yield return null;
	}
	

	
	/// <summary>
	/// State 0 sets _ON first so Toggle(bool) takes the reset branch; state 1 on an auto element
	/// clears _ON so it plays. Any other state, or state 1 without _Auto, only reaches the base
	/// handler.
	/// </summary>
	protected override void Interact(int state){
		base.Interact (state);
		// Looked up again if still missing, because Toggle(bool) calls Play or StopAndResetFrame
		// on it whenever _playAnim is set.
		if (_playAnim && animations == null) {
			animations = gameObject.GetComponent<tk2dAnimatedSprite>();		
		}
		if (state == 0) {
			_ON = true;
			StartCoroutine(Toggle(true));
		}

		if (state == 1 && _Auto) {
			_ON = false;
			StartCoroutine(Toggle(true));
		}

	}
}
