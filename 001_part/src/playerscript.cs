using System;
using UnityEngine;

/// <summary>
/// The player's score: turrets add points for each hit they take, capital ships when they are
/// destroyed. GameOverHandler stores it.
/// </summary>
[Serializable]
public class playerscript : MonoBehaviour
{
	public static int Score = 0;
}
