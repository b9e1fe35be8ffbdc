using System;
using UnityEngine;

/// <summary>
/// The player's score, added to by every enemy that is destroyed and stored by GameOverHandler.
/// </summary>
[Serializable]
public class playerscript : MonoBehaviour
{
	public static int Score = 0;
}
