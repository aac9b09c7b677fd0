// Stand-in for the DemoInfo demo parser: a player is named the round's MVP.
namespace DemoInfo;

public class RoundMVPEventArgs : System.EventArgs
{
    public Player Player { get; set; }
}
