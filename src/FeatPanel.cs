/*
 * One feat card in the feats list. DrawFeat fills in the name, image and description, and shows
 * the use button only when the owning model is waiting for orders and CanUseFeatNow allows it.
 * PerformFeat passes the stored feat to GameControl.ActivateFeat.
 */
using UnityEngine;
using UnityEngine.UI;

public class FeatPanel : MonoBehaviour
{

	public Text itemNameText;
	public Image itemImage;
	public Text itemDescriptionText;
	public GameObject useItemButton;

	public Feat currentFeat;

	void Start()
	{

	}

	void Update()
	{

	}

	public void DrawFeat(Feat feat)
	{
		itemNameText.text = feat.featName;
		itemImage.sprite = feat.sprite;
		// Literal backslash-n sequences in the description become real line breaks.
		itemDescriptionText.text = feat.featDescription.Replace("\\n", "\n");

		currentFeat = feat;

		useItemButton.SetActive(feat.GetModel().IsWaitingOrder() && feat.CanUseFeatNow());
	}

	public void PerformFeat()
	{
		FindObjectOfType<GameControl>().ActivateFeat(currentFeat);
	}

}
