using System;
using UnityEngine;

/// <summary>
/// Kill flags raised when a turret (KillOkTOR) or a capital ship (KillOk) is destroyed.
/// </summary>
[Serializable]
public class PuntajeScreen : MonoBehaviour
{
	public static bool KillOkTOR = false;

	public static bool KillOk = false;
}
