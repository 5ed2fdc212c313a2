/*
 * Fades in a panel listing the spells, items and feats in effect on a model, which defaults to
 * gc.selectedModelPiece, and fades the panel out on hide. ShowMenu resets gc.tapSelfTimer,
 * rebuilds the text and sends an analytics event named OpenEffects.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class EffectsMenu : MonoBehaviour
{

	public GameControl gc;
	public Text textField;

	void Start()
	{

	}

	void Update()
	{

	}

	void DrawEffects(ModelPiece model)
	{
		// The text is cleared first, so a model with no effects shows an empty panel; each
		// non-empty group then appends a heading and one entry per effect.
		textField.text = string.Empty;

		if (model.spellsInEffect.Count > 0)
		{
			textField.text = "Spell Effects:\n\n";
			foreach (Spell sp in model.spellsInEffect)
			{
				textField.text = textField.text + sp.spellName + " - " + sp.spellDescription + "\n\n\n\n";
			}
		}

		if (model.itemsInEffect.Count > 0)
		{
			textField.text = textField.text + "Item Effects:\n\n";
			foreach (Item i in model.itemsInEffect)
			{
				textField.text = textField.text + i.itemName + " - " + i.description + "\n\n\n\n";
			}
		}

		if (model.featsInEffect.Count > 0)
		{
			textField.text = textField.text + "Feat Effects:\n\n";
			foreach (Feat f in model.featsInEffect)
			{
				textField.text = textField.text + f.featName + " - " + f.featDescription + "\n\n\n\n";
			}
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
		DrawEffects(modelToShow);

		gameObject.GetComponent<CanvasGroup>().alpha = 0;
		// Cancelling first stops a hide that is still fading from deactivating the panel after
		// this show.
		LeanTween.cancel(gameObject);
		LeanTween.alphaCanvas(gameObject.GetComponent<CanvasGroup>(), 1, 0.7f);

		Analytics.CustomEvent("OpenEffects");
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
