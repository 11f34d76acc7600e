/*
 * Lets a single touch drag this sprite and, in snap modes, glide it to a snap position when the
 * finger lifts. getParameters turns Params into mode flags, an optional sound and the snap target;
 * Update follows a touch that began on this object only while Interact(1) has set _Animates; snap
 * lerps to the target, playing the animation and sound if set; Interact(0) stops it and restores
 * the starting position and rotation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class IB_Locomotion : IB_Base
{

    //Movility parameters
    int snapIndex=2;
    bool _drag = false;
    bool _snap = false;
    bool _animate = false;

    bool _directionalL = false;
    bool _directionalR = false;
    Vector3 originalPosition;
    Vector3 SnapPosition;
    Quaternion originalRotation;
    tk2dAnimatedSprite animations;

    Ray ray;
    RaycastHit hit;
    bool touchedObj;
    Vector3 position;
    Vector3 another;

    bool _playSound = false;
    string soundEffectClip;
    AudioSource audioSource;

    protected override void Start()
    {
        base.Start();
        // SnapPosition keeps this start unless Params give a target, so a snap then glides the
        // object home; getParameters must run after these captures.
        originalPosition = gameObject.transform.position;
        SnapPosition = gameObject.transform.position;

        originalRotation = gameObject.transform.rotation;
        getParameters();
    }

    protected override void Update()
    {
        base.Update();
        if (_Animates)
        {
        
        //We can use this class to return to the starting position
        ray = Camera.main.ScreenPointToRay(Input.mousePosition);

        if (Input.touchCount == 1)
        {
            foreach (Touch t in Input.touches)
            {
                // Depth is replaced by the object's own z so dragging keeps it on its plane.
                Vector3 fingerpos = new Vector3(t.position.x, t.position.y, Camera.main.farClipPlane);
                position = Camera.main.ScreenToWorldPoint(fingerpos);
                position.z = gameObject.transform.position.z;

                ray = Camera.main.ScreenPointToRay(new Vector3(t.position.x, t.position.y, Camera.main.nearClipPlane));

                if (t.phase == TouchPhase.Began)
                {

                    // A drag starts only when the first collider hit bears this object's name;
                    // setting _Firsttouch ends the base class's grey pulsing.
                    if (Physics.Raycast(ray.origin, ray.direction, out hit))
                    {
                        //Touch on this object has begun!
                        if (hit.collider.gameObject.name == gameObject.name)
                        {

                            if (!_Firsttouch)
                            {
                                _Firsttouch = true;
                            }


                            touchedObj = true;


                        }

                    }
                }

                if (t.phase == TouchPhase.Moved)
                {
                    if (touchedObj)
                    {
                        // hit still holds the collider found at Began, so that object follows the
                        // finger on each Moved frame.
                        hit.collider.gameObject.transform.position = position;
                    }
                }


                if (t.phase == TouchPhase.Ended)
                {
                    // Only snap modes 2 to 5 glide on release; in drag mode the object stays where
                    // it was dropped.
                    if(touchedObj && _snap)
                    {
                        StartCoroutine("snap");
                    
                    }

                    touchedObj = false;
                }

            
            }
        }

        }
    }

    private void getParameters()
    {
        int movement = int.Parse(Params[0]);
        // Modes: 1 drag, 2 snap, 3 snap with animation, 4 and 5 also turn the sprite at x = 0; any
        // other value drags.
        switch (movement)
        {
            case 1:
                _drag = true;
                break;
            case 2:
                _snap = true;
                break;
            case 3:
                _snap = true;
                _animate = true;
                break;
            case 4:
                _snap = true;
                _animate = true;
                _directionalL= true;
                break;
            case 5:
                _snap = true;
                _animate = true;
                _directionalR= true;
                break;
            default:
                _drag = true;
                break;
        }


        
         

        // Layout: [0] mode, [1] sound flag, [2] sound key if the flag is true, then snap x, y, z.
        // snapIndex marks snap x: 2 without sound, 3 with it. E.g.
        // {"2","true","boing","1","0","0"} snaps to (1,0,0).
        if (Params.Count > 1)
        {
            _playSound = bool.Parse(Params[1]);
            if (_playSound)
            {
                soundEffectClip = Params[2];
                gameObject.AddComponent<AudioSource>();
                audioSource = GetComponent<AudioSource>();
                snapIndex = 3;
            }
        }
        // Once Params reaches past snapIndex, all three coordinates must be there or indexing
        // throws; a lone mode parameter keeps the default target.
        if (Params.Count > snapIndex)
        {
            
            SnapPosition.x = float.Parse(Params[snapIndex]);
            SnapPosition.y = float.Parse(Params[snapIndex+1]);
            SnapPosition.z = float.Parse(Params[snapIndex + 2]); 
        }



    }




    private IEnumerator snap()
    {

        float duration = 1.5f;
        float increment = 0f;
        //This is called from update... 
        Vector3 currPosition = gameObject.transform.position;

        
        //We play the animation before coming back to the initial position
        if (_animate)
        {
            animations = gameObject.GetComponent<tk2dAnimatedSprite>();
            if (_directionalL)
            {
                // Mode 4 turns the sprite 180° about y when it is released right of x = 0, mode 5
                // when left; originalRotation comes back after the glide.
                if (gameObject.transform.position.x > 0f)
                    gameObject.transform.rotation = Quaternion.Euler(new Vector3(0f, 180f, 0f));
            }

            if (_directionalR)
            {
                if (gameObject.transform.position.x < 0f)
                    gameObject.transform.rotation = Quaternion.Euler(new Vector3(0f, 180f, 0f));
            }


            animations.Play();
        }

        if (_playSound && ReadingScript.Titlesounds.ContainsKey(soundEffectClip))
        {
            audioSource.clip = ReadingScript.Titlesounds[soundEffectClip];
            audioSource.Play();
        }



        while (increment <= 1.0f)
        {
            // At timeScale 1 and 60 fps each step adds about 0.011, so the glide lasts about 1.5 s
            // over roughly 90 frames; Lerp clamps the last step onto the target.
            increment += Time.deltaTime * (Time.timeScale / duration);
            gameObject.transform.position = Vector3.Lerp(currPosition, SnapPosition, increment);
            yield return null;
        }
        if (_animate)
        {
            animations.StopAndResetFrame();
            
        }
       

        gameObject.transform.rotation = originalRotation;
        if(_playSound)
        audioSource.Stop();

    }


    protected override void Interact(int state)
    {
        base.Interact(state);
       
        // Interact may come before snap has fetched the sprite.
        if(animations== null)
        {
            animations = gameObject.GetComponent<tk2dAnimatedSprite>();
        }

        //Reset to the state that has when the scene is loaded...
        if (state == 0)
        {
            // Stopping by name only reaches coroutines started by name, which is why Update starts
            // snap with a string.
            StopCoroutine("snap");
            if (_animate)
            {
                animations.StopAndResetFrame();
            }

            gameObject.transform.position = originalPosition;
            gameObject.transform.rotation = originalRotation;
        }
    }
}
