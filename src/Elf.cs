using UnityEngine;

/// <summary>
/// Hero with no behaviour of its own beyond Hero. The shop lets an elf choose one school of magic.
/// </summary>
public class Elf : Hero
{
}
