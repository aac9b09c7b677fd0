// Stand-in for the DemoInfo demo parser: the side a player is on.
namespace DemoInfo;

public enum Team
{
    Spectate,
    Terrorist,
    CounterTerrorist
}
