/*
 * Runs the sample file through all four analyzers and spot-checks each result. With two recorders,
 * it checks that every Setup comes before the demo's events and every TearDown after them, in the
 * order added. It also checks that a StatsAnalyzer added alone fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DemoAnalyzer.Analyzers;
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

    private class Recorder : GenericDemoAnalyzer
    {
        public List<string> Calls { get; init; } = null!;
        public string Name { get; init; } = null!;

        public override void Setup()
        {
            Calls.Add($"{Name} Setup");
            Parser.RoundStart += (_, _) => Calls.Add($"{Name} RoundStart");
        }

        public override void TearDown() => Calls.Add($"{Name} TearDown");
    }

    [Fact]
    public void AnalyzeSetsUpBeforeTheDemoAndTearsDownAfter()
    {
        var calls = new List<string>();
        // The demo is the single line RoundStart, so each recorder's handler fires once, in the
        // order the Setup calls subscribed them.
        var analyzer = new Analyzer(DemoRun.Parse("RoundStart"));
        analyzer.AddAnalyzer(new Recorder { Calls = calls, Name = "A" });
        analyzer.AddAnalyzer(new Recorder { Calls = calls, Name = "B" });

        analyzer.Analyze();

        Assert.Equal(new[] { "A Setup", "B Setup", "A RoundStart", "B RoundStart", "A TearDown", "B TearDown" }, calls);
    }

    [Fact]
    public void AnalyzersThatNeedTheMatchAnalyzerFailWithoutIt()
    {
        // An empty demo raises no event, so the error can only come from Setup or TearDown; its
        // message names MatchAnalyzer, as GetRequiredAnalyzer's message does.
        var analyzer = new Analyzer(DemoRun.Parse(""));
        analyzer.AddAnalyzer(new StatsAnalyzer());

        var error = Assert.Throws<InvalidOperationException>(analyzer.Analyze);
        Assert.Contains(nameof(MatchAnalyzer), error.Message);
    }
}
