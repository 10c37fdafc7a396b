/*
 * One spawn group: mobs spawned together, the depth they must exceed, and their lifetime.
 */
using System;

[Serializable]
public class RandomCreature
{
	public Mob[] creatures;

	public int minFloor;

	public float time;
}
