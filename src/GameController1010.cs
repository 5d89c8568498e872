/// <summary>
/// Controller of the 10x10 block game; GameController1010PlayFabController sits beside it.
/// </summary>
public class GameController1010 : BaseGameController
{
}
