/*
 * Hero type that declares no members and takes all of its behavior from Hero.
 */
using UnityEngine;

public class Wizard : Hero
{
}
