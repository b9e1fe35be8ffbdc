/*
 * An empty component: its constructor, Update and Main have no body.
 */
using System;
using UnityEngine;

[Serializable]
public class Scriptmenu : MonoBehaviour
{
	public Scriptmenu()
	{
	}

	public virtual void Update()
	{
	}

	public virtual void Main()
	{
	}
}
