/// <summary>
/// Event names shared between senders and listeners.
/// </summary>
public static class EventStrings
{
    public const string onLoginSuccessful = "onLoginSuccessful";
}
