using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Card for one item, in the inventory and in the hero shop. A held item can be used from it, and a
/// shop item bought.
/// </summary>
public class ItemPanel : MonoBehaviour
{

	public Text itemNameText;
	public Image itemImage;
	public Text itemDescriptionText;
	public GameObject useItemButton;
	public GameObject buyItemButton;

	public Item currentItem;

	public void DrawItem(Item item)
	{
		itemNameText.text = item.itemName;
		itemImage.sprite = item.sprite;
		// Descriptions hold a literal backslash-n, which is turned into a real line break here.
		itemDescriptionText.text = item.description.Replace("\\n", "\n");

		currentItem = item;

		// A shop item is a prefab that no piece holds. A held item can be used while its holder
		// waits for an order and the item can be used right now.
		ModelPiece holder = item.GetModel();
		useItemButton.SetActive(holder != null && holder.IsWaitingOrder() && item.CanBeUsedNow());
		buyItemButton.SetActive(holder == null);
	}

	public void UseItem()
	{
		FindObjectOfType<GameControl>().UseItem(currentItem);
	}

	/// <summary>
	/// Pays the item's gold cost from party gold and adds the item to the shown hero's starting items.
	/// </summary>
	public void BuyItem()
	{
		HeroShop heroShop = FindObjectOfType<GameControl>().heroShop;
		if (heroShop.GetPartyGold() >= currentItem.goldCost)
		{
			heroShop.RemovePartyGold(currentItem.goldCost);
			heroShop.model.startingItems.Add(currentItem.gameObject);
			heroShop.gc.PlayClip(heroShop.audioBuyItem);
			heroShop.RefreshModel();
		}
		else
		{
			heroShop.ShowWarningText("Not enough Party Gold to buy " + currentItem.itemName);
		}
	}

}
