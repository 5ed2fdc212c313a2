using UnityEngine;

/// <summary>
/// Chest furniture. It cannot be shot.
/// </summary>
public class Chest : ModelPiece
{
}
