/// <summary>
/// A ground-pound attack; the boss hands it the threshold's data before it plays.
/// </summary>
public class GorillaGroundPoundEvent : TileEvent
{
	public GorillaGroundPoundEventData EventData;
}
