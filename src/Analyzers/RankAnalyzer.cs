/*
 * Collects rank-change events from the demo parser into a list. Setup subscribes the handler and
 * TearDown removes it; each event is copied into a RankUpdate, logged at debug level and appended,
 * so only events raised between the two calls are recorded.
 */
using System.Collections.Generic;
using DemoAnalyzer.Data;
using DemoInfo;
using Serilog;

namespace DemoAnalyzer.Analyzers
{
    public class RankAnalyzer : GenericDemoAnalyzer
    {
        public override void Setup()
        {
            Parser.RankUpdate += Parser_RankUpdate;
        }

        public override void TearDown()
        {
            Parser.RankUpdate -= Parser_RankUpdate;
        }

        private void Parser_RankUpdate(object? sender, RankUpdateEventArgs e)
        {
            RankUpdate rankUpdate = new RankUpdate()
            {
                SteamId = e.SteamId,
                RankOld = e.RankOld,
                RankNew = e.RankNew,
                WinCount = e.WinCount,
                RankChange = e.RankChange
            };
            Logger.Debug("Rank Update {@RankUpdate}", rankUpdate);
            // Entries keep arrival order, and repeated events for one SteamId each add their own
            // entry.
            RankUpdates.Add(rankUpdate);
        }

        /// <summary>
        /// Setup and TearDown never clear this list, so entries survive teardown.
        /// </summary>
        public List<RankUpdate> RankUpdates { get; set; } = new List<RankUpdate>();
    }
}
