/*
 * Lists a hero's current items in a scrolling strip. ShowMenu picks the hero, defaulting to the
 * game controller's selected piece, DrawItems replaces the strip's panels, and the canvas group
 * fades in; HideMenu fades it out, then deactivates it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InventoryMenu : MonoBehaviour
{
public RectTransform contentRect;
public GameControl gc;
public GameObject itemPanelPrefab;
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	private void DrawItems(List<Item> itemList)
	{
		// first clean out content
		foreach(Transform child in contentRect.transform)
		{
			// Destroy removes objects only at the end of the frame, so the old panels sit beside
			// the new ones until then.
			Destroy(child.gameObject);
		}
		float width = itemPanelPrefab.GetComponent<RectTransform>().sizeDelta.x;
		// Content width is one prefab width per item, e.g. four items of width 100 give 400, and
		// the strip starts shifted left by one width.
		contentRect.sizeDelta = new Vector2(itemList.Count * width, contentRect.sizeDelta.y);
		contentRect.anchoredPosition = new Vector2(-width, contentRect.anchoredPosition.y);
		// draw new ones
		foreach(Item item in itemList)
		{
			GameObject tempGO = Instantiate(itemPanelPrefab, contentRect.transform);
			ItemPanel ip = tempGO.GetComponent<ItemPanel>();
			ip.DrawItem(item);
		}
	}
	public void ShowMenu(ModelPiece modelToShow = null)
    {
		if(modelToShow == null)
			modelToShow = gc.selectedModelPiece;
        gc.tapSelfTimer = 0.0f;		
        gameObject.SetActive(true);
		
		DrawItems(modelToShow.currentItems);

		gameObject.GetComponent<CanvasGroup>().alpha = 0;

		LeanTween.cancel(gameObject);
		LeanTween.alphaCanvas(gameObject.GetComponent<CanvasGroup>(), 1, 0.7f);
        UnityEngine.Analytics.Analytics.CustomEvent("OpenInventory");
	}
    public void HideMenu()
    {
		LeanTween.cancel(gameObject);
		LeanTween.alphaCanvas(gameObject.GetComponent<CanvasGroup>(), 0, 0.7f).setEase(LeanTweenType.easeInOutSine).setOnComplete(()=>
		{
			gameObject.SetActive(false);
		});
    }

}
