using System.IO;
using System.Text;
using DemoAnalyzer.Analyzers;
using DemoInfo;

namespace DemoAnalyzer.Tests;
/// <summary>
/// Joins the four analyzers to a parser of the stand-in's text input, as the example does.
/// </summary>
public class DemoRun
{
    /// <summary>
    /// Two players a side, bound to their teams; Alpha starts as CT.
    /// </summary>
    public const string Players = """
        parser Map=de_nuke CTClanName=Alpha TClanName=Bravo
        player SteamId=1 Name=ct1 Team=CounterTerrorist
        player SteamId=2 Name=ct2 Team=CounterTerrorist
        player SteamId=3 Name=t1 Team=Terrorist
        player SteamId=4 Name=t2 Team=Terrorist
        PlayerBind Player=1
        PlayerBind Player=2
        PlayerBind Player=3
        PlayerBind Player=4

        """;

    public Analyzer Analyzer { get; }
    public MatchAnalyzer Match { get; } = new MatchAnalyzer();
    public StatsAnalyzer Stats { get; } = new StatsAnalyzer();
    public RoundEventAnalyzer RoundEvents { get; } = new RoundEventAnalyzer();
    public RankAnalyzer Ranks { get; } = new RankAnalyzer();

    public DemoRun(string demo)
    {
        Analyzer = new Analyzer(Parse(demo));
        Analyzer.AddAnalyzer(Match);
        Analyzer.AddAnalyzer(Stats);
        Analyzer.AddAnalyzer(RoundEvents);
        Analyzer.AddAnalyzer(Ranks);
    }

    public static DemoParser Parse(string demo)
    {
        return new DemoParser(new MemoryStream(Encoding.UTF8.GetBytes(demo)));
    }

    public static DemoRun Analyze(string demo)
    {
        var run = new DemoRun(demo);
        run.Analyzer.Analyze();
        return run;
    }
}
