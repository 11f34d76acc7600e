/*
 * Shared base for interactive behaviours. Start caches the tk2dSprite and adds a BoxCollider when
 * none exists, SetParameters appends the string parameters subclasses parse, and Interact sets
 * _Animates and runs lerpcolor, which pulses the sprite between white and grey each frame until
 * the first touch or until _Animates is cleared, then restores white.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IB_Base : MonoBehaviour
{
    protected bool _Animates = false;
    protected bool _lerpingColor = false;
    protected bool _Firsttouch = false;
    protected tk2dSprite thesprite;
    protected List<string> Params = new List<string>();
    protected float duration= 0.7f;

    protected Color MyGrey = new Color(0.3f,0.3f,0.3f,1);

    //The class can inherit its own methods or use the virtual methods that are all the same. 
    protected virtual void Start()
    {
        thesprite = gameObject.GetComponent<tk2dSprite>();
        if (gameObject.GetComponent<Collider>() == null)
        {
            gameObject.AddComponent("BoxCollider");
        }
        
    }



    IEnumerator lerpcolor()
    {

        while (!_Firsttouch && _Animates)
        {
            // With duration 0.7 the tint goes from white to grey and back every 1.4 s; at
            // Time.time 0.35 it is halfway.
            float lerp = Mathf.PingPong(Time.time, duration) / duration;
              try
              {
            thesprite.color = Color.Lerp(Color.white, MyGrey, lerp);
              }
              catch
              {

              }
            yield return null;
        }

        if (thesprite != null)
            thesprite.color = Color.white;
    }


    protected virtual void Update()
    {
        // After a touch these coroutines skip the loop and just reset the colour to white.
        if (_Firsttouch)
        StartCoroutine(lerpcolor());
    }

    public  void SetParameters(List<string> IncomingParams)
    {
        foreach (string param in IncomingParams)
        {
            Params.Add(param);
        }
    }
    protected virtual void Interact(int state)
    {
        if (state == 0)
        {

            _Animates = false;
            StartCoroutine(lerpcolor());
        }


        if (state == 1)
        {
            _Animates = true;
            StartCoroutine(lerpcolor());
        }

        
    }

  
}
