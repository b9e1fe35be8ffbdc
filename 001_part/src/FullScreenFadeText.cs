/*
 * Title screen: stretches this object's GUITexture over the screen, quits on Escape, loads level 1
 * on Jump and blinks the texto label on a two-second cycle.
 */
using System;
using UnityEngine;

[Serializable]
public class FullScreenFadeText : MonoBehaviour
{
	public GUIText texto;

	private float Fadetexttime;

	public FullScreenFadeText()
	{
		Fadetexttime = 0f;
	}

	public virtual void Start()
	{
		Rect pixelInset = guiTexture.pixelInset;
		// An inset of minus half the screen width and height, with full-screen size, centres the
		// texture on the object's screen position.
		pixelInset.x = Screen.width * -1f * 0.5f;
		guiTexture.pixelInset = pixelInset;
		pixelInset = guiTexture.pixelInset;
		pixelInset.y = Screen.height * -1f * 0.5f;
		guiTexture.pixelInset = pixelInset;
		pixelInset = guiTexture.pixelInset;
		pixelInset.width = Screen.width;
		guiTexture.pixelInset = pixelInset;
		pixelInset = guiTexture.pixelInset;
		pixelInset.height = Screen.height;
		guiTexture.pixelInset = pixelInset;
		// timeScale is global, so it is set back to 1 here when the screen starts.
		Time.timeScale = 1f;
	}

	public virtual void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Application.Quit();
		}
		if (Input.GetButtonDown("Jump"))
		{
			Application.LoadLevel(1);
		}
		// For the first second the text stays as it is. From 1 to 2 seconds it is blank. Then it
		// is set to the prompt and the timer restarts.
		if (Fadetexttime < 1f)
		{
			Fadetexttime += Time.deltaTime;
			return;
		}
		texto.text = string.Empty;
		Fadetexttime += 1f * Time.deltaTime;
		if (!(Fadetexttime < 2f))
		{
			texto.text = "Press Start Button";
			Fadetexttime = 0f;
		}
	}

	public virtual void Main()
	{
	}
}
