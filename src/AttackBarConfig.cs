/*
 * Holds attack-bar settings: speed, stop time, and a list of slots, each with a length, damage and
 * colour.
 */
using System.Collections.Generic;
using UnityEngine;

public class AttackBarSlotConfig
{
	public float length;

	public int damage;

	public Color color;
}

public class AttackBarConfig
{
	public float velocity;

	public float stopDuration;

	public List<AttackBarSlotConfig> slots = new List<AttackBarSlotConfig>();
}
