/*
 * Runs the game-over screen. Start launches the Gameover coroutine, which saves the score into a
 * ten-entry high-score table, resets the game-over flag, frees the cursor, shows the video and
 * menu, and mutes audio four seconds later. OnGUI shows a Continue button while ismen is set, and
 * the button loads scene index 5 and hides the video.
 */
using System;
using System.Collections;
using UnityEngine;
using Boo.Lang.Runtime;

[Serializable]
public class GameOverHandler : MonoBehaviour
{
	public float timeOut = 1f;

	public bool detachChildren = false;

	public GameObject Video;

	public string url = "eyesbandegates2.html";

	public bool ismen = false;

	public GUISkin skin;

	public GameOverHandler()
	{
	}

	public void Start()
	{
		this.StartCoroutine_Auto(this.Gameover());
	}

	public System.Collections.IEnumerator Gameover()
	{
		// The name comes from Enterna.stringToEdit and the score from playerscript.Score.
		this.AddScore(Enterna.stringToEdit, playerscript.Score);
		Menusuper.gameover = false;
		Screen.showCursor = true;
		Screen.lockCursor = false;
		this.ismen = true;
		this.Video.gameObject.active = true;
		// Audio keeps playing during these four seconds, then is paused and muted.
		yield return new WaitForSeconds(4f);
		AudioListener.pause = true;
		AudioListener.volume = 0f;
	}

	public void OnGUI()
	{
		if (this.skin != null)
		{
			GUI.skin = this.skin;
		}
		// The button is 300 by 70 pixels, centred horizontally, with its top 200 pixels above the
		// screen's bottom edge.
		if (this.ismen && GUI.Button(new Rect(Screen.width / 2 - 150, Screen.height - 200, 300, 70), "Continue"))
		{
			// Clearing ismen hides the button, so one click loads the level once.
			this.ismen = false;
			Application.LoadLevel(5);
			this.Video.gameObject.active = false;
			Screen.showCursor = true;
		}
	}

	/// <summary>
	/// Inserts a score into a table of slots 0 to 9 stored in PlayerPrefs, sorted from highest to
	/// lowest. Each slot's keys are the slot index followed by HScore or HScoreName. A carried
	/// entry moves down the slots, swapping places with any lower stored entry. An entry that ties
	/// a stored score goes below it. A score below all ten is dropped.
	/// </summary>
	public void AddScore(string name, int score)
	{
		int carriedScore = score;
		string carriedName = name;
		for (int i = 0; i < 10; i++)
		{
			if (PlayerPrefs.HasKey(RuntimeServices.op_Addition(i, "HScore")))
			{
				// Example: slots hold 50 and 30, new score 40. Slot 0 keeps 50, slot 1 becomes 40
				// and 30 is carried on to slot 2.
				if (PlayerPrefs.GetInt(RuntimeServices.op_Addition(i, "HScore")) < carriedScore)
				{
					int storedScore = PlayerPrefs.GetInt(RuntimeServices.op_Addition(i, "HScore"));
					string storedName = PlayerPrefs.GetString(RuntimeServices.op_Addition(i, "HScoreName"));
					PlayerPrefs.SetInt(RuntimeServices.op_Addition(i, "HScore"), carriedScore);
					PlayerPrefs.SetString(RuntimeServices.op_Addition(i, "HScoreName"), carriedName);
					carriedScore = storedScore;
					carriedName = storedName;
				}
			}
			else
			{
				// Once an empty slot takes the carried entry, the following empty slots are filled
				// with score 0 and an empty name, so all ten slots exist after the first call.
				PlayerPrefs.SetInt(RuntimeServices.op_Addition(i, "HScore"), carriedScore);
				PlayerPrefs.SetString(RuntimeServices.op_Addition(i, "HScoreName"), carriedName);
				carriedScore = 0;
				carriedName = string.Empty;
			}
		}
	}

	public void Main()
	{
	}
}
