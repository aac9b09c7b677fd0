// Stand-in for the DemoInfo demo parser: a player looks around.
namespace DemoInfo;

public class PlayerViewDirectionChangedEventArgs : System.EventArgs
{
    public Player Player { get; set; }
}
