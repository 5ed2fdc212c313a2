/*
 * Drives the in-game overlay from the state held in gc. Each frame it shows one counter per hero
 * during the hero turn and places a ring of action buttons around the selected model on the
 * canvas, fading them in and out by gc.tapSelfTimer. The fight methods spawn dice that tumble onto
 * the rolled faces, then schedule hit or miss banners, animations and sounds one second apart per
 * die, all from the same 3-second offset used for each die's PopOff. Prompt and info-log panels
 * slide with LeanTween, and the game log text is kept bounded.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class OverlayMenu : MonoBehaviour
{
    /// <summary>
    /// Nothing in this class looks gc up, so it must be assigned before the first Update. Every
    /// method and delayed callback here reads its heroes, stages and selected or defending pieces
    /// at the moment it runs.
    /// </summary>
    public GameControl gc;
    public GameObject attackDicePrefab;
    public GameObject defenceDicePrefab;
    public GameObject confirmButton;
    public GameObject missImage;
    public GameObject hitImage;
    public GameObject promptBG;
    public Text promptText;
    public Text gameLogText;
    public GameObject infoLog;
    /// <summary>
    /// Flipped by ToggleInfoLogTab after each slide, so its starting value must match where the
    /// panel first sits, or the first toggle moves it the wrong way.
    /// </summary>
    public bool infoLogHidden;
    public GameObject infoLogExpandImage;
    public GameObject infoLogHideImage;
    /// <summary>
    /// The four counters stand for hero indexes 0 to 3, matched against gc.currentHero; heroes past
    /// the fourth get no counter.
    /// </summary>
    public Image heroCounter1;
    public Image heroCounter2;
    public Image heroCounter3;
    public Image heroCounter4;
    public GameObject rotateLeftButton;
    public GameObject rotateRightButton;
    public GameObject spellBookButton;
    public GameObject shootButton;
    public GameObject inventoryButton;
    public GameObject featsButton;
    public Text adventureNameText;
    public QuickSlotBar quickSlotBar;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // A counter shows only during the hero turn and only if that many heroes exist. For
        // example, with 3 heroes counters 1 to 3 are active and counter 4 is hidden.
        heroCounter1.gameObject.SetActive(gc.heroes.Count >= 1 && gc.gameState == GameState.HeroTurn);
        heroCounter2.gameObject.SetActive(gc.heroes.Count >= 2 && gc.gameState == GameState.HeroTurn);
        heroCounter3.gameObject.SetActive(gc.heroes.Count >= 3 && gc.gameState == GameState.HeroTurn);
        heroCounter4.gameObject.SetActive(gc.heroes.Count >= 4 && gc.gameState == GameState.HeroTurn);

        // The counter of the hero whose turn it is turns white and the others grey; outside the
        // hero turn all are grey.
        heroCounter1.color = gc.currentHero == 0 && gc.gameState == GameState.HeroTurn ? Color.white : Color.gray;
        heroCounter2.color = gc.currentHero == 1  && gc.gameState == GameState.HeroTurn ? Color.white : Color.gray;
        heroCounter3.color = gc.currentHero == 2  && gc.gameState == GameState.HeroTurn ? Color.white : Color.gray;
        heroCounter4.color = gc.currentHero == 3  && gc.gameState == GameState.HeroTurn ? Color.white : Color.gray;

        // Each button needs interactions enabled, a selected piece, something that button can act
        // on, and a running tapSelfTimer. The null check comes first, so with no selection the
        // member calls are never reached.
        rotateLeftButton.SetActive(!gc.disableInteractions && gc.selectedModelPiece != null && gc.selectedModelPiece.CanRotate() && gc.tapSelfTimer > 0f);
        rotateRightButton.SetActive(!gc.disableInteractions && gc.selectedModelPiece != null && gc.selectedModelPiece.CanRotate() && gc.tapSelfTimer > 0f);
        spellBookButton.SetActive(!gc.disableInteractions && gc.selectedModelPiece != null && gc.selectedModelPiece.spellList.Count > 0 && gc.tapSelfTimer > 0f);
        shootButton.SetActive(!gc.disableInteractions && gc.selectedModelPiece != null && gc.selectedModelPiece.CanShootThisTurn() && gc.tapSelfTimer > 0f);
        inventoryButton.SetActive(!gc.disableInteractions && gc.selectedModelPiece != null && gc.selectedModelPiece.currentItems.Count > 0 && gc.tapSelfTimer > 0f);
        featsButton.SetActive(!gc.disableInteractions && gc.selectedModelPiece != null && gc.selectedModelPiece.feats.Count > 0 && gc.tapSelfTimer > 0f);


        // Positions and fades run only while the timer is above zero; otherwise the buttons were
        // already deactivated above and keep their last placement.
        if (gc.tapSelfTimer > 0f && gc.selectedModelPiece)
        {
            // WorldToViewportPoint gives 0 to 1 across the screen; scaling by the canvas size and
            // subtracting half of it makes the point relative to the canvas centre. For example,
            // on an 800 by 600 canvas a viewport point (0.75, 0.5) becomes (200, 0).
            RectTransform canvasRectTransform = GetComponentInParent<Canvas>().GetComponent<RectTransform>();
            Vector2 viewportPosition = Camera.main.WorldToViewportPoint(gc.selectedModelPiece.transform.position);
            Vector2 selectedModelCenter = new Vector2(viewportPosition.x * canvasRectTransform.sizeDelta.x - (canvasRectTransform.sizeDelta.x * 0.5f),
                                                      viewportPosition.y * canvasRectTransform.sizeDelta.y - (canvasRectTransform.sizeDelta.y * 0.5f));
            rotateLeftButton.GetComponent<RectTransform>().anchoredPosition = selectedModelCenter + Vector2.right * -50f;
            rotateRightButton.GetComponent<RectTransform>().anchoredPosition = selectedModelCenter + Vector2.right * 50f;

            float yDiff = 30f;
            // The lower buttons stack downward 30 units apart, and each drops one more step for
            // every active button above it, so hidden ones leave no gap. For example, with the
            // spell book hidden and shoot active, shoot sits at -30 and inventory at -60.
            spellBookButton.GetComponent<RectTransform>().anchoredPosition = selectedModelCenter + Vector2.down * yDiff;
            shootButton.GetComponent<RectTransform>().anchoredPosition = selectedModelCenter + Vector2.down * yDiff + Vector2.down * (spellBookButton.activeInHierarchy ? yDiff : 0f);
            inventoryButton.GetComponent<RectTransform>().anchoredPosition = selectedModelCenter + Vector2.down * yDiff + Vector2.down * (spellBookButton.activeInHierarchy ? yDiff : 0f) + Vector2.down * (shootButton.activeInHierarchy ? yDiff : 0f);
            featsButton.GetComponent<RectTransform>().anchoredPosition = selectedModelCenter + Vector2.down * yDiff + Vector2.down * (spellBookButton.activeInHierarchy ? yDiff : 0f) + Vector2.down * (shootButton.activeInHierarchy ? yDiff : 0f) + Vector2.down * (inventoryButton.activeInHierarchy ? yDiff : 0f);

            // Above 0.7 seconds, any fully transparent button fades in over 0.7 seconds. Otherwise
            // any fully opaque button fades out over the timer's current value. Testing for
            // exactly 0 or 1 starts each tween once, not again on every frame while alpha is in
            // between.
            if (gc.tapSelfTimer > 0.7f)
            {
                if (rotateLeftButton.GetComponent<CanvasGroup>().alpha == 0f)
                {
                    LeanTween.alphaCanvas(rotateLeftButton.GetComponent<CanvasGroup>(), 1f, 0.7f);
                }
                if (rotateRightButton.GetComponent<CanvasGroup>().alpha == 0f)
                {
                    LeanTween.alphaCanvas(rotateRightButton.GetComponent<CanvasGroup>(), 1f, 0.7f);
                }
                if (spellBookButton.GetComponent<CanvasGroup>().alpha == 0f)
                {
                    LeanTween.alphaCanvas(spellBookButton.GetComponent<CanvasGroup>(), 1f, 0.7f);
                }
                if (shootButton.GetComponent<CanvasGroup>().alpha == 0f)
                {
                    LeanTween.alphaCanvas(shootButton.GetComponent<CanvasGroup>(), 1f, 0.7f);
                }
                if (inventoryButton.GetComponent<CanvasGroup>().alpha == 0f)
                {
                    LeanTween.alphaCanvas(inventoryButton.GetComponent<CanvasGroup>(), 1f, 0.7f);
                }
                if (featsButton.GetComponent<CanvasGroup>().alpha == 0f)
                {
                    LeanTween.alphaCanvas(featsButton.GetComponent<CanvasGroup>(), 1f, 0.7f);
                }
            }
            else
            {
                if (rotateLeftButton.GetComponent<CanvasGroup>().alpha == 1f)
                {
                    LeanTween.alphaCanvas(rotateLeftButton.GetComponent<CanvasGroup>(), 0f, gc.tapSelfTimer);
                }
                if (rotateRightButton.GetComponent<CanvasGroup>().alpha == 1f)
                {
                    LeanTween.alphaCanvas(rotateRightButton.GetComponent<CanvasGroup>(), 0f, gc.tapSelfTimer);
                }
                if (spellBookButton.GetComponent<CanvasGroup>().alpha == 1f)
                {
                    LeanTween.alphaCanvas(spellBookButton.GetComponent<CanvasGroup>(), 0f, gc.tapSelfTimer);
                }
                if (shootButton.GetComponent<CanvasGroup>().alpha == 1f)
                {
                    LeanTween.alphaCanvas(shootButton.GetComponent<CanvasGroup>(), 0f, gc.tapSelfTimer);
                }
                if (inventoryButton.GetComponent<CanvasGroup>().alpha == 1f)
                {
                    LeanTween.alphaCanvas(inventoryButton.GetComponent<CanvasGroup>(), 0f, gc.tapSelfTimer);
                }
                if (featsButton.GetComponent<CanvasGroup>().alpha == 1f)
                {
                    LeanTween.alphaCanvas(featsButton.GetComponent<CanvasGroup>(), 0f, gc.tapSelfTimer);
                }
            }
        }
    }

    /// <summary>
    /// Needs a selected piece; the button that calls this is only active when there is one. Setting
    /// tapSelfTimer to 3, above 0.7, keeps the buttons in their fade-in branch.
    /// </summary>
    public void RotateLeft()
    {
        gc.selectedModelPiece.RotateLeft();
        gc.SelectModel(gc.selectedModelPiece);
        AddGameLogText(gc.selectedModelPiece.modelName + " changes direction to face " + gc.selectedModelPiece.facingDirection);
        gc.tapSelfTimer = 3f;
    }

    /// <summary>
    /// Same steps as RotateLeft, turning the other way.
    /// </summary>
    public void RotateRight()
    {
        gc.selectedModelPiece.RotateRight();
        gc.SelectModel(gc.selectedModelPiece);
        AddGameLogText(gc.selectedModelPiece.modelName + " changes direction to face " + gc.selectedModelPiece.facingDirection);
        gc.tapSelfTimer = 3f;
    }

    /// <summary>
    /// Spawns one attack die per roll at (-290, 0) and moves it into a row at y -80 starting at x
    /// -120, 60 units apart, so die 2 lands at x 0. Die i calls PopOff after 3 + i seconds, the
    /// same slot in which ShowHitsMisses plays result i.
    /// </summary>
    public void RollAttackDice(List<int> diceRolls)
    {
        string rolls = string.Empty;
        for (int i = 0; i < diceRolls.Count; i++)
        {
            GameObject dice = Instantiate(attackDicePrefab, transform);
            dice.transform.localPosition = new Vector3(-290f, 0f, -20f);
            Vector3 movePosition = new Vector3(-120f + i * 60f, -80f, -20f);
            // A random time per die makes the dice land at slightly different moments.
            float moveTime = Random.Range(0.5f, 0.75f);
            LeanTween.moveLocal(dice, movePosition, moveTime);
            LeanTween.rotateAroundLocal(dice, Vector3.right, Random.Range(360f, 720f), moveTime / 2f);
            // The spin takes the first half of the move, and the delay starts the turn to the
            // rolled face when the spin ends.
            LeanTween.rotateLocal(dice, ForceDiceSide(diceRolls[i]), moveTime / 2f).setDelay(moveTime / 2f);
            // The die is declared inside the loop, so each callback pops off its own die. Skips
            // dice already destroyed before the delay ends, for example by CleanUpFight.
            LeanTween.delayedCall(3f + i, () =>
            {
                if (dice)
                {
                    dice.GetComponent<DiceControl>().PopOff();
                }
            });
            rolls += diceRolls[i] + " ";
        }
        // The selected piece's name is read before the stage check, so a selected piece is needed
        // even while casting.
        string player = gc.selectedModelPiece.modelName;
        if (gc.gameStage == GameStage.Casting)
        {
            player = gc.currentSpell.spellName;
        }
        AddGameLogText(player + " rolls attack dice: " + rolls);
    }

    /// <summary>
    /// Same sequence as RollAttackDice with the defence prefab, in a row at y -140 below the attack
    /// dice, logged under the defending piece's name.
    /// </summary>
    public void RollDefenceDice(List<int> diceRolls)
    {
        string rolls = string.Empty;
        for (int i = 0; i < diceRolls.Count; i++)
        {
            GameObject dice = Instantiate(defenceDicePrefab, transform);
            dice.transform.localPosition = new Vector3(-290f, -0f, -20f);
            Vector3 movePosition = new Vector3(-120f + i * 60f, -140f, -20f);
            float moveTime = Random.Range(0.5f, 0.75f);
            LeanTween.moveLocal(dice, movePosition, moveTime);
            LeanTween.rotateAroundLocal(dice, Vector3.right, Random.Range(360f, 720f), moveTime / 2f);
            LeanTween.rotateLocal(dice, ForceDiceSide(diceRolls[i]), moveTime / 2f).setDelay(moveTime / 2f);
            LeanTween.delayedCall(3f + i, () =>
            {
                if (dice)
                {
                    dice.GetComponent<DiceControl>().PopOff();
                }
            });
            rolls += diceRolls[i] + " ";
        }
        AddGameLogText(gc.defendingModelPiece.modelName + " rolls defence dice: " + rolls);
    }

    /// <summary>
    /// Result i gets the one-second slot starting at 3 + i seconds. A hit shows the banner with the
    /// attacker's animation, then pain and the hurt sound at 3.25 + i, and hides the banner at 3.75
    /// + i. A miss shows its banner and plays the dodge at 3 + i. The callbacks read gc's stage and
    /// pieces when they fire, not when they are scheduled.
    /// </summary>
    public void ShowHitsMisses(List<bool> hitsMisses)
    {
        for (int i = 0; i < hitsMisses.Count; i++)
        {
            if (hitsMisses[i] == true)
            {
                LeanTween.delayedCall(3f + i, () =>
                {
                    hitImage.SetActive(true);
                    if (gc.gameStage == GameStage.Fighting)
                    {
                        gc.selectedModelPiece.AnimateFight(gc.defendingModelPiece.gameObject);
                    }
                    if (gc.gameStage == GameStage.Shooting)
                    {
                        gc.selectedModelPiece.AnimateFight(gc.defendingModelPiece.gameObject);
                    }
                    if (gc.gameStage == GameStage.Casting)
                    {
                        if (gc.currentSpell.effectPrefab)
                        {
                            // The effect is parented to the defender and destroyed after 5
                            // seconds; the cast sound plays only when the spell has an effect
                            // prefab.
                            GameObject vfx = Instantiate(gc.currentSpell.effectPrefab, gc.defendingModelPiece.transform);
                            Destroy(vfx, 5f);
                            gc.PlayClip(gc.currentSpell.audioCastSpell);
                        }
                        gc.selectedModelPiece.AnimateCastSpell();
                    }
                });
                LeanTween.delayedCall(3.25f + i, () =>
                {
                    gc.defendingModelPiece.AnimatePain(gc.selectedModelPiece.gameObject);
                    gc.PlayClip(gc.defendingModelPiece.audioHurt);
                });
                LeanTween.delayedCall(3.75f + i, () =>
                {
                    hitImage.SetActive(false);
                });
            }
            else
            {
                LeanTween.delayedCall(3f + i, () =>
                {
                    missImage.SetActive(true);
                    if (gc.gameStage == GameStage.Fighting)
                    {
                        gc.selectedModelPiece.AnimateFight(gc.defendingModelPiece.gameObject);
                    }
                    if (gc.gameStage == GameStage.Shooting)
                    {
                        gc.selectedModelPiece.AnimateFight(gc.defendingModelPiece.gameObject);
                    }
                    if (gc.gameStage == GameStage.Casting)
                    {
                        if (gc.currentSpell.effectPrefab)
                        {
                            GameObject vfx = Instantiate(gc.currentSpell.effectPrefab, gc.defendingModelPiece.transform);
                            Destroy(vfx, 5f);
                            gc.PlayClip(gc.currentSpell.audioCastSpell);
                        }
                        gc.selectedModelPiece.AnimateCastSpell();
                    }
                });
                LeanTween.delayedCall(3f + i, () =>
                {
                    gc.defendingModelPiece.AnimateDodge(gc.selectedModelPiece.gameObject);
                    gc.PlayClip(gc.audioMiss);
                });
                LeanTween.delayedCall(3.75f + i, () =>
                {
                    missImage.SetActive(false);
                });
            }
        }
    }

    /// <summary>
    /// Calls PopOff on every DiceControl that FindObjectsOfType returns, which covers only active
    /// objects, and hides both banners.
    /// </summary>
    public void CleanUpFight()
    {
        DiceControl[] dicePopOffs = FindObjectsOfType<DiceControl>();
        foreach (DiceControl dpo in dicePopOffs)
        {
            dpo.PopOff();
        }

        missImage.SetActive(false);
        hitImage.SetActive(false);
    }

    /// <summary>
    /// Maps a roll of 1 to 6 to the local Euler angles the die turns to; any other value gets zero
    /// rotation, the same as 6.
    /// </summary>
    private Vector3 ForceDiceSide(int side)
    {
        switch (side)
        {
            case 1:
                return new Vector3(180f, 0f, 0f);
            case 2:
                return new Vector3(90f, 0f, 0f);
            case 3:
                return new Vector3(0f, -90f, 0f);
            case 4:
                return new Vector3(0f, 90f, 0f);
            case 5:
                return new Vector3(-90f, 0f, 0f);
            case 6:
                return new Vector3(0f, 0f, 0f);
            default:
                return Vector3.zero;
        }
    }

    /// <summary>
    /// The text is set after the panel's first 0.7-second leg, whether or not a new slide starts
    /// below.
    /// </summary>
    public void DrawPrompt(string promptString)
    {
        // The text changes after 0.7s, when the panel reaches its lowered point, so the new text
        // appears as it rises again. While a hero waits for orders, the map objective is
        // appended.
        LeanTween.delayedCall(0.7f, () =>
            {
                    promptText.text = promptString;
                    if (gc.gameState == GameState.HeroTurn && gc.gameStage == GameStage.WaitingOrder)
                    {
                        promptText.text += "\n\n" + gc.currentMap.mapObjectivePrompt;
                    }
            });

        // An empty prompt hides the background, while the delayed call above still sets the empty
        // text.
        if (promptString != string.Empty)
        {
            promptBG.SetActive(true);
        }
        else
        {
            promptBG.SetActive(false);
        }

        // A slide already running is left alone, so quick successive prompts share one dip. The
        // hidden position is found by setting the anchored position to y -330, reading the local
        // position it produces, and restoring the visible one.
        if (!LeanTween.isTweening(promptBG))
        {
            Vector3 visiblePosition = promptBG.transform.localPosition;
            promptBG.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -250 - 80);
            Vector3 hiddenPosition = promptBG.transform.localPosition;
            promptBG.transform.localPosition = visiblePosition;
            // setLoopPingPong(1) moves the panel down and back up once, 0.7 seconds each way.
            LeanTween.moveLocal(promptBG, hiddenPosition, 0.7f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong(1);
        }
    }

    /// <summary>
    /// Trims the front of the existing text to its last 1000 characters before appending, so a
    /// 1200-character log loses its first 200; the cut can fall mid-entry.
    /// </summary>
    public void AddGameLogText(string stringToAdd)
    {
        string currentLogContents = gameLogText.text;
        if (currentLogContents.Length > 1000)
        {
            currentLogContents = currentLogContents.Remove(0, (currentLogContents.Length - 1000));
        }
        gameLogText.text = currentLogContents + stringToAdd + "\n\n";
    }

    /// <summary>
    /// Cancelling first means a fast second tap starts from wherever the panel is. The target is
    /// measured by setting the anchored x to -96 when showing or 96 when hiding, reading the local
    /// position, then restoring before the tween.
    /// </summary>
    public void ToggleInfoLogTab()
    {
        LeanTween.cancel(infoLog);
        Vector3 visiblePosition = infoLog.transform.localPosition;
        if (infoLogHidden)
        {
            infoLog.GetComponent<RectTransform>().anchoredPosition = Vector2.right * -96;
            infoLogExpandImage.SetActive(false);
            infoLogHideImage.SetActive(true);
        }
        else
        {
            infoLog.GetComponent<RectTransform>().anchoredPosition = Vector2.right * 96;
            infoLogExpandImage.SetActive(true);
            infoLogHideImage.SetActive(false);
        }
        Vector3 hiddenPosition = infoLog.transform.localPosition;
        infoLog.transform.localPosition = visiblePosition;
        LeanTween.moveLocal(infoLog, hiddenPosition, 0.7f).setEase(LeanTweenType.easeInOutSine);
        infoLogHidden = !infoLogHidden;
    }

    public void HideMenu()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Reopening also hides both banners and empties the game log.
    /// </summary>
    public void ShowMenu()
    {
        gameObject.SetActive(true);
        missImage.SetActive(false);
        hitImage.SetActive(false);
        gameLogText.text = string.Empty;
    }

    /// <summary>
    /// heroNumber indexes gc.heroes directly, so it must be below gc.heroes.Count.
    /// </summary>
    public void ShowHeroInfo(int heroNumber)
    {
        if (!gc.disableInteractions)
        {
            gc.infoPanel.defendingModelInfo.DrawModelInfo(gc.heroes[heroNumber]);
        }
    }
}
