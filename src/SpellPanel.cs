/*
 * Fills one spell card from a Spell: the name, range, school, line of sight and description texts,
 * the school image, the cooldown tilt, and which action buttons appear. The button handlers
 * forward the spell stored by the last DrawSpell to GameControl.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpellPanel : MonoBehaviour
{
    public Spell spell;

    public Text nameText;
    public Text rangeText;
    public Text magicSchoolText;
    public Text descriptionText;
    public Text lOSText;
    public Text frontArcText;
    public Image LOSImageOn;
    public Image LOSImageOff;
    public Image MagicSchoolImage;

    public GameObject castSpellButton;
    public GameObject castAttackSpellUsingPowerCrystalButton;
    public GameObject reduceCoolDownButton;

    private GameControl gc;

    // Use this for initialization
    void Start ()
    {
        gc = FindObjectOfType<GameControl>();
    }
	
	// Update is called once per frame
	void Update ()
    {
	}

    public void DrawSpell(Spell spellToDraw)
    {
        // DrawSpell is called straight after the panel is instantiated, before Start has had a
        // chance to run, so GameControl is looked up here as well.
        if (!gc)
        {
            gc = FindObjectOfType<GameControl>();
        }

        spell = spellToDraw;

		nameText.text = spell.spellName;

		rangeText.text = "Range: " + spell.spellRange.ToString();
		magicSchoolText.text = (spell.majorSpell ? "Major" : "Minor") + " " + spell.magicSchool.ToString() + " Spell";
        lOSText.text = spell.lineOfSightRequired == true ? "Line of Sight required" : "No Line of Sight required";
        frontArcText.text = string.Empty;
        descriptionText.text = spell.spellDescription;


        // Without a spell sprite the prefab's image is left as it is.
        if (spell.sprite)
        {
            MagicSchoolImage.sprite = spell.sprite;
        }

        LOSImageOn.gameObject.SetActive(spell.lineOfSightRequired == true);
        LOSImageOff.gameObject.SetActive(spell.lineOfSightRequired == false);

        // The cast button needs the owner to be waiting for orders and also allowed to cast this
        // spell this turn.
        castSpellButton.SetActive(spell.GetModel().IsWaitingOrder() && spell.GetModel().CanCastThisSpellThisTurn(spell));

        // A panel is rotated 90 degrees for a 1-round cooldown and 180 for 2 or more, unless the
        // spell's owner has Focus. The button gets the opposite rotation so it stays upright.
        if (spell.roundsToCooldown == 1 && !spell.GetModel().IsAffectedByFeat(FeatType.Focus))
        {
            transform.localRotation = Quaternion.Euler(0, 0, 90); 
            transform.localScale = Vector3.one * 0.7f;
            reduceCoolDownButton.transform.localRotation = Quaternion.Euler(0, 0, -90);
        }

        if (spell.roundsToCooldown >= 2 && !spell.GetModel().IsAffectedByFeat(FeatType.Focus))
        {
            transform.localRotation = Quaternion.Euler(0, 0, 180); 
            transform.localScale = Vector3.one * 0.7f;
            reduceCoolDownButton.transform.localRotation = Quaternion.Euler(0, 0, -180);
        }

        Item item = spell.GetModel().GetItemOfType(ItemType.EnergyCrystalPower3);

        if (!item)
        { 
            item = spell.GetModel().GetItemOfType(ItemType.EnergyCrystalPower2);
        }

        if (!item)
        {
            item = spell.GetModel().GetItemOfType(ItemType.EnergyCrystalPower1);
        }

        // Cooldown reduction offers the weakest crystal first: Power1, then Power2, then Power3.
        // For example, a model holding Power2 and Power3 is offered Power2.
        Item crystalToReduceCoolDown = spell.GetModel().GetItemOfType(ItemType.EnergyCrystalPower1);

        if (!crystalToReduceCoolDown)
        {
            crystalToReduceCoolDown = spell.GetModel().GetItemOfType(ItemType.EnergyCrystalPower2);
        }

        if (!crystalToReduceCoolDown)
        {
            crystalToReduceCoolDown = spell.GetModel().GetItemOfType(ItemType.EnergyCrystalPower3);
        }

        // The button appears only with a crystal in hand and a cooldown above zero.
        reduceCoolDownButton.SetActive(crystalToReduceCoolDown && spell.roundsToCooldown > 0);

        // The label is set only when the button is really visible in the active hierarchy.
        if (reduceCoolDownButton.activeInHierarchy && crystalToReduceCoolDown)
        {
            reduceCoolDownButton.transform.Find("Text").GetComponent<Text>().text = "Reduce Cooldown using " + crystalToReduceCoolDown.itemName;
        }

		castAttackSpellUsingPowerCrystalButton.SetActive(false);

        if (castAttackSpellUsingPowerCrystalButton.activeInHierarchy)
        {
            castAttackSpellUsingPowerCrystalButton.transform.Find("Text").GetComponent<Text>().text = "Cast Spell using " + item.itemName;
            castSpellButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(-64, castSpellButton.GetComponent<RectTransform>().anchoredPosition.y);
        }
    }

    /// <summary>
    /// These three handlers pass the currently drawn spell to the matching GameControl method.
    /// </summary>
    public void CastSpell()
    {
        gc.CastSpell(spell);
    }

    public void ReduceCoolDown()
    {
        gc.ReduceCoolDownOnSpell(spell);
    }

    public void CastAttackSpellUsingPowerCrystal()
    {
        gc.CastAttackSpellUsingPowerCrystal(spell);
    }
}
