using System;
using System.Collections.Generic;
using System.Linq;
using DemoAnalyzer.Analyzers;
using DemoInfo;
using Serilog;

namespace DemoAnalyzer;
/// <summary>
/// Joins analyzers to one parser and runs a demo through them.
/// </summary>
public class Analyzer
{
    private readonly List<GenericDemoAnalyzer> _analyzers = new List<GenericDemoAnalyzer>();
    public DemoParser Parser { get; }

    public Analyzer(DemoParser parser)
    {
        Parser = parser;
    }

    /// <summary>
    /// Each analyzer logs through the global Serilog logger, tagged with its own type.
    /// </summary>
    public T AddAnalyzer<T>(T analyzer) where T : GenericDemoAnalyzer
    {
        analyzer.Parser = Parser;
        analyzer.Analyzer = this;
        analyzer.Logger = Log.ForContext(analyzer.GetType());
        _analyzers.Add(analyzer);
        return analyzer;
    }

    public T GetRequiredAnalyzer<T>() where T : GenericDemoAnalyzer
    {
        return _analyzers.OfType<T>().FirstOrDefault()
            ?? throw new InvalidOperationException($"No {typeof(T).Name} was added to the analyzer");
    }

    /// <summary>
    /// Sets up every analyzer in the order added, plays the whole demo, then tears them down.
    /// </summary>
    public void Analyze()
    {
        _analyzers.ForEach(analyzer => analyzer.Setup());
        Parser.ParseToEnd();
        _analyzers.ForEach(analyzer => analyzer.TearDown());
    }
}
