using UnityEngine;

/// <summary>
/// Base of the scripts that react to their tile. The Tile on the same object hands each callback on.
/// </summary>
public class TileCallbackObject : MonoBehaviour
{
	public Tile TileObject;

	void Awake()
	{
		TileObject = GetComponent<Tile>();
		AwakeBody();
	}

	public virtual void AwakeBody() { }

	public virtual void OnUsedCallback() { }

	public virtual void OnDamagedCallback(Tile attacker, float amount, string damageType) { }

	public virtual void OnDestroyCallback() { }

	public virtual void OnPlayerActionCallback(int numActions) { }
}
