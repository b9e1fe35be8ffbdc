/*
 * Holds a target reference; its Update does nothing.
 */
using System;
using UnityEngine;

[Serializable]
public class PERseguidorestatico : MonoBehaviour
{
	public Transform target;

	public PERseguidorestatico()
	{
	}

	public void Update()
	{
	}

	public void Main()
	{
	}
}
