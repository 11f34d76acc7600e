/*
 * Advances the reader when this object is tapped. A press that starts here and ends without a drag
 * asks the camera's ReadingScript for the next frame in comic mode, or the next page otherwise.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IB_TogglePage : IB_Base
{
	Ray ray;
	RaycastHit hit;
	bool touchedObj;
	Vector3 position;

	protected override void Start ()
	{
		base.Start ();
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

	IEnumerator Toggle(){
		// Looks up ReadingScript on the main camera at each tap. The page change starts on that
		// component, so it runs under ReadingScript and not under this object.
		ReadingScript RS = Camera.main.GetComponent<ReadingScript>();
		if(RS._Iscomic){
			RS.StartCoroutine(RS.NextFrame());
		}
		else
		{
			RS.StartCoroutine(RS.NextPage());
		}
		yield return null;
	}
	
	protected override void Interact (int state)
	{
		// Only calls the base; this item has no state of its own to reset.
		base.Interact (state);
	}
}
