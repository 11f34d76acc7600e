using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lets OnGUI code lay out in a fixed 1280x800 space: BeginGUI scales GUI.matrix to the screen,
/// EndGUI restores the matrix from before; calls may nest.
/// </summary>
public static class GUISizer
{
	const float WIDTH = 1280;
	const float HEIGHT = 800;
	static Stack<Matrix4x4> stack = new Stack<Matrix4x4>();

	public static void BeginGUI()
	{
		stack.Push(GUI.matrix);
		GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(Screen.width / WIDTH, Screen.height / HEIGHT, 1));
	}

	public static void EndGUI()
	{
		GUI.matrix = stack.Count > 0 ? stack.Pop() : Matrix4x4.identity;
	}
}
