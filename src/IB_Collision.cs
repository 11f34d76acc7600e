using UnityEngine;

/// <summary>
/// Reacts when the object named in Params[2] enters or leaves this trigger. Codes 1, 2 and 3 play
/// this object's animation, the partner's, or both. Code 4 turns the frame or page, and negative
/// codes stop and reset the matching animations.
/// </summary>
public class IB_Collision : IB_Base
{

    int CollEnter;
    int CollExit;
    GameObject colGO;
    string ColName;

    bool _playSound = false;
    string soundEffectClip;
    AudioSource audioSource;

    tk2dAnimatedSprite animations;
    tk2dAnimatedSprite Colanimation;
    

	// Use this for initialization
	protected override void Start ()
	{
        base.Start();
        //From here we do certain things only on init. 
        BoxCollider c = gameObject.GetComponent<BoxCollider>();
        // Shrinks the trigger to 80% in x and y, e.g. 10×4 becomes 8×3.2; depth is fixed at 1.
        c.size = new Vector3(c.size.x * 0.8f, c.size.y * 0.8f, 1);
        gameObject.collider.isTrigger = true;
        getParameters();

        if (gameObject.GetComponent<Rigidbody>() == null)
        {
            gameObject.AddComponent<Rigidbody>();
        }

        // Unity sends trigger messages only when a rigidbody is involved; kinematic keeps physics
        // from moving the object.
        gameObject.rigidbody.isKinematic = true;


        //First we have to detect whom we are colliding with. 
        //first we check that we are aware of both sprites. 
        if ((colGO = GameObject.Find(ColName)))
        {

            if (colGO.GetComponent<Collider>() == null)
            {
                colGO.AddComponent("BoxCollider");
            }
        
            // Only the magnitude matters here: it chooses which animation components to fetch.
            // Code 4 needs none.
            switch (CollEnter)
            {
                case 0:
                    break;
                case 1:
                case -1:
                    //it has to play its own animation
                    animations = gameObject.GetComponent<tk2dAnimatedSprite>();
                    break;
                case 2:
                case -2:
                    //it has to play the animation of the collider object 
                    Colanimation = colGO.GetComponent<tk2dAnimatedSprite>();
                    break;
                case 3:
                case -3:
                    animations = gameObject.GetComponent<tk2dAnimatedSprite>();
                    Colanimation = colGO.GetComponent<tk2dAnimatedSprite>();
                    break;

                default:
                break;
            }

            switch (CollExit)
            {
                case 0:
                    break;
                case 1:
                case -1:
                    //it has to play its own animation
                    animations = gameObject.GetComponent<tk2dAnimatedSprite>();
                    break;
                case 2:
                case -2:
                    //it has to play the animation of the collider object 
                    Colanimation = colGO.GetComponent<tk2dAnimatedSprite>();
                    break;
                case 3:
                case -3:
                    animations = gameObject.GetComponent<tk2dAnimatedSprite>();
                    Colanimation = colGO.GetComponent<tk2dAnimatedSprite>();
                    break;

                default:
                break;
            }



            
        }
	}
    private void getParameters()
    {
        // Params needs at least three entries: [0] enter code, [1] exit code, [2] partner name,
        // plus an optional [3] sound key. int.Parse throws on text that is not a number.
        CollEnter = int.Parse(Params[0]);
        CollExit = int.Parse(Params[1]);
        ColName = Params[2];

        //If the subframe has sound... 
        if (Params.Count > 3)
        {
            _playSound = true;
            soundEffectClip = Params[3];
            gameObject.AddComponent<AudioSource>();
            audioSource = GetComponent<AudioSource>();
        
        }
    }

    private void OnTriggerEnter(Collider col)
    {
        // Matching is by name, so any object with that name triggers the effect.
        if (col.gameObject.name == ColName)
        {
            switch (CollEnter)
            {

                case 0:
                    //No animation has been defined. 
                    break;
                //Own animation
                case 1:
                    animations.Play();
                   
                    break;
                //Collider asociated animation
                case 2:
                    Colanimation.Play();
                    break;
                //both play
                case 3:
                    animations.Play();
                    Colanimation.Play();

                    break;
                //add next page 
                case 4:
                    ReadingScript readingScript = Camera.main.GetComponent<ReadingScript>();
                    // Comic mode advances a frame, otherwise a page. The coroutine runs on
                    // ReadingScript, so it belongs to the camera object, not to this one.
                    if (readingScript._Iscomic)
                    {
                        readingScript.StartCoroutine(readingScript.NextFrame());

                    }
                    else
                        readingScript.StartCoroutine(readingScript.NextPage());
                    break;

                //Negative values mean reverting the effect when the user has collided. 

                //revert own animation
                case -1:
                    animations.StopAndResetFrame();
                    break;
                //revert collider asociated animation
                case -2:
                    Colanimation.StopAndResetFrame();
                    break;
                //revert both
                case -3:
                    animations.StopAndResetFrame();
                    Colanimation.StopAndResetFrame();
                    break;
                default:
                break;
            }
            // The sound plays only for positive codes, including 4; the stop codes stay silent.
            if (_playSound && ReadingScript.Titlesounds.ContainsKey(soundEffectClip) && CollEnter >0)
            {
                audioSource.clip = ReadingScript.Titlesounds[soundEffectClip];
                audioSource.Play();
            }
         }
    }

    //If the effect is reverted at exit....
    private void OnTriggerExit(Collider col)
    {
          
            if (col.gameObject.name == ColName)
            {

                   
                    // Mirrors the enter handling, but uses CollExit.
                    switch (CollExit)
                    {
                        
                        case 0:
                            //No animation has been defined. 
                            break;
                        //Own animation
                        case 1:
                            animations.Play();
                   
                            break;
                        //Collider asociated animation
                        case 2:
                            Colanimation.Play();
                            break;
                        //both play
                        case 3:
                            animations.Play();
                            Colanimation.Play();

                            break;
                        case 4:
                            ReadingScript readingScript = Camera.main.GetComponent<ReadingScript>();
                            if (readingScript._Iscomic)
                            {
                                readingScript.StartCoroutine(readingScript.NextFrame());

                            }
                            else
                                readingScript.StartCoroutine(readingScript.NextPage());
                            break;

                        //Negative values mean reverting the effect when the user has collided. 

                        //revert own animation
                        case -1:
                            animations.StopAndResetFrame();
                            break;
                        //revert collider asociated animation
                        case -2:
                            Colanimation.StopAndResetFrame();
                            break;
                        //revert both
                        case -3:
                            animations.StopAndResetFrame();
                            Colanimation.StopAndResetFrame();
                            break;
                        default:
                        break;
                    }
                    if (_playSound && ReadingScript.Titlesounds.ContainsKey(soundEffectClip) && CollExit > 0)
                    {
                        audioSource.clip = ReadingScript.Titlesounds[soundEffectClip];
                        audioSource.Play();
                    }
                }
                        
    }


    /// <summary>
    /// base.Interact is not called, so this behaviour never starts the grey pulse.
    /// </summary>
    protected override void Interact(int state)
    {
        if (state == 0)
        { 
        
        
        }
    }
}
