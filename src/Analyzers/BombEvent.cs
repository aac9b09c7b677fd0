/*
 * Immutable records for bomb actions within a round, stamped with the tick.
 */
namespace DemoAnalyzer.Analyzers
{
    public record RoundEvent(int Tick);

    public record BombEvent(int Tick, BombEventType Type, long SteamId, bool? HasKit, char? BombSite) : RoundEvent(Tick);
}
