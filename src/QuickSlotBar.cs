/*
 * Fills a ten-button bar with what the current model can use now: feats first, then spells, then
 * usable items other than armour and weapons. Each slot shows its entry's sprite, and leftover
 * slots show the empty sprite. Update clears the bar when gc.disableInteractions turns true and
 * refills it for the last model when it turns false. Tapping slot n passes entry n to gc's feat,
 * spell or item handler, but only while the model waits for orders.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuickSlotBar : MonoBehaviour
{
    private List<object> quickSlotBarItems;
    private ModelPiece currentModel;
    public Sprite emptySprite;
    public GameControl gc;
    /// <summary>
    /// Last frame's value of gc.disableInteractions, so Update acts only on changes.
    /// </summary>
    private bool previousDisabledInteractions;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (gc.disableInteractions && !previousDisabledInteractions)
        {
            ClearQuickSlotBarItems();
        }
        else if (!gc.disableInteractions && previousDisabledInteractions)
        {
            // Relies on PopulateQuickSlotBarItems having set currentModel before interactions are
            // re-enabled.
            PopulateQuickSlotBarItems(currentModel);
        }
        previousDisabledInteractions = gc.disableInteractions;
    }

    public void ClearQuickSlotBarItems()
    {
        if (quickSlotBarItems == null)
        {
            quickSlotBarItems = new List<object>();
        }
        else
        {
            quickSlotBarItems.Clear();
        }
        // The bar's first ten children must each carry a Button and an Image.
        for (int i = 0; i < 10; i++)
        {
            Button qsbButton = transform.GetChild(i).GetComponent<Button>();
            qsbButton.GetComponent<Image>().sprite = emptySprite;
        }
    }

    public void PopulateQuickSlotBarItems(ModelPiece model)
    {
        if (quickSlotBarItems == null)
        {
            quickSlotBarItems = new List<object>();
        }
        else
        {
            quickSlotBarItems.Clear();
        }
        currentModel = model;
        foreach (Feat f in model.feats)
        {
            if (f.CanUseFeatNow())
            {
                quickSlotBarItems.Add(f);
            }
        }
        foreach (Spell s in model.spellList)
        {
            if (model.CanCastThisSpellThisTurn(s))
            {
                quickSlotBarItems.Add(s);
            }
        }
        foreach (Item i in model.currentItems)
        {
            if (i.CanBeUsedNow() && i.itemSubType != ItemSubType.Armour && i.itemSubType != ItemSubType.Weapon)
            {
                quickSlotBarItems.Add(i);
            }
        }
        // Entries past the tenth stay in the list but get no button; with 12 entries, slots 0 to 9
        // show the first ten.
        for (int i = 0; i < 10; i++)
        {
            Button qsbButton = transform.GetChild(i).GetComponent<Button>();
            if (quickSlotBarItems.Count > i)
            {
                if (quickSlotBarItems[i] is Feat)
                {
                    qsbButton.GetComponent<Image>().sprite = ((Feat)quickSlotBarItems[i]).sprite;
                }
                if (quickSlotBarItems[i] is Spell)
                {
                    qsbButton.GetComponent<Image>().sprite = ((Spell)quickSlotBarItems[i]).sprite;
                }
                if (quickSlotBarItems[i] is Item)
                {
                    qsbButton.GetComponent<Image>().sprite = ((Item)quickSlotBarItems[i]).sprite;
                }
            }
            else
            {
                qsbButton.GetComponent<Image>().sprite = emptySprite;
            }
        }
    }

    public void QuickSlotTap(int slotNumber)
    {
        // Taps on slots past the end of the list are ignored.
        if (currentModel.IsWaitingOrder() && quickSlotBarItems.Count > slotNumber)
        {
            Debug.Log("quick slot tapped: " + slotNumber);
            if (quickSlotBarItems[slotNumber] is Feat)
            {
                gc.ActivateFeat((Feat)quickSlotBarItems[slotNumber]);
            }
            if (quickSlotBarItems[slotNumber] is Spell)
            {
                gc.CastSpell((Spell)quickSlotBarItems[slotNumber]);
            }
            if (quickSlotBarItems[slotNumber] is Item)
            {
                gc.UseItem((Item)quickSlotBarItems[slotNumber]);
            }
        }
    }
}
