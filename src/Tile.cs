using System;

using UnityEngine;

[Serializable]
public class TileBlueprint
{
	public bool IsZombie;
}

/// <summary>
/// A tile on the board: its cell, health and events. It hands being used, damaged, killed and each
/// player action on to every TileCallbackObject on it.
/// </summary>
public class Tile : MonoBehaviour
{
	public int GridIndex = -1;
	public TileGrid GameGrid;
	public string TileType;
	public TileBlueprint Blueprint = new TileBlueprint();
	public float MaxHealth = 100.0f;

	public AnimationClip[] IdleAnimationClips = new AnimationClip[1];
	public TileEvent ActiveEvent;
	public DamageEvent[] DamageEvents;
	public DamageEvent DefaultDamageEvent;

	float mHealth;
	bool mDeathPrevented;

	public TileEvent GetEventByName(string eventName)
	{
		foreach (TileEvent tEvent in GetComponents<TileEvent>())
		{
			if (tEvent.EventName == eventName)
				return tEvent;
		}
		return null;
	}

	public float GetCurrentHealth()
	{
		return mHealth;
	}

	// The tile stays at zero health until it is used again.
	public void PreventDeathEvent()
	{
		mDeathPrevented = true;
	}

	// Placed on a board cell at full health.
	public void Use()
	{
		mHealth = MaxHealth;
		mDeathPrevented = false;
		foreach (TileCallbackObject callback in GetComponents<TileCallbackObject>())
			callback.OnUsedCallback();
	}

	public void Damage(Tile attacker, float amount, string damageType)
	{
		mHealth -= amount;
		foreach (TileCallbackObject callback in GetComponents<TileCallbackObject>())
			callback.OnDamagedCallback(attacker, amount, damageType);

		if (mHealth <= 0.0f && !mDeathPrevented)
			GameGrid.KillTile(GridIndex);
	}

	public void PlayerAction(int numActions)
	{
		foreach (TileCallbackObject callback in GetComponents<TileCallbackObject>())
			callback.OnPlayerActionCallback(numActions);
	}

	public void Kill()
	{
		foreach (TileCallbackObject callback in GetComponents<TileCallbackObject>())
			callback.OnDestroyCallback();
	}
}
