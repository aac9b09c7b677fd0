namespace DemoAnalyzer.Data;
/// <summary>
/// One team's name, score and result.
/// </summary>
public class MatchTeam
{
    public string? Name { get; set; }
    public int Score { get; set; }
    public bool Win { get; set; }
    public bool Surrender { get; set; }
    public bool WonKnifeRound { get; set; }
}
