using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Waits delayTime seconds, then adds the behaviour named in Params[1] to this object and passes it
/// the remaining parameters.
/// </summary>
public class IB_Delay : IB_Base 
{


	//Needs a new data list class to store the parameters for the interactivity that we have called DELAY during XML PARSE

    //Parameters to be sent to the future interactivity
	float delayTime;
    string interactivity;
    IB_Base addedBehaviour;
    int AddedInteractivity=0;
    //the list
    List<string> newparams = new List<string>();

	// Use this for initialization
	void Start ()
	{

        getParameters();
        ReadingScript readingScript = Camera.main.GetComponent<ReadingScript>();
        if (!readingScript._Iscomic)
        {
            Interact(1);
        }

	}

	// Update is called once per frame
	void Update ()
	{
	
	}

	//Extract parameters according the XML 
	private void getParameters()
	{
	
		// Params: [0] delay in seconds, [1] component type name, [2..] forwarded. E.g.
		// {"2","IB_AutoAnimate","clip"} waits 2 s, then forwards {"clip"}.
		delayTime = 	float.Parse(Params[0]);
        interactivity = Params[1];
        if(Params.Count >2)
        {
        	//skips 2 indexes to send only the ones that belong to the new interactivity
            for (int i = 2; i < Params.Count; i++)
            {
                newparams.Add(Params[i]);
            }
        }
        
	}

	private IEnumerator AddInteractivity()
	{

        if (interactivity != null)
        {
            // Set before the wait, so a repeat activation during the delay does not add a second
            // component.
            AddedInteractivity = 1;
            yield return new WaitForSeconds(delayTime);
         
			// The named type must derive from IB_Base, or the cast throws.
			addedBehaviour =  (IB_Base)gameObject.AddComponent(interactivity);
            // Set before the new component's Start runs, so its own getParameters finds them.
            addedBehaviour.SetParameters(newparams);
			//we send the interact message with state 1

            // SendMessage calls Interact on every component of this object, this one included.
            // AddedInteractivity = 1 makes this one ignore it.
            addedBehaviour.SendMessage("Interact", 1, SendMessageOptions.DontRequireReceiver);
        }

	}


	//override parent interact
    protected override void Interact(int state)
    {
        if (AddedInteractivity == 0 || state == 0)
        {
            base.Interact(state);
            //Delay activation
            if (state == 0)
            {

                StartCoroutine(RemoveInteractivity());
            }

            if (state == 1)
            {
                StartCoroutine(AddInteractivity());
            }
        }
    }

    private IEnumerator RemoveInteractivity()
    {
        if (interactivity != null && addedBehaviour != null )
        {
            // Removal happens half a second after deactivation and only once a component was
            // added.
            yield return new WaitForSeconds(0.5f);
            Destroy(addedBehaviour);
            AddedInteractivity = 0;
        }
    }
    
    
    


}
