using UnityEngine;
using System.Collections;

public class PingPongLerp : MonoBehaviour {

    public Material M1;
    public Material M2;

    public GameObject Sun;
    public GameObject MushroomOn;

    private float Bval = 0;

	// Use this for initialization
	private IEnumerator Start () {

        // Adds 0.01 to _Blend about every 0.01 s, at most once per frame; the loop ends after it
        // has set a value just above 1 (about 1.01).
        while (Bval <= 1) {

            Bval += 0.01f;
            M1.SetFloat("_Blend", Bval);
            M2.SetFloat("_Blend", Bval);

            yield return new WaitForSeconds (0.01f);
        }

        Sun.renderer.enabled = false;
        yield return new WaitForSeconds(1.5f);
        MushroomOn.renderer.enabled = true;
        
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
