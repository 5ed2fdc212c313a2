/*
 * Enemy minion type that declares no members and relies entirely on EnemyMinion.
 */
using UnityEngine;

public class Ogre : EnemyMinion
{

}
