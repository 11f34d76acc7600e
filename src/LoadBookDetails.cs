using UnityEngine ;
using com.soomla.unity;

/// <summary>
/// Both Unity callbacks are empty, so this component has no runtime behavior.
/// </summary>
public class LoadBookDetails : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
}
