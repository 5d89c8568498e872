using System;

/// <summary>
/// Controller of the grid game; NoPath is raised when no move or path is left.
/// </summary>
public class GameController : BaseGameController
{
    public event Action NoPath;
}
