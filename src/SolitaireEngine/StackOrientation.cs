/*
 * Gives the two directions, vertical and horizontal, a stack can run.
 */
namespace SolitaireEngine
{
    public enum StackOrientation { Vertical, Horizontal }
}
