/*
 * Spell book panel. ShowMenu picks a model, which defaults to the selected piece, rebuilds one
 * SpellPanel per spell inside a horizontal content strip, fades the panel in and records an
 * analytics event. HideMenu fades it out and deactivates it when the fade ends.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class SpellBookMenu : MonoBehaviour
{
    public RectTransform contentRect;
    public GameControl gc;
    public GameObject spellPanelPrefab;

    // Use this for initialization
    void Start ()
    {	
	}
	
	// Update is called once per frame
	void Update ()
    {
	}

    void DrawSpells(List<Spell> spellList)
    {
        // Panels from the previous model are cleared first, so reopening never stacks duplicate
        // cards.
        foreach (Transform transform in contentRect.transform)
        {
            Destroy(transform.gameObject);
        }

        float spellPanelWidth = spellPanelPrefab.GetComponent<RectTransform>().sizeDelta.x;

        // The strip width is the spell count times the panel width. For example, 4 spells with
        // 200-unit panels make the strip 800 wide, and it starts shifted left by one panel width.
        contentRect.sizeDelta = new Vector2(spellList.Count * spellPanelWidth, contentRect.sizeDelta.y); 
        contentRect.anchoredPosition = new Vector2(-spellPanelWidth, contentRect.anchoredPosition.y);

        foreach (Spell spell in spellList)
        {
            GameObject spellPanelGO = Instantiate(spellPanelPrefab, contentRect.transform);
            SpellPanel spellPanel = spellPanelGO.GetComponent<SpellPanel>();
            spellPanel.DrawSpell(spell);
        }
    }

    public void ShowMenu(ModelPiece modelToShow = null)
    {
        // With a null argument the selected piece is used, and that piece must itself be non-null
        // for the spell list access below.
        if (modelToShow == null)
        {
            modelToShow = gc.selectedModelPiece;
        }

        gc.tapSelfTimer = 0f;

        gameObject.SetActive(true);
        DrawSpells(modelToShow.spellList);

        gameObject.GetComponent<CanvasGroup>().alpha = 0f;
        LeanTween.cancel(this.gameObject);
        LeanTween.alphaCanvas(gameObject.GetComponent<CanvasGroup>(), 1f, 0.7f);
		Analytics.CustomEvent("OpenSpellBook");
    }

    public void HideMenu()
    {
        LeanTween.cancel(this.gameObject);
        LeanTween.alphaCanvas(gameObject.GetComponent<CanvasGroup>(), 0f, 0.7f).setEase(LeanTweenType.easeInOutSine).setOnComplete(()=>{
            gameObject.SetActive(false);
        });
    }
}
