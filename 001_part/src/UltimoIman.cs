using System;
using UnityEngine;

/// <summary>
/// Raised when a turret dies, so the target lock looks for a new enemy.
/// </summary>
[Serializable]
public class UltimoIman : MonoBehaviour
{
	public static bool findUpdate = false;
}
