/*
 * Records player movement, grenade paths and bomb actions from parser events, grouped by match
 * round into RoundData entries keyed by MatchAnalyzer.CurrentRound. Setup must run first: it
 * fetches the MatchAnalyzer that every lookup relies on and wires the parser handlers. Movement
 * and projectile handlers are only attached once the match has started. Each handler looks up the
 * current round, and events whose round has no entry go into DiscardedRoundEvents. Grenade ids
 * come from one shared counter used by both flying projectiles and smoke or fire starts, and
 * _entityProjectile maps the parser's entity ids to those ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using DemoInfo;
using DemoAnalyzer.Extensions;

namespace DemoAnalyzer.Analyzers
{
    public class RoundEventAnalyzer : GenericDemoAnalyzer
    {
        /// <summary>
        /// Entries are created only on RoundStart, so a repeated start for the same round keeps the
        /// first starting tick.
        /// </summary>
        public Dictionary<int, RoundData> RoundData { get; } = new();
        /// <summary>
        /// Round 0, tick 0 fallback returned by GetRoundData for rounds with no entry, so handlers
        /// always get a container and their data stays apart from the real rounds.
        /// </summary>
        public RoundData DiscardedRoundEvents { get; } = new(0,0);
        /// <summary>
        /// Assigned in Setup.
        /// </summary>
        private MatchAnalyzer _matchAnalyzer = null!;
        /// <summary>
        /// Maps the entity id of a live projectile to its grenade id. The entry is removed when the
        /// projectile leaves, so a reused entity id later gets a new grenade id.
        /// </summary>
        private Dictionary<int, int> _entityProjectile = new();
        /// <summary>
        /// Shared by projectile, smoke and fire ids, so ids never collide. For example, a
        /// projectile takes 0, a smoke start 1 and the next projectile 2.
        /// </summary>
        private int _grenadeId = 0;
        
        /// <summary>
        /// Called from the MatchStarted handler, so position and view updates before the match
        /// start are not recorded.
        /// </summary>
        private void SubscribeMatchEvents()
        {
            Parser.PlayerViewDirectionChanged += PlayerViewDirectionChanged;
            Parser.PlayerPositionChanged += PlayerPositionChanged;
            Parser.ProjectilePositionChanged += ProjectilePositionChanged;
        }

        public override void Setup()
        {
            _matchAnalyzer = Analyzer.GetRequiredAnalyzer<MatchAnalyzer>();
            _matchAnalyzer.MatchStarted += (_, _) =>
            {
                SubscribeMatchEvents();
            };
            Parser.RoundStart += (sender, e) =>
            {
                // Without this guard, Add would throw on a duplicate key.
                if (!RoundData.ContainsKey(_matchAnalyzer.CurrentRound))
                {
                    RoundData.Add(_matchAnalyzer.CurrentRound, new RoundData(_matchAnalyzer.CurrentRound, Parser.CurrentTick));
                }
            };
            Parser.WeaponFired += (sender, e) =>
            {
            };
            Parser.NewProjectile += (sender, e) =>
            {
                // On a duplicate entity id, the old mapping is dropped so Add cannot throw, and
                // the new projectile gets a fresh id.
                if (_entityProjectile.ContainsKey(e.NewProjectile.EntityId))
                {
                    Logger.Warning("Found duplicate entityId {EntityId} for projectile", e.NewProjectile.EntityId);
                    _entityProjectile.Remove(e.NewProjectile.EntityId);
                }
                _entityProjectile.Add(e.NewProjectile.EntityId, _grenadeId++);
            };
            Parser.ProjectileLeft += (sender, e) =>
            {
                _entityProjectile.Remove(e.NewProjectile.EntityId);
            };
            Parser.RoundOfficiallyEnd += (sender, e) =>
            {
                // Add final position when grenades end round
                KeyValuePair<int, RoundData> lastRound = RoundData.Last();
                // Smoke, molotov and incendiary events that still hold only their start position
                // get that position copied at the end tick. For example, a smoke started at tick
                // 5000 with the round ending at 5600 yields {5000: p, 5600: p}. Only the last
                // entry of RoundData is checked.
                foreach (var grenade in lastRound.Value.GrenadeEvents.Where(ge => (EquipmentElement)ge.ModelIndex is EquipmentElement.Smoke or EquipmentElement.Molotov or EquipmentElement.Incendiary && ge.Positions.Count == 1))
                {
                    grenade.Positions.Add(Parser.CurrentTick, grenade.Positions.First().Value);
                }
            };
            Parser.SmokeNadeStarted += (sender, e) =>
            {
                // Creates a separate GrenadeEvent with a fresh id, apart from any event recording
                // the projectile's flight. ModelIndex holds the nade type so the cast at round end
                // matches it.
                GrenadeEvent grenadeEvent = GetGrenadeEvent(_grenadeId++);
                grenadeEvent.ModelIndex = (int)e.NadeType;
                grenadeEvent.Positions.Add(Parser.CurrentTick, new Vector3(e.Position.X, e.Position.Y, e.Position.Z));
            };
            Parser.SmokeNadeEnded += (sender, e) =>
            {
                int roundNumber = _matchAnalyzer.CurrentRound;
                // The end of a smoke can arrive after the round number has moved on to a round not
                // yet created; the previous round is tried instead. If that round is missing too,
                // the discarded round is searched, as for fire end.
                if (!RoundData.ContainsKey(roundNumber))
                {
                    roundNumber--;
                    Logger.Warning("Defaulting to round {Round} for SmokeNadeEnded", roundNumber);
                }
                // The start is matched by exact Vector3 equality between its first recorded
                // position and the end position, and the first match in list order wins.
                GrenadeEvent? grenadeEvent = GetRoundData(roundNumber).GrenadeEvents
                    .FirstOrDefault(ge => ge.Positions.FirstOrDefault().Value == new Vector3(e.Position.X, e.Position.Y, e.Position.Z));
                if (grenadeEvent != null)
                {
                    grenadeEvent.Positions.Add(Parser.CurrentTick, new Vector3(e.Position.X, e.Position.Y, e.Position.Z));
                }
                else
                {
                    Logger.Warning("Could not find starting grenade event for {e}", e);
                }
            };
            Parser.FireNadeStarted += (sender, e) =>
            {
                GrenadeEvent grenadeEvent = GetGrenadeEvent(_grenadeId++);
                grenadeEvent.ModelIndex = (int)e.NadeType;
                grenadeEvent.Positions.Add(Parser.CurrentTick, new Vector3(e.Position.X, e.Position.Y, e.Position.Z));
            };
            Parser.FireNadeEnded += (sender, e) =>
            {
                // Searches only the current round, or the discarded bucket when that round has no
                // entry.
                GrenadeEvent? grenadeEvent = GetCurrentRoundData().GrenadeEvents
                    .FirstOrDefault(ge => ge.Positions.FirstOrDefault().Value == new Vector3(e.Position.X, e.Position.Y, e.Position.Z));
                if (grenadeEvent != null)
                {
                    grenadeEvent.Positions.Add(Parser.CurrentTick, new Vector3(e.Position.X, e.Position.Y, e.Position.Z));
                }
                else
                {
                    Logger.Warning("Could not find starting grenade event for {e}", e);
                }
            };
            // Plant, planted, defused, abort-plant and exploded events carry the site, defuse
            // begin and abort carry HasKit, and the other field stays null.
            Parser.BombBeginPlant += (_, e) => AddBombEvent(BombEventType.BombPlanting, e.Player, bombSite: e.Site);
            Parser.BombPlanted += (_, e) => AddBombEvent(BombEventType.BombPlanted, e.Player, bombSite: e.Site);
            Parser.BombBeginDefuse += (_, e) => AddBombEvent(BombEventType.BombDefusing, e.Player, hasKit: e.HasKit);
            Parser.BombDefused += (_, e) => AddBombEvent(BombEventType.BombDefused, e.Player, bombSite: e.Site);
            Parser.BombAbortPlant += (_, e) => AddBombEvent(BombEventType.BombPlantingCancelled, e.Player, bombSite: e.Site);
            Parser.BombAbortDefuse += (_, e) => AddBombEvent(BombEventType.BombDefusingCancelled, e.Player, hasKit: e.HasKit);
            Parser.BombExploded += (_, e) => AddBombEvent(BombEventType.BombExploded, e.Player, bombSite: e.Site);
        }

        private void PlayerPositionChanged(object? sender, PlayerPositionChangedEventArgs e)
        {
            // Skipping dead players and bots means positions stop at death and bots never appear
            // in RoundLocations.
            if (!e.Player.IsAlive || e.Player.IsBot())
            {
                return;
            }

            PlayerRoundMovement movement = GetPlayerRoundMovement(e.Player.SteamId);
            // A second update for the same player in one tick throws and stops the analysis rather
            // than overwriting the earlier position.
            if (movement.Positions.ContainsKey(Parser.CurrentTick))
            {
                throw new Exception($"Invalid movement data in Tick: {Parser.CurrentTick}, Round: {_matchAnalyzer.CurrentRound}");
            }
            movement.Positions.Add(Parser.CurrentTick, new Vector3(e.Player.Position.X, e.Player.Position.Y, e.Player.Position.Z));
        }
        
        private void PlayerViewDirectionChanged(object? sender, PlayerViewDirectionChangedEventArgs e)
        {
            if (!e.Player.IsAlive || e.Player.IsBot())
            {
                return;
            }
            
            PlayerRoundMovement movement = GetPlayerRoundMovement(e.Player.SteamId);
            if (movement.Angles.ContainsKey(Parser.CurrentTick))
            {
                throw new Exception($"Invalid movement data in Tick: {Parser.CurrentTick}, Round: {_matchAnalyzer.CurrentRound}");
            }
            movement.Angles.Add(Parser.CurrentTick, new Vector2(e.Player.ViewDirectionX, e.Player.ViewDirectionY));
        }

        /// <summary>
        /// The entity id must already be mapped, or the dictionary lookup in GetProjectile throws.
        /// Class name and model index are overwritten on every update, so the last values win.
        /// </summary>
        private void ProjectilePositionChanged(object? sender, ProjectilePositionChangedEventArgs e)
        {
            GrenadeEvent grenadeEvent = GetProjectile(e.Projectile.EntityId);
            grenadeEvent.ServerClassName = e.Projectile.ServerClassName;
            grenadeEvent.ModelIndex = e.Projectile.ModelIndex;
            grenadeEvent.Positions.Add(Parser.CurrentTick, new Vector3(e.Projectile.Position.X, e.Projectile.Position.Y, e.Projectile.Position.Z));
        }

        public override void TearDown()
        {
        }

        /// <summary>
        /// The round comes from MatchAnalyzer.CurrentRound.
        /// </summary>
        public RoundData GetCurrentRoundData()
        {
            return GetRoundData(_matchAnalyzer.CurrentRound);
        }

        /**
         * If DemoInfo does not contain the round, return a "default" which usually isn't used
         */
        public RoundData GetRoundData(int round)
        {
            if (!RoundData.ContainsKey(round))
            {
                return DiscardedRoundEvents;
            }

            return RoundData[round];
        }

        /// <summary>
        /// Get-or-create by SteamId with a linear scan, keeping one movement entry per player per
        /// round.
        /// </summary>
        public PlayerRoundMovement GetPlayerRoundMovement(long steamId)
        {
            RoundData round = GetCurrentRoundData();
            if (round.RoundLocations.All(m => m.SteamId != steamId))
            {
                round.RoundLocations.Add(new PlayerRoundMovement(steamId));
            }

            return round.RoundLocations.FirstOrDefault(r => r.SteamId == steamId);
        }

        /// <summary>
        /// Get-or-create within the current round only. An id seen again after the round changes
        /// becomes a new event in the new round's list.
        /// </summary>
        public GrenadeEvent GetGrenadeEvent(int id)
        {
            RoundData round = GetCurrentRoundData();
            if (round.GrenadeEvents.All(g => g.Id != id))
            {
                round.GrenadeEvents.Add(new GrenadeEvent(id));
            }

            return round.GrenadeEvents.FirstOrDefault(g => g.Id == id);
        }
        
        /// <summary>
        /// Same as GetGrenadeEvent, but the id is resolved through _entityProjectile. A projectile
        /// still flying across a round change therefore has its path split between two rounds under
        /// the same id.
        /// </summary>
        public GrenadeEvent GetProjectile(int entityId)
        {
            RoundData round = GetCurrentRoundData();
            int id = _entityProjectile[entityId];
            if (round.GrenadeEvents.All(g => g.Id != id))
            {
                round.GrenadeEvents.Add(new GrenadeEvent(id));
            }

            return round.GrenadeEvents.FirstOrDefault(g => g.Id == id);
        }
        
        /// <summary>
        /// Stamped with the parser's current tick and stored in the current round, or in the
        /// discarded bucket when that round has no entry.
        /// </summary>
        public void AddBombEvent(BombEventType type, Player p, bool? hasKit = null, char? bombSite = null)
        {
            GetCurrentRoundData().BombEvents.Add(new BombEvent(Parser.CurrentTick, type, p.SteamId, hasKit, bombSite));
        }
    }
}
