using System;
using UnityEngine;

/// <summary>
/// Raised when a turret dies.
/// </summary>
[Serializable]
public class UltimoIman : MonoBehaviour
{
	public static bool findUpdate = false;
}
