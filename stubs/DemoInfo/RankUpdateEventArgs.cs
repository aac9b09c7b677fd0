// Stand-in for the DemoInfo demo parser: a player's competitive rank changes.
namespace DemoInfo;

public class RankUpdateEventArgs : System.EventArgs
{
    public long SteamId { get; set; }
    public int RankOld { get; set; }
    public int RankNew { get; set; }
    public int WinCount { get; set; }
    public float RankChange { get; set; }
}
