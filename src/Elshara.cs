using UnityEngine;

/// <summary>
/// The piece that four pieces of Elshara's heart remove from the board.
/// </summary>
public class Elshara : ModelPiece
{
}
