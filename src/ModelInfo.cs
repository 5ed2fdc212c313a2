using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel with one piece's details: name, combat and defence dice, moves left, mind points, wounds
/// against hit points and facing.
/// </summary>
public class ModelInfo : MonoBehaviour
{
    public Text nameText;
    public Text statsText;

    public void DrawModelInfo(ModelPiece model)
    {
        gameObject.SetActive(true);
        nameText.text = model.modelName;
        statsText.text = "Combat: " + model.GetHighestCombatDice() +
            "\nDefence: " + model.GetHighestDefenceDice() +
            "\nMoves: " + model.GetRemainingMovesThisTurn() +
            "\nMind: " + model.mindPoints +
            "\nWounds: " + model.woundCounters + "/" + model.hitPoints +
            "\nFacing: " + model.GetFacingDirectionText();
    }

    public void HideModelInfo()
    {
        gameObject.SetActive(false);
    }
}
