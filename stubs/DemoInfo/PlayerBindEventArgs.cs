// Stand-in for the DemoInfo demo parser: a player connects.
namespace DemoInfo;

public class PlayerBindEventArgs : System.EventArgs
{
    public Player Player { get; set; }
}
