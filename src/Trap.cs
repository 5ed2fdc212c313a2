/*
 * Models a hidden trap piece. TrapHero reveals it, bounces the model into view and applies one hit
 * to the hero. The result of that hit is passed to GameControl, and then the trap piece is
 * removed. Any Trap item the piece holds is used on the hero first.
 */
using UnityEngine;
using UnityEngine.UI;

public class Trap : ModelPiece
{
    public GameObject hiddenTrap;

    public void RevealTrap()
    {
        // The hidden flag keeps repeated calls from activating the model again.
        if (hidden)
        {
            hiddenTrap.SetActive(true);
            hidden = false;
        }
    }

    public void TrapHero(Hero hero)
    {
        // Looks up GameControl when no reference is set, because gc is used below for sound,
        // logging and combat.
        if (!gc)
        {
            gc = FindObjectOfType<GameControl>();
        }

        Item itemTrap = GetItemOfType(ItemType.Trap);
        if (itemTrap) { itemTrap.UseItem(hero); }

        RevealTrap();
        LeanTween.moveLocalY(hiddenTrap, 0.256f, 1f).setEase(LeanTweenType.easeOutBounce);
        gc.PlayClip(audioHurt);
        gc.overlayMenu.AddGameLogText(hero.modelName + " sprung a trap! Suffer 1 Hit.");
        // The hero's wound result decides what GameControl does next, such as handling a destroyed
        // hero.
        gc.ProcessCombatEffect(hero.AddWounds(1), hero);

        RemovePiece(3);
    }
}
