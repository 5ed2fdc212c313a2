/*
 * Fades in a horizontally scrolling list with one FeatPanel per feat of a model, which defaults to
 * gc.selectedModelPiece, and fades the list out on hide. DrawFeats destroys the old panels, sizes
 * the content to fit, then instantiates one panel per feat.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class FeatsMenu : MonoBehaviour
{

	public RectTransform contentRect;
	public GameControl gc;
	public GameObject featPanelPrefab;

	void Start()
	{

	}

	void Update()
	{

	}

	void DrawFeats(List<Feat> itemList)
	{
		//Remove all the old Feats
		foreach (Transform t in contentRect.transform)
		{
			// Destroy takes effect at the end of the frame, so the old panels still exist while
			// the new ones are added.
			Destroy(t.gameObject);
		}

		//Resize so that scroll works
		float itemWidth = featPanelPrefab.GetComponent<RectTransform>().sizeDelta.x;
		// The width is the feat count times one panel width: 4 feats of 300 units give 1200.
		contentRect.sizeDelta = new Vector2(itemList.Count * itemWidth, contentRect.sizeDelta.y);
		contentRect.anchoredPosition = new Vector2(-itemWidth, contentRect.anchoredPosition.y);

		//Now add the new feats
		foreach (Feat f in itemList)
		{
			GameObject newSpell = Instantiate(featPanelPrefab, contentRect.transform);
			FeatPanel panel = newSpell.GetComponent<FeatPanel>();
			panel.DrawFeat(f);
		}
	}

	public void ShowMenu(ModelPiece modelToShow = null)
	{
		if (modelToShow == null)
		{
			modelToShow = gc.selectedModelPiece;
		}

		gc.tapSelfTimer = 0f;
		gameObject.SetActive(true);
		DrawFeats(modelToShow.feats);

		gameObject.GetComponent<CanvasGroup>().alpha = 0;
		// Cancelling first stops a hide that is still fading from deactivating the menu after this
		// show.
		LeanTween.cancel(gameObject);
		LeanTween.alphaCanvas(gameObject.GetComponent<CanvasGroup>(), 1, 0.7f);
		Analytics.CustomEvent("OpenFeats");
	}

	public void HideMenu()
	{
		LeanTween.cancel(gameObject);
		LeanTween.alphaCanvas(gameObject.GetComponent<CanvasGroup>(), 0, 0.7f).setEase(LeanTweenType.easeInOutSine).setOnComplete(() =>
		{
			gameObject.SetActive(false);
		});
	}

}
