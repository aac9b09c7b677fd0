using DemoInfo;

namespace DemoAnalyzer.Extensions;
public static class PlayerExtensions
{
    /// <summary>
    /// Bots have no Steam account, so their SteamId is 0.
    /// </summary>
    public static bool IsBot(this Player player)
    {
        return player.SteamId == 0;
    }
}
