/*
 * Plays a configured sprite animation, iTween move, scale and rotate tweens and an optional sound,
 * but every playback waits until the object's z is no greater than its parent's. Start parses the
 * positional Params strings into tween tables, captures the starting pose and, outside comic mode,
 * calls Interact(1). Update either watches the z comparison for auto elements and queues replays,
 * or turns a clean tap into Toggle(); Interact drives Toggle(bool), which plays or resets. _ON and
 * _lasthidden are shared between Update and both coroutines, so changing one path affects when the
 * others run.
 */
using UnityEngine;
using System.Collections;

public class IB_MotionComicsConditional : IB_Base {
	private int Mover = 0;
	private int Scaler = 0;
	private int Rotator = 0;
	private bool _playSound = false;
	private bool _Auto;
	private string soundEffectClip;
	private AudioSource audioSource;
	private bool _playAnim;
	private tk2dAnimatedSprite animations;
	private bool _ON = false;
	private Ray ray;
	private RaycastHit hit;
	private bool touchedObj;
	private Vector3 position;
	private Hashtable Movetable;
	private Hashtable Scaletable;
	private Hashtable Rotatetable;
	/// <summary>
	/// Index in Params of the next tween table: 6 without sound, 7 when Params[6] holds the sound
	/// clip name; it advances after the move and scale tables.
	/// </summary>
	private int Hashcount = 6;
	private Vector3 origPos;
	private Vector3 origScale;
	private Quaternion origRot;
	/// <summary>
	/// Cleared when a playback begins and set again by Update once z falls below the parent's,
	/// which arms the next auto replay.
	/// </summary>
	private bool _lasthidden = true;
	// Use this for initialization
	
	protected override void Start () {
		getParameters ();
		if (_playAnim) {
			animations = gameObject.GetComponent<tk2dAnimatedSprite>();
		}
		base.Start ();
		// Captured before any tween runs; both Toggle() and the reset branch of Toggle(bool)
		// return the object to this pose.
		origPos = gameObject.transform.position;
		origScale = gameObject.transform.localScale;
		origRot = gameObject.transform.rotation;
		ReadingScript readingScript = Camera.main.GetComponent<ReadingScript> ();
		// Outside comic reading, Interact(1) starts playback at once for auto elements.
		if (!readingScript._Iscomic) {
			Interact(1);		
		}
	}
	
	// Update is called once per frame
	protected override void Update () {
		base.Update();
		if (_Animates && _Auto) {
			// Example with parent z 0: after a playback, z -1 sets _lasthidden; a later z of 1
			// with _ON set queues a replay, which Toggle() holds until z is back at 0 or below.
			if (gameObject.transform.position.z < gameObject.transform.parent.position.z &&
			    !_lasthidden) {
				_lasthidden = true;		
			}
			if (gameObject.transform.position.z > gameObject.transform.parent.position.z &&
			    _lasthidden && _ON) {
				// Clearing _ON lets Toggle() take its play branch instead of ending immediately.
				_ON = false;
				StartCoroutine(Toggle());		
			}
		}

		if (_Animates && !_Auto) {
			ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			foreach (Touch t in Input.touches) {
				Vector3 fingerpos = new Vector3(t.position.x,t.position.y,
				                                Camera.main.farClipPlane);
				position = Camera.main.ScreenToWorldPoint(fingerpos);
				position.z = this.gameObject.transform.position.z;
				ray = Camera.main.ScreenPointToRay(new Vector3(t.position.x, t.position.y, Camera.main.nearClipPlane));
				
				// A tap arms only when the touch begins on a collider whose GameObject has this
				// object's name, so same-named objects arm it too.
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
						// Moving more than 3 pixels in a single frame cancels the tap.
						if (t.deltaPosition.magnitude > 3) {
							touchedObj = false;
						}
					}
				}
				if (t.phase == TouchPhase.Ended){
					if (touchedObj) {
						StartCoroutine(this.Toggle());
					}
					// Cleared on every Ended touch, so each tap must begin on the object again.
					touchedObj = false;
				}
			}
		} // end if animates
	}
	
	/// <summary>
	/// Params layout: 0 Mover, 1 Scaler, 2 Rotator (each 0 none, 1 By, 2 To, 3 From), 3 auto flag,
	/// 4 animation flag, 5 sound flag, then the sound clip name if sound is on and one table per
	/// nonzero mode.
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
			// A table is comma separated key and typed value pairs: "time,f2,easetype,slinear"
			// gives time as float 2 and easetype as "linear". An odd item count, an empty value or
			// a repeated key throws.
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
				// letters are dropped too.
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
		}
	}
	
	
	private IEnumerator Toggle(){
		// Playback is deferred one frame at a time while z stays above the parent's; if that never
		// changes, the coroutine keeps waiting.
		while (gameObject.transform.position.z > gameObject.transform.parent.position.z) {
			yield return null;		
		}
		if (!_ON) {
			// With _lasthidden cleared, Update queues no further replay until z has dropped below
			// the parent's again.
			_lasthidden = false;
			// A replay starts from the pose captured in Start.
			iTween.Stop(gameObject,true);
			gameObject.transform.position = origPos;
			gameObject.transform.localScale = origScale;
			gameObject.transform.rotation = origRot;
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
				// Clips come by name from the shared ReadingScript.Titlesounds dictionary; a
				// missing name plays nothing.
				if (ReadingScript.Titlesounds.ContainsKey(soundEffectClip)) {
					audioSource.clip = ReadingScript.Titlesounds[soundEffectClip];
					audioSource.Play ();
				}
			}
			_ON = true;
		} else {
			// Already playing: taps while _ON is set do nothing.
			yield break;
		}
		yield return null;
	}
	
	private IEnumerator Toggle(bool Exiting){
		// The reset path waits on the z comparison as well, so even Interact(0) takes effect only
		// once z is no greater than the parent's.
		while (gameObject.transform.position.z > gameObject.transform.parent.position.z) {
			yield return null;		
		}
		if (!_ON) {
			_lasthidden = false;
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
			// Tweens are stopped before the pose is restored so none keeps moving the object; true
			// also covers its children.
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
		yield return null;
	}
	
	/// <summary>
	/// State 0 sets _ON first so Toggle(bool) resets; state 1 on an auto element clears _ON so it
	/// plays. Other states only reach the base handler.
	/// </summary>
	protected override void Interact(int state){
		base.Interact (state);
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
