/*
 * A Unity component whose only member, Main, is empty.
 */
using System;
using UnityEngine;

[Serializable]
public class PlaceholderBehaviour : MonoBehaviour
{
	public void Main()
	{
	}
}
