// Stand-in for the DemoInfo demo parser: why a round ended; the default is an ordinary win, not a surrender.
namespace DemoInfo;

public enum RoundEndReason
{
    CTWin,
    TerroristWin,
    TargetBombed,
    BombDefused,
    TargetSaved,
    CTSurrender,
    TerroristsSurrender
}
