/*
 * Names the two match teams, independent of which game side each plays.
 */
namespace DemoAnalyzer.Data
{
    public enum MatchTeamSide { TeamA, TeamB }
}
