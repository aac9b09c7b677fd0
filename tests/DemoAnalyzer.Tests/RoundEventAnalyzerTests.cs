/*
 * Plays a warmup round and a match round and checks how RoundEventAnalyzer files moves, grenades
 * and bomb steps per round, or as discarded before any round. The second test expects a player
 * moving twice in one tick to abort the run.
 */
using System;
using System.Linq;
using System.Numerics;
using DemoAnalyzer.Analyzers;
using Xunit;

namespace DemoAnalyzer.Tests;
public class RoundEventAnalyzerTests
{
    [Fact]
    public void EventsAreKeptPerRound()
    {
        var roundEvents = DemoRun.Analyze(DemoRun.Players + """
            player SteamId=0 Name=bot Team=Terrorist
            SmokeNadeEnded NadeType=Smoke Position=1,1,1
            player SteamId=1 Position=1,2,3 ViewDirectionX=90 ViewDirectionY=10
            BombBeginPlant Player=3 Site=B
            parser CurrentTick=50
            RoundStart
            PlayerPositionChanged Player=1
            RoundOfficiallyEnd
            parser CurrentTick=100
            MatchStarted
            RoundStart
            parser CurrentTick=110
            RoundStart
            PlayerPositionChanged Player=1
            PlayerViewDirectionChanged Player=1
            PlayerPositionChanged Player=0
            player SteamId=2 Hp=0
            PlayerPositionChanged Player=2
            projectile EntityId=7 ModelIndex=504 Position=5,5,5
            NewProjectile NewProjectile=7
            ProjectilePositionChanged Projectile=7
            parser CurrentTick=120
            projectile EntityId=7 Position=6,6,6
            ProjectilePositionChanged Projectile=7
            NewProjectile NewProjectile=7
            parser CurrentTick=130
            ProjectilePositionChanged Projectile=7
            SmokeNadeStarted NadeType=Smoke Position=10,10,0
            FireNadeStarted NadeType=Molotov Position=20,20,0
            BombPlanted Player=3 Site=A
            BombBeginDefuse Player=1 HasKit=true
            parser CurrentTick=150
            FireNadeEnded NadeType=Molotov Position=20,20,0
            parser CurrentTick=200
            RoundOfficiallyEnd
            parser CurrentTick=210
            SmokeNadeEnded NadeType=Smoke Position=10,10,0
            """).RoundEvents;

        // Round 0 is the warmup round opened at tick 50, and its move of player 1 is not kept. No
        // RoundStart follows the last RoundOfficiallyEnd, so there is no round 2.
        Assert.Equal(new[] { 0, 1 }, roundEvents.RoundData.Keys);
        Assert.Empty(roundEvents.RoundData[0].RoundLocations);
        var round = roundEvents.RoundData[1];
        // The RoundStart at tick 110 stays in round 1 and leaves its starting tick at 100.
        Assert.Equal(100, round.StartingTick);
        // The bot and player 2, set to Hp 0, also moved at tick 110, but only player 1 is kept.
        var movement = Assert.Single(round.RoundLocations);
        Assert.Equal(1, movement.SteamId);
        Assert.Equal(new Vector3(1, 2, 3), Assert.Single(movement.Positions, p => p.Key == 110).Value);
        Assert.Equal(new Vector2(90, 10), Assert.Single(movement.Angles, a => a.Key == 110).Value);

        Assert.Equal(new[] { 0, 1, 2, 3 }, round.GrenadeEvents.Select(g => g.Id));
        Assert.Equal(new[] { 110, 120 }, round.GrenadeEvents[0].Positions.Keys);
        Assert.Equal(new Vector3(6, 6, 6), round.GrenadeEvents[0].Positions[120]);
        // Event 1 holds only tick 130, so the NewProjectile at 120 added no point. The smoke was
        // still burning at the round end at 200, so it gets that tick and its end at 210; the
        // molotov, out at 150, does not.
        Assert.Equal(new[] { 130 }, round.GrenadeEvents[1].Positions.Keys);
        Assert.Equal(new[] { 130, 200, 210 }, round.GrenadeEvents[2].Positions.Keys);
        Assert.Equal(new[] { 130, 150 }, round.GrenadeEvents[3].Positions.Keys);

        Assert.Equal(new[] { new BombEvent(130, BombEventType.BombPlanted, 3, null, 'A'), new BombEvent(130, BombEventType.BombDefusing, 1, true, null) }, round.BombEvents);
        Assert.Equal(new BombEvent(0, BombEventType.BombPlanting, 3, null, 'B'), Assert.Single(roundEvents.DiscardedRoundEvents.BombEvents));
    }

    [Fact]
    public void TwoMovesOfOnePlayerInOneTickStopTheAnalysis()
    {
        var run = new DemoRun(DemoRun.Players + """
            MatchStarted
            RoundStart
            PlayerPositionChanged Player=1
            PlayerPositionChanged Player=1
            """);

        // The analyzer's plain Exception reaches the test unwrapped because ParseToEnd invokes
        // listeners with DoNotWrapExceptions, and Assert.Throws needs that exact type.
        Assert.Throws<Exception>(run.Analyzer.Analyze);
    }
}
