namespace DemoAnalyzer.Data;
/// <summary>
/// A player's competitive rank before and after the match.
/// </summary>
public class RankUpdate
{
    public long SteamId { get; set; }
    public int RankOld { get; set; }
    public int RankNew { get; set; }
    public int WinCount { get; set; }
    public float RankChange { get; set; }
}
