/*
 * Fades the rule book panel in or out over 0.7 seconds. Showing activates it at zero alpha first,
 * and hiding deactivates it only once the fade completes.
 */
using UnityEngine;

public class RuleBookMenu : MonoBehaviour
{
	public void ShowMenu()
	{
		gameObject.SetActive(true);
		GetComponent<CanvasGroup>().alpha = 0f;
		LeanTween.cancel(this.gameObject);
		LeanTween.alphaCanvas(GetComponent<CanvasGroup>(), 1f, 0.7f).setEase(LeanTweenType.easeOutSine);
	}

	public void HideMenu()
	{
		LeanTween.cancel(this.gameObject);
		LeanTween.alphaCanvas(GetComponent<CanvasGroup>(), 0f, 0.7f).setEase(LeanTweenType.easeOutSine).setOnComplete(() => {
			this.gameObject.SetActive(false);
		});
	}
}
