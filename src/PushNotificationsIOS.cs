/*
 * An empty MonoBehaviour whose constructor does nothing, so it adds no behaviour.
 */
using UnityEngine;

public class PushNotificationsIOS : MonoBehaviour {

	public PushNotificationsIOS()
	{
			
	}
}
