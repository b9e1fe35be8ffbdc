using System;
using UnityEngine;

/// <summary>
/// The player's name, saved with the score in the high-score table.
/// </summary>
[Serializable]
public class Enterna : MonoBehaviour
{
	public static string stringToEdit = string.Empty;
}
