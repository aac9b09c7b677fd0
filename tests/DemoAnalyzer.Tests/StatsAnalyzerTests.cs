/*
 * Each test plays a short demo through all four analyzers and checks StatsAnalyzer. The tests
 * cover per-player counts that skip warmup, trades and entry kills timed by the parser's
 * CurrentTime, and the kill event's flags. They also cover team scores across a half, and the
 * surrender and wrong-score cases.
 */
using System;
using System.Collections.Generic;
using DemoAnalyzer.Analyzers;
using DemoAnalyzer.Data;
using Xunit;

namespace DemoAnalyzer.Tests;
public class StatsAnalyzerTests
{
    [Fact]
    public void PlayerStatsCountOnlyTheMatch()
    {
        var stats = DemoRun.Analyze(DemoRun.Players + """
            player SteamId=0 Name=bot Team=Terrorist
            RoundStart
            PlayerHurt Player=1 Attacker=3 Health=50 HealthDamage=50
            PlayerKilled Killer=3 Victim=1
            PlayerTeam Swapped=2 NewTeam=Terrorist
            RoundEnd Winner=Terrorist
            RoundOfficiallyEnd
            MatchStarted
            RoundStart
            PlayerTeam Swapped=1 NewTeam=Terrorist
            PlayerHurt Player=3 Attacker=1 Health=0 HealthDamage=120
            PlayerHurt Player=2 Attacker=1 Health=90 HealthDamage=10
            PlayerKilled Killer=1 Victim=3 Headshot=true Assister=2
            PlayerKilled Killer=1 Victim=4 Assister=2 AssistedFlash=true
            PlayerKilled Killer=4 Victim=2 Assister=1 AssistedFlash=true
            PlayerKilled Killer=4 Victim=1 Assister=2
            PlayerKilled Killer=3 Victim=3
            PlayerKilled Killer=3 Victim=4
            PlayerKilled Victim=1
            PlayerKilled Killer=1 Victim=0
            RoundMVP Player=1
            """).Stats.Stats;

        Assert.Equal(new ulong[] { 1, 2, 3, 4 }, stats.Keys);
        var (ct1, ct2, t1, t2) = (stats[1], stats[2], stats[3], stats[4]);
        // ct1's three kills are t1, t2 and the bot, which itself gets no entry. Its two deaths are
        // t2's kill and the one with no killer; the warmup death is not counted.
        Assert.Equal(("ct1", MatchTeamSide.TeamA, 3, 1, 2), (ct1.Name, ct1.Team, ct1.PlayerKills, ct1.Headshots, ct1.Deaths));
        // The 120-point hit counts as 100, and the 10 on ct2 counts as team damage. ct2's Player
        // still has Team CounterTerrorist, since PlayerTeam lines change no Player.
        Assert.Equal((100, 10, 1, 1), (ct1.TotalDamage, ct1.TotalTeamDamage, ct1.TeamFlashAssists, ct1.MVPs));
        // ct2 swapped sides in warmup and lands on TeamB; ct1's swap after MatchStarted leaves it
        // on TeamA.
        Assert.Equal((MatchTeamSide.TeamB, 1, 1, 1), (ct2.Team, ct2.Assists, ct2.FlashAssists, ct2.Deaths));
        // t1 killed itself and its teammate t2, which count as a suicide and a team kill rather
        // than kills; both of its deaths fall in the match.
        Assert.Equal((0, 0, 1, 1, 2), (t1.PlayerKills, t1.TotalDamage, t1.Suicides, t1.TeamKills, t1.Deaths));
        Assert.Equal((2, 2), (t2.PlayerKills, t2.Deaths));
    }

    private const string Trades = DemoRun.Players + """
        player SteamId=5 Name=ct3 Team=CounterTerrorist
        PlayerBind Player=5
        MatchStarted
        RoundStart
        PlayerKilled Victim=5
        parser CurrentTime=10
        PlayerKilled Killer=3 Victim=1
        parser CurrentTime=14.9
        PlayerKilled Killer=2 Victim=3
        parser CurrentTime=20
        PlayerKilled Killer=4 Victim=2
        RoundEnd Winner=Terrorist
        RoundOfficiallyEnd
        RoundStart
        parser CurrentTime=30
        PlayerKilled Killer=2 Victim=4
        PlayerKilled Killer=3 Victim=1
        parser CurrentTime=40
        PlayerKilled Killer=2 Victim=3 Assister=1
        RoundEnd Winner=CounterTerrorist
        """;

    [Fact]
    public void TradesEntryKillsAndKast()
    {
        var stats = DemoRun.Analyze(Trades).Stats.Stats;

        // ct2 kills t1 4.9 s after t1 kills ct1, which is a trade. t2 kills ct2 5.1 s after that,
        // which is not, so t1's death is not traded.
        Assert.Equal((1, 0, 1), (stats[2].TradeKills, stats[4].TradeKills, stats[1].TradedDeaths));
        Assert.Equal(0, stats[3].TradedDeaths);
        // ct3's death with no killer opens round 1 but is no entry. t1's kill of ct1 is the entry
        // in round 1, and ct2's kill of t2 opens round 2.
        Assert.Equal((1, 1, 1, 1), (stats[3].EntryTKills, stats[1].EntryCTDeaths, stats[2].EntryCTKills, stats[4].EntryTDeaths));
        Assert.Equal((0, 0), (stats[4].EntryTKills, stats[2].EntryTDeaths));
        // ct3 scores only in round 2, by surviving, and t2 only in round 1, by its kill. ct1 is
        // traded in round 1 and assists in round 2.
        Assert.Equal(new[] { 2, 2, 2, 1, 1 }, new[] { stats[1].KastCounter, stats[2].KastCounter, stats[3].KastCounter, stats[4].KastCounter, stats[5].KastCounter });
    }

    [Fact]
    public void EachCountedKillIsReportedWithItsFlags()
    {
        var run = new DemoRun(Trades);
        var kills = new List<(long, bool, bool)>();
        run.Stats.PlayerKilledStats += (_, e) => kills.Add((e.Killer.SteamId, e.IsTradeKill, e.IsEntryKill));

        run.Analyzer.Analyze();

        // Six kills in play order; ct3's death with no killer raises no event.
        Assert.Equal(new[] { (3L, false, true), (2L, true, false), (4L, false, false), (2L, false, true), (3L, false, false), (2L, false, false) }, kills);
    }

    [Fact]
    public void ScoresFollowTheSidesAndDecideTheMatch()
    {
        var stats = DemoRun.Analyze(DemoRun.Players + """
            RoundStart
            RoundEnd Winner=CounterTerrorist
            RoundOfficiallyEnd
            MatchStarted
            RoundStart
            LastRoundHalf
            RoundEnd Winner=Terrorist
            TeamScoreChange Team=Terrorist OldScore=0 NewScore=1
            RoundOfficiallyEnd
            RoundStart
            RoundEnd Winner=Terrorist
            RoundOfficiallyEnd
            RoundStart
            TeamScoreChange Team=Terrorist OldScore=1 NewScore=2
            WinPanelMatch
            """).Stats;

        Assert.Equal("de_nuke", stats.Info.MapName);
        // The CT win before MatchStarted is Alpha's knife round. After LastRoundHalf Alpha plays
        // Terrorist, so the second Terrorist win and the change to 2 go to Alpha, which wins 2 to
        // 1.
        Assert.Equal(("Alpha", 2, true, true), (stats.TeamA.Name, stats.TeamA.Score, stats.TeamA.Win, stats.TeamA.WonKnifeRound));
        Assert.Equal(("Bravo", 1, false, false), (stats.TeamB.Name, stats.TeamB.Score, stats.TeamB.Win, stats.TeamB.WonKnifeRound));
        Assert.Equal(2, stats.Rounds);
    }

    [Fact]
    public void SurrenderDecidesTheMatchAndAWrongScoreStopsIt()
    {
        var stats = DemoRun.Analyze("""
            MatchStarted
            RoundEnd Winner=Terrorist
            RoundEnd Winner=CounterTerrorist Reason=TerroristsSurrender
            WinPanelMatch
            """).Stats;
        // With no LastRoundHalf, TeamA stays on CT, so the Terrorists' surrender gives TeamA the
        // win and marks TeamB as surrendered.
        Assert.Equal((true, false, false, true), (stats.TeamA.Win, stats.TeamA.Surrender, stats.TeamB.Win, stats.TeamB.Surrender));

        var run = new DemoRun("""
            MatchStarted
            TeamScoreChange Team=CounterTerrorist OldScore=4 NewScore=5
            """);
        // No round has been won, so CT's OldScore of 4 disagrees, and the plain Exception aborts
        // Analyze.
        Assert.Throws<Exception>(run.Analyzer.Analyze);
    }
}
