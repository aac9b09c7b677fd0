// Stand-in for the DemoInfo demo parser: a bomb plant, explosion or defuse at a site.
namespace DemoInfo;

public class BombEventArgs : System.EventArgs
{
    public Player Player { get; set; }
    public char Site { get; set; }
}
