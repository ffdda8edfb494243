/*
 * Pairs a scene object with its fight loot and a looted flag.
 */
using UnityEngine;
using NordeRen.Scripts.FightHandler;

public class LootWrap
{
	public GameObject go;
	public FightLoot loot;
	/// <summary>
	/// The constructor leaves this false.
	/// </summary>
	public bool isLooted;

	public LootWrap(GameObject _go, FightLoot _loot)
	{
		this.go = _go;
		this.loot = _loot;
	}
}
