/*
 * Lets the player draw on this object with a finger. A child object with a TrailRenderer follows
 * any touch that began on the object. The object stays hidden until its z is below its parent's.
 * Interact(1) enables drawing; Interact(0) disables it, restores position and rotation, hides both
 * objects and replaces the TrailRenderer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IB_Writeable : IB_Base
{
	Ray ray;
	RaycastHit hit;
	bool touchedObj;
	Vector3 position;
	Vector3 originalPosition;
	Quaternion originalRotation;
	GameObject trailmaker;
	TrailRenderer t;

	protected override void Start ()
	{
		base.Start ();
		originalPosition = this.gameObject.transform.position;
		originalRotation = this.gameObject.transform.rotation;
		this.gameObject.renderer.enabled = false;
		_Firsttouch = false;
		trailmaker = new GameObject("trailmaker");
		// The pen starts 5 units lower in z than the object.
		trailmaker.transform.position = new Vector3(this.gameObject.transform.position.x, this.gameObject.transform.position.y, this.gameObject.transform.position.z - 5);
		trailmaker.transform.parent = this.gameObject.transform;
		StartCoroutine(createTrailmaker());
	}

	IEnumerator createTrailmaker(){
		// Adds the TrailRenderer at once (a coroutine runs to its first yield when started), both at
		// start and after a reset.
		trailmaker.AddComponent<TrailRenderer>();
			yield return null;
	}

	IEnumerator ResetTrail(){
		// DestroyImmediate removes the old renderer in the same frame, so the fresh TrailRenderer
		// replaces it at once.
		DestroyImmediate(trailmaker.GetComponent<TrailRenderer>());
		StartCoroutine(createTrailmaker());
		yield return null;
	}
	
	protected override void Update ()
	{
		if(_Animates){
			if(this.gameObject.transform.position.z < this.gameObject.transform.parent.transform.position.z){
				this.gameObject.renderer.enabled = true;
			}
			ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			foreach(Touch touch in Input.touches){
				
				position = new Vector3(touch.position.x, touch.position.y, Camera.main.farClipPlane);
				position = Camera.main.ScreenToWorldPoint(position);
				// Each touch point is projected to the world and placed 1 unit lower in z than
				// this object.
				position.z = this.gameObject.transform.position.z - 1;
				ray = Camera.main.ScreenPointToRay(new Vector3(touch.position.x, touch.position.y, Camera.main.nearClipPlane));
				if(touch.phase == TouchPhase.Began){
					if(Physics.Raycast(ray.origin, ray.direction ,out hit)){
						if (hit.collider.gameObject.name == this.gameObject.name){
							// The pen moves to the touch point before its renderer is enabled, so
							// the stroke begins where the finger landed.
							trailmaker.transform.position = position;
							trailmaker.renderer.enabled = true;
							touchedObj = true;
						}

					}
				}
				if(touch.phase == TouchPhase.Moved){
					if(touchedObj){
						trailmaker.transform.position = position;
					}
				}
				if(touch.phase == TouchPhase.Ended){
					touchedObj = false;
				}
			}
		}
	}
	
	protected override void Interact (int state)
	{
		if(state == 0){
			_Animates = false;
			this.gameObject.transform.position = originalPosition;
			this.gameObject.transform.rotation = originalRotation;
			trailmaker.renderer.enabled = false;
			this.gameObject.renderer.enabled = false;
			StartCoroutine(ResetTrail());
		}
		if(state == 1){
			_Animates = true;
		}
	}
}
