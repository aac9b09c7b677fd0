// Stand-in for the DemoInfo demo parser: a kill; Killer and Assister may be null.
namespace DemoInfo;

public class PlayerKilledEventArgs : System.EventArgs
{
    public Player Killer { get; set; }
    public Player Victim { get; set; }
    public Player Assister { get; set; }
    public bool Headshot { get; set; }
    public bool? AttackerBlind { get; set; }
    public bool? NoScope { get; set; }
    public bool? ThroughSmoke { get; set; }
    public bool? AssistedFlash { get; set; }
}
