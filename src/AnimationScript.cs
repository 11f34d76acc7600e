/*
 * Plays the Bat animation for about two seconds once AnimateNow receives this object's name while
 * _Animates is set, and stops and resets it on "PullBack"; Update starts play each frame while
 * _animate holds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AnimationScript : MonoBehaviour {
    public bool _Animates = false;
    public  bool _animate = false;
    bool _Playing = false; 
    public tk2dAnimatedSprite Bat;
	// Use this for initialization
	void Start () {
	  
	}
	
	// Update is called once per frame
	void Update () {

        if(_Animates)
        {
        if(_animate)
        StartCoroutine("play");
        
        if(!_animate)
        _Playing = false;
        }
	}

    void AnimateNow(string objname)
    {
        if (gameObject.name == objname && _Animates)
            _animate = true;

        if (objname == "PullBack")
        {

            Bat.StopAndResetFrame();
            _animate = false;
            _Playing = false;
        }
    }

    IEnumerator play()
    {
        // Update starts play on every frame of a request, so later starts see _Playing set and
        // exit at once.
        while(_Playing)
        {
            yield break;
        }

        _Playing = true;
        Bat.Play();
        yield return new WaitForSeconds(2);
        _Playing = false;
        _animate = false;
        
        
        yield return null;
        
    }
}
