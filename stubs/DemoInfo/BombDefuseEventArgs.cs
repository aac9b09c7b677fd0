// Stand-in for the DemoInfo demo parser: a defuse begins or is aborted.
namespace DemoInfo;

public class BombDefuseEventArgs : System.EventArgs
{
    public Player Player { get; set; }
    public bool HasKit { get; set; }
}
