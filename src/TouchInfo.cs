using UnityEngine;

/// <summary>
/// One finger's swipe state, kept per fingerId by LandingPage.
/// </summary>
public class TouchInfo
{
	public Vector2 touchPosition;
	public float timeSwipeStarted;
	public bool swipeComplete;
}
