/// <summary>
/// A reaction to the damage types it lists.
/// </summary>
public class DamageEvent : TileEvent
{
	public string[] DamageTypes;
}
