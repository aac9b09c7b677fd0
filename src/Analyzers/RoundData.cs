using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using DemoInfo;

namespace DemoAnalyzer.Analyzers
{
    /// <summary>
    /// Everything recorded for one round; StartingTick is the tick at RoundStart.
    /// </summary>
    public class RoundData
    {
        public int Round { get; }
        public int StartingTick { get; }
        public List<PlayerRoundMovement> RoundLocations { get; } = new();
        public List<GrenadeEvent> GrenadeEvents { get; } = new();
        public List<BombEvent> BombEvents { get; } = new();
        
        public RoundData(int round, int startingTick)
        {
            Round = round;
            StartingTick = startingTick;
        }

        /** If no data exists for round, then this will be true */
        public bool IsEmpty()
        {
            return !RoundLocations.Any() && !GrenadeEvents.Any() && !BombEvents.Any();
        }
    }

    public class PlayerRoundMovement
    {
        public long SteamId { get; set; }
        /** Positions will be populated with the first position being round start, until the player is either killed or round ends */
        public Dictionary<int, Vector3> Positions { get; } = new();
        /// <summary>
        /// Keyed by tick, holding the view direction as X and Y.
        /// </summary>
        public Dictionary<int, Vector2> Angles { get; } = new();

        public PlayerRoundMovement(long steamId)
        {
            SteamId = steamId;
        }
    }

    public class GrenadeEvent
    {
        public int Id { get; }
        public string? ServerClassName { get; set; }
        /// <summary>
        /// Set from the projectile model index, or from the nade type for smoke and fire events.
        /// </summary>
        public int ModelIndex { get; set; }
        /// <summary>
        /// Keyed by tick; smoke and fire events hold a start and an end point.
        /// </summary>
        public Dictionary<int, Vector3> Positions { get; } = new();

        public GrenadeEvent(int id)
        {
            Id = id;
        }
    }
}
