using System;
using UnityEngine;

/// <summary>
/// Kill counters: turrets (Sangretorreta*) and capital ships (navegrandelive*).
/// </summary>
[Serializable]
public class Textobalas : MonoBehaviour
{
	public static int Torretas = 0;

	public static int crucero = 0;
}
