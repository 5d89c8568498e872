/// <summary>
/// An easter egg that switches on and off when tapped (tag "InteriorToggleEE"); playEE returns the
/// new state, 1 on and 0 off.
/// </summary>
public interface IEEToggle
{
    int playEE();
}
