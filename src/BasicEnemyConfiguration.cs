/*
 * A concrete EnemyConfiguration with no members of its own, usable as a component.
 */
using UnityEngine;

public class BasicEnemyConfiguration : EnemyConfiguration {}
