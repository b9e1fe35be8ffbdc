using System;
using UnityEngine;

/// <summary>
/// The ship's movement values that the turbo (aumentaturbo) reads and changes.
/// </summary>
[Serializable]
public class playerbaja : MonoBehaviour
{
	public static float acelera = 0f;

	public static float speedanda = 1f;

	public static float maxaceleracion = 2f;
}
