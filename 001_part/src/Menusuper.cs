using System;
using UnityEngine;

/// <summary>
/// The menu's game-over flag, cleared by GameOverHandler.
/// </summary>
[Serializable]
public class Menusuper : MonoBehaviour
{
	public static bool gameover = false;
}
