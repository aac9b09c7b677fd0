using System.IO;
using Xunit;

namespace DemoAnalyzer.Tests;
public class AnalyzerTests
{
    [Fact]
    public void ExampleSampleGoesThroughEveryAnalyzer()
    {
        var run = DemoRun.Analyze(File.ReadAllText("sample.txt"));

        Assert.Equal(3, run.Match.CurrentRound);
        Assert.True(run.Stats.TeamA.Win);
        Assert.Equal(2, run.Stats.Stats[1001].PlayerKills);
        Assert.Equal(4, run.RoundEvents.RoundData[2].BombEvents.Count);
        Assert.Equal(12, Assert.Single(run.Ranks.RankUpdates).RankNew);
    }
}
