/// <summary>
/// Payload for events that carry no data.
/// </summary>
public class EmptyEvent
{
}
