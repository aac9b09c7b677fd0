// Stand-in for the DemoInfo demo parser: a player changes team.
namespace DemoInfo;

public class PlayerTeamEventArgs : System.EventArgs
{
    public Player Swapped { get; set; }
    public Team NewTeam { get; set; }
}
