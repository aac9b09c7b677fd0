// Stand-in for the DemoInfo demo parser: a round is decided.
namespace DemoInfo;

public class RoundEndedEventArgs : System.EventArgs
{
    public Team Winner { get; set; }
    public RoundEndReason Reason { get; set; }
}
