/*
 * Treasure popup that draws cards from a deck without replacement. ShowMenu resolves the model,
 * draws a random card, displays it, applies it to the hero and returns the card. HideMenu fades
 * the popup out.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TreasureMenu : MonoBehaviour
{
    public List<Treasure> treasureDeck = new List<Treasure>();
    public Treasure currentTreasure;

    public Treasure[] treasureCards;

    public Text cardName;
    public Image cardImage;
    public Text cardDescription;

    public GameControl gc;

    // Use this for initialization
    void Start ()
    {
	}
	
	// Update is called once per frame
	void Update()
    {
	}

	public void ShowTreasure(Treasure treasure)
	{
		currentTreasure = treasure;

		cardName.text = currentTreasure.treasureName;
		if (currentTreasure.treasureType == TreasureType.Item)
		{
			// Item cards take their picture from the Item component on the item prefab, so such
			// cards need item set.
			cardImage.sprite = currentTreasure.item.GetComponent<Item>().sprite;
		}
		else
		{
			cardImage.sprite = currentTreasure.sprite;
		}

		cardDescription.text = currentTreasure.treasureDescription;

		gameObject.SetActive(true);

		gameObject.GetComponent<CanvasGroup>().alpha = 0f;
		LeanTween.cancel(this.gameObject);
		LeanTween.alphaCanvas(gameObject.GetComponent<CanvasGroup>(), 1f, 0.7f);
		// Making the card the last sibling draws it above the other UI under the same parent.
		transform.SetSiblingIndex(transform.parent.childCount - 1);
	}

	void DrawRandomTreasureForHero(Hero hero)
	{
		// An empty deck is refilled from treasureCards. For example, with 5 cards the sixth draw
		// refills the deck and picks from all 5 again.
		if (treasureDeck.Count == 0)
		{
			treasureDeck.AddRange(treasureCards);
			Debug.Log("Shuffling treasure deck cards: " + treasureDeck.Count);
		}

		Treasure treasure = treasureDeck[UnityEngine.Random.Range(0, treasureDeck.Count)];
		treasureDeck.Remove(treasure);

		ShowTreasure(treasure);

		currentTreasure.GiveTreasureToHero(hero);
	}

	public Treasure ShowMenu(ModelPiece modelToShow)
    {
        if (modelToShow == null)
        {
            modelToShow = gc.selectedModelPiece;
        }

        gc.tapSelfTimer = 0f;

        gameObject.SetActive(true);

        // The cast throws if the model is not a Hero.
        DrawRandomTreasureForHero((Hero)modelToShow);
        return currentTreasure;
    }

    public void HideMenu()
    {
        LeanTween.cancel(this.gameObject);
        LeanTween.alphaCanvas(gameObject.GetComponent<CanvasGroup>(), 0f, 0.7f).setEase(LeanTweenType.easeInOutSine).setOnComplete(()=>{
            gameObject.SetActive(false);
        });
    }
}
