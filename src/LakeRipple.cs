/*
 * Routes finger releases by the hit object's tag, using the tag as a coroutine name. "Lake" runs
 * Lake with the hit point, and any other tag runs the coroutine of that name with the hit object,
 * here Lightning or Rabbit. Each coroutine plays a tk2d clip of the same name.
 */
using UnityEngine;
using System.Collections;

public class LakeRipple : MonoBehaviour {

	/// <summary>
	/// One sprite is reused for every ripple.
	/// </summary>
	public tk2dAnimatedSprite ripple;
	Vector3 position;
	Ray ray;
	RaycastHit hit;
	bool _rippling;
	GameObject Top;
	GameObject Bottom;
	GameObject Left;
	GameObject Right;



	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		foreach(Touch touch in Input.touches){
			
			position = new Vector3(touch.position.x, touch.position.y, Camera.main.farClipPlane);
			position = Camera.main.ScreenToWorldPoint(position);
			position.z = -0.1f;
			ray = Camera.main.ScreenPointToRay(new Vector3(touch.position.x, touch.position.y, Camera.main.nearClipPlane));
			
			if(touch.phase == TouchPhase.Ended){
				if(Physics.Raycast(ray.origin, ray.direction ,out hit) ){
					if(hit.collider.gameObject.tag == "Lake"){
						StartCoroutine(hit.collider.gameObject.tag, hit.point);
					}
					else{
						StartCoroutine(hit.collider.gameObject.tag, hit.collider.gameObject);
					}
				}
			}
		}
	}
	
	IEnumerator Lightning(GameObject lightning){
		tk2dAnimatedSprite LiSprite = lightning.GetComponent<tk2dAnimatedSprite>();
		LiSprite.Play("Lightning");
		yield return null;
	}
	
	IEnumerator Lake(Vector3 pos){
		// Ripples queue: a new ripple waits until the current one ends, so only one shows at a
		// time, for 0.4 s each.
		while(_rippling){
			yield return null;
		}
		_rippling = true;
		ripple.gameObject.transform.position = pos;
		ripple.renderer.enabled = true;
		ripple.Play("Ripple");
		yield return new WaitForSeconds(0.4f);
		ripple.renderer.enabled = false;
		_rippling = false;
		yield return null;
	}
	
	IEnumerator Rabbit(GameObject Rabbit){
		tk2dAnimatedSprite RabSprite = Rabbit.GetComponent<tk2dAnimatedSprite>();
		RabSprite.Play("Rabbit");
		yield return null;
	}
}
