/// <summary>
/// An easter egg that plays once when tapped (tag "InteriorClickToPlayEE").
/// </summary>
public interface IClickToPlay
{
    void playEE();
}
