/*
 * Moves this object to a configured position after a quick single-finger swipe in the configured
 * direction. It can also play a sprite animation on another named object and a sound. Update
 * records where and when the touch started, and on release it checks distance, duration and
 * horizontal direction before starting ToggleSwiped. Interact(0) sends the object back to where it
 * was at Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IB_SwipeEffect : IB_Base
{
	bool _ON;
	GameObject ActionObj;
	string ActionObjName;
	Vector3 originalPosition;
	Vector3 newPosition;
	Ray ray;
	RaycastHit hit;
	float startTime;
	Vector2 startPos;
	bool couldBeSwipe;

	/// <summary>
	/// These limits are in screen pixels and seconds. A swipe counts only if it travels more than
	/// minSwipeDist in under maxSwipeTime, so 300 px in 0.5 s counts and 200 px does not.
	/// </summary>
	float comfortZone = 10000.0f;
	float minSwipeDist = 250.0f;
	float maxSwipeTime = 1.0f; 
	bool _playSound = false;
	AudioSource audioSource;
	string soundEffectClip;
	tk2dAnimatedSprite animations;
    bool _playAnim = false;
	string swipeDir;

	protected override void Start ()
	{
		base.Start ();
		getParameters ();
		originalPosition = this.gameObject.transform.position;
		if(ActionObj = GameObject.Find(ActionObjName)){
			if(_playAnim == true) {
				animations = ActionObj.GetComponent<tk2dAnimatedSprite>();
			}
		}
        
	}
	
	protected override void Update ()
	{
		base.Update ();
		if(_Animates){
			

			foreach (Touch touch in Input.touches)
			{
				// Only a single finger is followed; while two or more are down, the swipe logic
				// does nothing.
				if (Input.touchCount == 1)
				{
					Touch firstfinger = Input.touches[0];
					
					switch (firstfinger.phase)
					{
					case TouchPhase.Began:
						couldBeSwipe = true;
						startPos = firstfinger.position;
						startTime = Time.time;
						break;
						
					case TouchPhase.Moved:
						// If the finger has moved too far to the left or right while still touching the screen, then we dismiss the swipe (it might be a pan)
						if (Mathf.Abs(firstfinger.position.x - startPos.x) > comfortZone)
						{
							couldBeSwipe = false;
						}
						break;
				
					case TouchPhase.Ended:
						// calculate the swipe distance and time
						float swipeTime = Time.time - startTime;
						float swipeDist = (firstfinger.position - startPos).magnitude;
					
						// if the swipe has enough distance and time to be counted as a swipe
						if ((couldBeSwipe) && (swipeTime < maxSwipeTime) && (swipeDist > minSwipeDist))
						{
							// get the direction LEFT or RIGHT
							// -1 for left, +1 for right
							float swipeDirection = Mathf.Sign(firstfinger.position.x - startPos.x);

							if(swipeDirection == -1){
								if(swipeDir == "L"){
									StartCoroutine(ToggleSwiped());
								}
							}
							else{
								if(swipeDir == "R"){
									StartCoroutine(ToggleSwiped());
								}
							}
						}
						break;
					}
				}
			}
		}
	}

	void getParameters(){
		// Parameter layout: 0 is "L" or "R", 1-3 are the new x/y/z, optional 4 is a sound key and
		// optional 5 is the animated object's name.
		swipeDir = (Params[0]);
		newPosition.x = float.Parse(Params[1]);
		newPosition.y = float.Parse(Params[2]);
		newPosition.z = float.Parse(Params[3]);
		if (Params.Count > 4) {
			_playSound = true;
			soundEffectClip = Params[4];
			gameObject.AddComponent<AudioSource>();
			audioSource = GetComponent<AudioSource>();
		}
		if (Params.Count > 5) {
			_playAnim = true;
			ActionObjName = (Params[5]);
		}
	}
	
	IEnumerator ToggleSwiped(){
		if(_ON == false){
			this.gameObject.transform.position = newPosition;
			if(_playAnim == true) {
				animations.Play();
			}
			if(_playSound && ReadingScript.Titlesounds.ContainsKey(soundEffectClip)){
				audioSource.clip = ReadingScript.Titlesounds[soundEffectClip];
				audioSource.Play();
			}
        }
		else
		{
			this.gameObject.transform.position = originalPosition;
			if(_playSound){
				
				audioSource.Stop();
			}
			if(_playAnim == true) {
				animations.StopAndResetFrame();
			}
			_ON = false;
		}
		yield return null;
	}
	
	protected override void Interact (int state)
	{
		base.Interact (state);
		if(state == 0){
			// With _ON set, ToggleSwiped takes its reset branch: the object returns, the sound
			// stops, the animation resets and _ON is cleared.
			_ON = true;
			StartCoroutine(ToggleSwiped());
		}
	}
}
