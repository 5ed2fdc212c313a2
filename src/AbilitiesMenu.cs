/*
 * Fills a text panel with one piece's abilities and fades it in or out. ShowMenu uses the given
 * piece, or the game's selected piece when none is passed, writes each ability's name and
 * description, and fades the canvas group's alpha from 0 to 1 over 0.7 seconds. HideMenu fades to
 * 0 and deactivates the object when that fade completes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class AbilitiesMenu : MonoBehaviour
{

	public GameControl gc;
	public Text textField;

	void DrawAbilities(ModelPiece model)
	{
		textField.text = string.Empty;

		// The header is written only when the piece has abilities, so a piece with none shows empty
		// text.
		if (model.abilities.Count > 0)
		{
			textField.text = "Abilities:\n\n";
			foreach (GameObject abilityObject in model.abilities)
			{
				Ability ability = abilityObject.GetComponent<Ability>();
				textField.text = textField.text + ability.abilityName + " - " + ability.abilityDescription + "\n\n\n\n";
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
		DrawAbilities(modelToShow);

		gameObject.GetComponent<CanvasGroup>().alpha = 0;
		// Cancelling first stops a hide fade that is still running, whose completion callback
		// would otherwise deactivate the menu right after it was shown.
		LeanTween.cancel(gameObject);
		LeanTween.alphaCanvas(gameObject.GetComponent<CanvasGroup>(), 1, 0.7f);

		Analytics.CustomEvent("OpenAbilities");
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
