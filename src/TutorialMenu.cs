/*
 * Shows tutorial cards in a UI panel. PrevCard and NextCard step through the cards array with
 * wraparound. ShowMenu shows a given card and fades the panel in over 0.7 seconds. HideMenu fades
 * it out and deactivates it once the fade ends.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialMenu : MonoBehaviour 
{
	public Text cardName;
	public Image cardImage;
	public Text cardDescription;

	public TutorialCard[] cards;

	public int currentcard;

	public GameControl gc;



	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	public void PrevCard()
	{
		currentcard--;
		// Wraps from the first card to the last; with three cards, index 0 becomes 2.
		if (currentcard < 0)
		{
			currentcard = cards.Length-1;
		}
		DrawTutorialPrompt(cards[currentcard]);

	}

	public void NextCard()
	{
		currentcard++;
		// Wraps past the last card to the first; with three cards, index 2 becomes 0.
		if (currentcard == cards.Length)
		{
			currentcard = 0;
		}
		DrawTutorialPrompt(cards[currentcard]);
	}

	void DrawTutorialPrompt(TutorialCard card)
	{
		cardName.text = card.cardName;
		cardImage.sprite = card.sprite;
		cardDescription.text = card.cardDescription;
		gameObject.SetActive(true);
	}

	public void ShowTutorial()
	{
		ShowMenu(cards[currentcard]);

	}


	public void ShowMenu(TutorialCard card)
	{
		gc.tapSelfTimer = 0;
		gameObject.SetActive(true);
		DrawTutorialPrompt(card);
		gameObject.GetComponent<CanvasGroup>().alpha = 0;
		// Cancelling running tweens first also drops a pending HideMenu completion, so the panel
		// is not deactivated after this fade-in starts.
		LeanTween.cancel(this.gameObject);
		LeanTween.alphaCanvas(gameObject.GetComponent<CanvasGroup>(), 1f , 0.7f);
		// Moving the panel to the last sibling makes it draw above the other children of its
		// parent.
		transform.SetSiblingIndex(transform.parent.childCount-1);
	}



	public void HideMenu()
	{

		LeanTween.cancel(this.gameObject);
		LeanTween.alphaCanvas(gameObject.GetComponent<CanvasGroup>(), 0f , 0.7f).setEase(LeanTweenType.easeInOutSine).setOnComplete(()=>{gameObject.SetActive(false);});
	}



}
