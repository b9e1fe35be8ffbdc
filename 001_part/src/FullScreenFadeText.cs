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
		// The inset spans the screen, centred on the object. At 1024×768 it is (-512, -384, 1024,
		// 768).
		float num = (float)Screen.width * -1f * 0.5f;
		Rect pixelInset = guiTexture.pixelInset;
		float x;
		pixelInset.x = (x = num);
		Rect pixelInset3;
		guiTexture.pixelInset = (pixelInset3 = pixelInset);
		float num2 = (float)Screen.height * -1f * 0.5f;
		Rect pixelInset4 = guiTexture.pixelInset;
		float y;
		pixelInset4.y = (y = num2);
		Rect pixelInset6;
		guiTexture.pixelInset = (pixelInset6 = pixelInset4);
		int width = Screen.width;
		Rect pixelInset7 = guiTexture.pixelInset;
		float width2;
		pixelInset7.width = (width2 = width);
		Rect pixelInset9;
		guiTexture.pixelInset = (pixelInset9 = pixelInset7);
		int height = Screen.height;
		Rect pixelInset10 = guiTexture.pixelInset;
		float height2;
		pixelInset10.height = (height2 = height);
		Rect pixelInset12;
		guiTexture.pixelInset = (pixelInset12 = pixelInset10);
		// A timeScale of 0 would freeze the deltaTime-driven blink.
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
		// The blink cycle is 2 s: text unchanged for 1 s, cleared for the next, restored at 2.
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
