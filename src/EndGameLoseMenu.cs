/*
 * Lose screen that fades in from transparent over 0.7 seconds each time it is activated; hiding
 * cancels the fade and deactivates it at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndGameLoseMenu : MonoBehaviour
{

	void Start()
	{

	}

	void Update()
	{

	}

	private void OnEnable()
	{
		GetComponent<CanvasGroup>().alpha = 0;
		LeanTween.cancel(gameObject);
		LeanTween.alphaCanvas(GetComponent<CanvasGroup>(), 1, 0.7f).setEase(LeanTweenType.easeOutSine);
	}

	public void ShowMenu()
	{
		gameObject.SetActive(true);
	}

	public void HideMenu()
	{
		LeanTween.cancel(gameObject);
		gameObject.SetActive(false);
	}

}
