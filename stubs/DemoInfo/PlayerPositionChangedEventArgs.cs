// Stand-in for the DemoInfo demo parser: a player moves.
namespace DemoInfo;

public class PlayerPositionChangedEventArgs : System.EventArgs
{
    public Player Player { get; set; }
}
