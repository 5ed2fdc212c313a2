/*
 * Shows one image at a time on a combat result panel: ShowFight shows the versus image, and
 * ShowEffect shows the image for a Boned, Crippled or Destroyed wound. Each show first calls
 * HideAll, which also deactivates the panel, and then reactivates the panel with only its own
 * image.
 */
using UnityEngine;

public class DefeatedInfo : MonoBehaviour
{

	public GameObject destroyedImage;
	public GameObject bonedImage;
	public GameObject crippledImage;
	public GameObject vsImage;

	void Start()
	{

	}

	void Update()
	{

	}

	public void ShowEffect(WoundEffects effect)
	{
		// Any other WoundEffects value leaves the panel as it is.
		if (effect == WoundEffects.Boned)
		{
			ShowBoned();
		}
		if (effect == WoundEffects.Crippled)
		{
			ShowCrippled();
		}
		if (effect == WoundEffects.Destroyed)
		{
			ShowDestroyed();
		}
	}

	public void ShowFight()
	{
		HideAll();
		gameObject.SetActive(true);
		vsImage.SetActive(true);
	}

	public void HideAll()
	{
		gameObject.SetActive(false);
		destroyedImage.SetActive(false);
		bonedImage.SetActive(false);
		crippledImage.SetActive(false);
		vsImage.SetActive(false);
	}

	void ShowDestroyed()
	{
		HideAll();
		gameObject.SetActive(true);
		destroyedImage.SetActive(true);
	}

	void ShowBoned()
	{
		HideAll();
		gameObject.SetActive(true);
		bonedImage.SetActive(true);
	}

	void ShowCrippled()
	{
		HideAll();
		gameObject.SetActive(true);
		crippledImage.SetActive(true);
	}

}
