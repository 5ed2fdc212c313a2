/*
 * Runs the pre-game hero shop. It cycles through a list of hero models, loads each hero's items
 * and magic schools from PlayerPrefs, redraws the item and school buttons, and writes the edited
 * loadout back when the player moves on or closes the shop. The field model is the shared state:
 * ShowMenu and NextHero set it, RefreshModel, ToggleMagicSchool and ValidityCheck read or edit it,
 * and HideMenu saves and clears it. Saves from NextHero and HideMenu go through ValidityCheck, so
 * a hero whose magic school count breaks its rule blocks both switching and closing. Party gold
 * lives only in the PlayerPrefs key "PartyGold".
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HeroShop : MonoBehaviour
{
/// <summary>
/// Index into heroes of the hero on display; NextHero wraps it back into 0..heroes.Count-1 after
/// each advance.
/// </summary>
private int currentHero = 0;
public List<ModelPiece> heroes;
public GameControl gc;
public ModelInfo modelInfo;
public ModelPiece model;
public Text partyGoldText;
public ItemPanel itemPanel;
public List<Item> weapons;
public List<Item> armor;
public List<Item> nonListedItems;
public List<Spell> allHeroSpells;
public Transform weaponButtons;
public Transform armorButtons;
public Sprite emptyButtonSprite;
public Sprite itemOwnedSprite;
public Sprite itemNotOwnedSprite;
public Sprite spellEnabledSprite;
public Sprite spellDisabledSprite;
public Image fireButtonImage;
public Image waterButtonImage;
public Image airButtonImage;
public Image earthButtonImage;
public GameObject warningMessage;
public AudioClip audioBuyItem;
    // Use this for initialization
    void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	/// <summary>
	/// Saves the current hero, if any, and shows the next one, wrapping past the end to 0; every
	/// other hero object is deactivated so only one is visible. If the shown hero fails
	/// ValidityCheck, nothing is saved and the index does not move. With three heroes and
	/// currentHero 2, the increment gives 3, which equals Count and so becomes 0.
	/// </summary>
	public void NextHero()
	{
		if (model != null)
		{
			if(!ValidityCheck())
			{
				return;
			}
			// Saving before the index moves keeps the leaving hero's edits, because
			// LoadStartingSettings rebuilds the next hero's lists from PlayerPrefs.
			SaveFinalSettings(model);
		}
        currentHero++;
        if (currentHero == heroes.Count)
            currentHero = 0;
        for (int i = 0; i < heroes.Count; i++)
        {
            heroes[i].gameObject.SetActive(i == currentHero);
        }
        model = heroes[currentHero];
        LoadStartingSettings(model);
        RefreshModel();
	}


	/// <summary>
	/// Reads the stored total, adds to it, writes it back and returns the new value; a missing key
	/// reads as 0.
	/// </summary>
	public int AddPartyGold(int amount)
    {
        int partyGold = GetPartyGold();
        partyGold += amount;
        PlayerPrefs.SetInt("PartyGold", partyGold);
        return partyGold;
    }
    public int RemovePartyGold(int amount)
    {
        int partyGold = GetPartyGold();
        partyGold -= amount;

        // Spending more than is held leaves 0 rather than a negative total, e.g. 30 minus 50
        // stores 0.
        if (partyGold < 0)
            partyGold = 0;
        
        PlayerPrefs.SetInt("PartyGold", partyGold);      
        return partyGold;
    }
    public int GetPartyGold()
    {
        return PlayerPrefs.GetInt("PartyGold");
    }


	public void RefreshModel()
	{
		// Keeps the item already on the panel; with none yet, the first weapon is shown, so
		// weapons must not be empty here.
		if(itemPanel.currentItem)
		{
			itemPanel.DrawItem(itemPanel.currentItem);
		} else
		{
			itemPanel.DrawItem(weapons[0]);
		}
		modelInfo.DrawModelInfo(model);
		partyGoldText.text = "Party Gold: " + GetPartyGold();

		

		// Button i shows weapons[i]: child 0 holds the item icon and child 1 the owned marker.
		// Buttons past the end of the list get the empty icon and the not-owned marker.
		for(int i = 0; i < weaponButtons.childCount; i++)
		{
			if(i >= weapons.Count)
			{
				weaponButtons.GetChild(i).GetChild(0).GetComponent<Image>().sprite = emptyButtonSprite;
				weaponButtons.GetChild(i).GetChild(1).GetComponent<Image>().sprite = itemNotOwnedSprite;
				continue;
			}
			weaponButtons.GetChild(i).GetChild(0).GetComponent<Image>().sprite = weapons[i].sprite;
			// Ownership is matched by the item's GameObject, the same objects LoadStartingSettings
			// puts into startingItems.
			weaponButtons.GetChild(i).GetChild(1).GetComponent<Image>().sprite = model.startingItems.Contains(weapons[i].gameObject) ? itemOwnedSprite : itemNotOwnedSprite ;
		}

		for(int i = 0; i < armorButtons.childCount; i++)
		{
			if(i >= armor.Count)
			{
				armorButtons.GetChild(i).GetChild(0).GetComponent<Image>().sprite = emptyButtonSprite;
				armorButtons.GetChild(i).GetChild(1).GetComponent<Image>().sprite = itemNotOwnedSprite;
				continue;
			}
			armorButtons.GetChild(i).GetChild(0).GetComponent<Image>().sprite = armor[i].sprite;
			armorButtons.GetChild(i).GetChild(1).GetComponent<Image>().sprite = model.startingItems.Contains(armor[i].gameObject) ? itemOwnedSprite : itemNotOwnedSprite ;
		}
        // Each school button reflects only whether the current hero's list holds that school.
        airButtonImage.sprite = model.magicSchools.Contains(MagicSchool.Air) ? spellEnabledSprite : spellDisabledSprite;
        earthButtonImage.sprite = model.magicSchools.Contains(MagicSchool.Earth) ? spellEnabledSprite : spellDisabledSprite;
        fireButtonImage.sprite = model.magicSchools.Contains(MagicSchool.Fire) ? spellEnabledSprite : spellDisabledSprite;
        waterButtonImage.sprite = model.magicSchools.Contains(MagicSchool.Water) ? spellEnabledSprite : spellDisabledSprite;
        
	}

	
	public void ShowMenu()
    {
        gc.gameState = GameState.Setup;
        // Setting -1 makes NextHero land on hero 0; a hero still shown (none once HideMenu has
        // closed the shop) is validated and saved first.
        currentHero = -1;
        NextHero();
        // The hero's parent object is switched back on because HideMenu turns it off.
        model.transform.parent.gameObject.SetActive(true);
        gc.tapSelfTimer = 0.0f;		
        gameObject.SetActive(true);
		// Starting from alpha 0 and cancelling running tweens gives a clean 0.7 second fade-in,
		// and stops a pending HideMenu fade-out from deactivating the shop after it reopens.
		gameObject.GetComponent<CanvasGroup>().alpha = 0;

		LeanTween.cancel(gameObject);
		LeanTween.alphaCanvas(gameObject.GetComponent<CanvasGroup>(), 1, 0.7f);
        UnityEngine.Analytics.Analytics.CustomEvent("VisitShop");
	}

public void ShowWarningText(string text)
{
	warningMessage.SetActive(true);
	warningMessage.GetComponentInChildren<Text>().text = text;
	// Cancelling first stops an earlier warning's pending fade-out from hiding this one. The
	// message then fades in over 0.7 seconds, stays three seconds, fades out and is deactivated.
	LeanTween.cancel(warningMessage);
	LeanTween.alphaCanvas(warningMessage.GetComponent<CanvasGroup>(), 1, 0.7f);
	LeanTween.alphaCanvas(warningMessage.GetComponent<CanvasGroup>(), 0, 0.7f).setDelay(3.0f).setEase(LeanTweenType.easeInOutSine).setOnComplete(()=>
	{
		warningMessage.SetActive(false);
	});
}
    /// <summary>
    /// Returns false and shows a warning when an Elf lacks exactly one school or a Wizard lacks
    /// exactly three; any other hero type passes. NextHero and HideMenu call it before saving.
    /// </summary>
    public bool ValidityCheck()
    {
        // show warning message

        if(model is Elf && model.magicSchools.Count != 1)
        {
			ShowWarningText("Elf must have only one school of magic selected");
			return false;
        }
        if(model is Wizard && model.magicSchools.Count != 3)
        {
			ShowWarningText("Wizard must have 3 schools of magic selected");
			return false;
        }
        return true;
    }
	public void HideMenu()
	{
        // An invalid hero keeps the shop open with the warning shown.
        if(ValidityCheck())
        {
		    if(model)
		    {
			    SaveFinalSettings(model);
			    model.gameObject.SetActive(false);
			    model.transform.parent.gameObject.SetActive(false);
			    // Clearing model tells the next ShowMenu, through NextHero, that there is no hero
			    // to validate or save.
			    model = null;
		    }
		    LeanTween.alphaCanvas(gameObject.GetComponent<CanvasGroup>(), 0, 0.7f).setEase(LeanTweenType.easeInOutSine).setOnComplete(()=>
		    {
			    gameObject.SetActive(false);
		    });
        }
	}

	/// <summary>
	/// Buttons past the end of weapons show the empty icon, so presses on them are ignored.
	/// </summary>
	public void SelectWeapon(int numberInt)
	{
		if(numberInt < weapons.Count)
		{
			itemPanel.DrawItem(weapons[numberInt]);
		}
	}

		public void SelectArmor(int numberInt)
	{
		if(numberInt < armor.Count)
		{
			itemPanel.DrawItem(armor[numberInt]);
		}
	}

    /// <summary>
    /// Only Elf and Wizard heroes can change schools. For them the string must match a MagicSchool
    /// name exactly, e.g. "Fire", and it flips that school on or off; unmatched strings do nothing.
    /// The count rules are not enforced here, only when ValidityCheck runs on switching or closing.
    /// </summary>
    public void ToggleMagicSchool(string school)
    {
        if (model is Elf || model is Wizard)
        {
            if(school == MagicSchool.Air.ToString())
            {
                Debug.Log("Air hit");
                if(model.magicSchools.Contains(MagicSchool.Air))
                {
                    model.magicSchools.Remove(MagicSchool.Air);
                } else
                {
                    model.magicSchools.Add(MagicSchool.Air);
                }
                RefreshModel();
            } else if(school == MagicSchool.Water.ToString())
            {
                Debug.Log("Water hit");
                if(model.magicSchools.Contains(MagicSchool.Water))
                {
                    model.magicSchools.Remove(MagicSchool.Water);
                } else
                {
                    model.magicSchools.Add(MagicSchool.Water);
                }
                RefreshModel();
            } else if(school == MagicSchool.Fire.ToString())
            {
                Debug.Log("Fire hit");
                if(model.magicSchools.Contains(MagicSchool.Fire))
                {
                    model.magicSchools.Remove(MagicSchool.Fire);
                } else
                {
                    model.magicSchools.Add(MagicSchool.Fire);
                }
                RefreshModel();
            } else if(school == MagicSchool.Earth.ToString())
            {
                Debug.Log("Earth hit");
                if(model.magicSchools.Contains(MagicSchool.Earth))
                {
                    model.magicSchools.Remove(MagicSchool.Earth);
                } else
                {
                    model.magicSchools.Add(MagicSchool.Earth);
                }
                RefreshModel();
            }
        }
    }

	/// <summary>
	/// Rebuilds the hero's lists from PlayerPrefs, keyed by the hero's modelInternalName joined to
	/// an item type or school name. A stored count of 2 for a weapon adds that weapon's GameObject
	/// twice; a missing key reads 0 and adds nothing.
	/// </summary>
	public void LoadStartingSettings(ModelPiece hero)
	{
        // items
        hero.startingItems.Clear();
		foreach(Item item in weapons)
		{
			int numberOfThisWeapon = PlayerPrefs.GetInt(hero.modelInternalName + item.itemType.ToString());
			if(numberOfThisWeapon > 0)
			{
				for(int i = 0; i < numberOfThisWeapon; i++)
				{
					hero.startingItems.Add(item.gameObject);
				}
			}
		}
		foreach(Item item in armor)
		{
			int numberOfThisWeapon = PlayerPrefs.GetInt(hero.modelInternalName + item.itemType.ToString());
			if(numberOfThisWeapon > 0)
			{
				for(int i = 0; i < numberOfThisWeapon; i++)
				{
					hero.startingItems.Add(item.gameObject);
				}
			}
		}
		foreach(Item item in nonListedItems)
		{
			int numberOfThisWeapon = PlayerPrefs.GetInt(hero.modelInternalName + item.itemType.ToString());
			if(numberOfThisWeapon > 0)
			{
				for(int i = 0; i < numberOfThisWeapon; i++)
				{
					hero.startingItems.Add(item.gameObject);
				}
			}
		}

        // spells
        hero.magicSchools.Clear();
        foreach(MagicSchool school in System.Enum.GetValues(typeof(MagicSchool)))
        {
            // A school counts as chosen only when its stored value is exactly 1, the value
            // SaveFinalSettings writes.
            if(PlayerPrefs.GetInt(hero.modelInternalName + school.ToString()) == 1)
            {
                hero.magicSchools.Add(school);
            }
        }
	}
	/// <summary>
	/// Writes the counterpart of LoadStartingSettings under the same keys: for every listed item
	/// type, the number of startingItems entries with that type. Types the hero lacks get 0, so
	/// removed items are overwritten rather than left behind. Each startingItems object needs an
	/// Item component for the type lookup.
	/// </summary>
	public void SaveFinalSettings(ModelPiece hero)
	{
		foreach(Item weapon in weapons)
		{
			int numberOfThisWeapon = 0;
			foreach(GameObject item in hero.startingItems)
			{
				if(weapon.itemType == item.GetComponent<Item>().itemType)
				{	
					numberOfThisWeapon++;
				}
			}
			PlayerPrefs.SetInt(hero.modelInternalName + weapon.itemType.ToString(), numberOfThisWeapon);
		}
		foreach(Item item in armor)
		{
			int numberOfThisWeapon = 0;
			foreach(GameObject weapon in hero.startingItems)
			{
				if(item.itemType == weapon.GetComponent<Item>().itemType)
				{	
					numberOfThisWeapon++;
				}
			}
			PlayerPrefs.SetInt(hero.modelInternalName + item.itemType.ToString(), numberOfThisWeapon);
		}
		foreach(Item item in nonListedItems)
		{
			int numberOfThisWeapon = 0;
			foreach(GameObject weapon in hero.startingItems)
			{
				if(item.itemType == weapon.GetComponent<Item>().itemType)
				{	
					numberOfThisWeapon++;
				}
			}
			PlayerPrefs.SetInt(hero.modelInternalName + item.itemType.ToString(), numberOfThisWeapon);
		}
        // spells
        foreach(MagicSchool school in System.Enum.GetValues(typeof(MagicSchool)))
        {
            // Every school is written as 1 or 0, so deselected schools are cleared too.
            PlayerPrefs.SetInt(hero.modelInternalName + school.ToString(), hero.magicSchools.Contains(school) ? 1 : 0 ); 
        }
	}
	/// <summary>
	/// Stores the same per-type counts as SaveFinalSettings but counts the hero's currentItems, so
	/// the items held now become the starting items that LoadStartingSettings reads next. Magic
	/// schools are not written.
	/// </summary>
	public void SaveFinalAdventureItems(ModelPiece hero)
	{
		foreach(Item weapon in weapons)
		{
			int numberOfThisWeapon = 0;
			foreach(Item item in hero.currentItems)
			{
				if(weapon.itemType == item.itemType)
				{	
					numberOfThisWeapon++;
				}
			}
			PlayerPrefs.SetInt(hero.modelInternalName + weapon.itemType.ToString(), numberOfThisWeapon);
		}
		foreach(Item item in armor)
		{
			int numberOfThisWeapon = 0;
			foreach(Item weapon in hero.currentItems)
			{
				if(item.itemType == weapon.itemType)
				{	
					numberOfThisWeapon++;
				}
			}
			PlayerPrefs.SetInt(hero.modelInternalName + item.itemType.ToString(), numberOfThisWeapon);
		}
		foreach(Item item in nonListedItems)
		{
			int numberOfThisWeapon = 0;
			foreach(Item weapon in hero.currentItems)
			{
				if(item.itemType == weapon.itemType)
				{	
					numberOfThisWeapon++;
				}
			}
			PlayerPrefs.SetInt(hero.modelInternalName + item.itemType.ToString(), numberOfThisWeapon);
		}
	}
}
