// Stand-in for the DemoInfo demo parser: the parser's score of one side changes.
namespace DemoInfo;

public class TeamScoreChangeEventArgs : System.EventArgs
{
    public Team Team { get; set; }
    public int OldScore { get; set; }
    public int NewScore { get; set; }
}
