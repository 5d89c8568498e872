/// <summary>
/// Rewards for pastime games; nothing is held here yet.
/// </summary>
public static class RewardsManager
{
}
