// Stand-in for the DemoInfo demo parser: the match goes live.
namespace DemoInfo;

public class MatchStartedEventArgs : System.EventArgs
{
}
