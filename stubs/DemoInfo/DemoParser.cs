// Stand-in for the DemoInfo demo parser. It reads no .dem file: its input is a plain text list of
// parser steps, one a line, that ParseToEnd plays in order. See README.md for the format.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace DemoInfo;

public class DemoParser
{
    private readonly Stream _input;
    /// <summary>
    /// The same SteamId or EntityId always gives the same object, so listeners may compare by reference.
    /// </summary>
    private readonly Dictionary<long, Player> _players = new();
    private readonly Dictionary<int, Projectile> _projectiles = new();

    public DemoParser(Stream input)
    {
        _input = input;
    }

    /// <summary>
    /// Map, the clan names and the scores can be set here by the input's parser lines; in DemoInfo
    /// they are read-only and come from the demo itself.
    /// </summary>
    public string Map { get; set; }
    public string CTClanName { get; set; }
    public string TClanName { get; set; }
    public int CTScore { get; set; }
    public int TScore { get; set; }
    public int CurrentTick { get; set; }
    public int CurrentRound { get; set; }
    /// <summary>
    /// CurrentTime is kept as set and need not agree with CurrentTick; DemoInfo derives it from the
    /// tick and the demo's tick interval.
    /// </summary>
    public float CurrentTime { get; set; }

    public event EventHandler<MatchStartedEventArgs> MatchStarted;
    public event EventHandler<RoundStartedEventArgs> RoundStart;
    public event EventHandler<RoundEndedEventArgs> RoundEnd;
    public event EventHandler<RoundOfficiallyEndedEventArgs> RoundOfficiallyEnd;
    public event EventHandler<LastRoundHalfEventArgs> LastRoundHalf;
    public event EventHandler<WinPanelMatchEventArgs> WinPanelMatch;
    public event EventHandler<TeamScoreChangeEventArgs> TeamScoreChange;
    public event EventHandler<RoundMVPEventArgs> RoundMVP;
    public event EventHandler<PlayerKilledEventArgs> PlayerKilled;
    public event EventHandler<PlayerHurtEventArgs> PlayerHurt;
    public event EventHandler<PlayerTeamEventArgs> PlayerTeam;
    public event EventHandler<PlayerBindEventArgs> PlayerBind;
    public event EventHandler<PlayerPositionChangedEventArgs> PlayerPositionChanged;
    public event EventHandler<PlayerViewDirectionChangedEventArgs> PlayerViewDirectionChanged;
    public event EventHandler<EventArgs> WeaponFired;
    public event EventHandler<ProjectileEventArgs> NewProjectile;
    public event EventHandler<ProjectileEventArgs> ProjectileLeft;
    public event EventHandler<ProjectilePositionChangedEventArgs> ProjectilePositionChanged;
    public event EventHandler<NadeEventArgs> SmokeNadeStarted;
    public event EventHandler<NadeEventArgs> SmokeNadeEnded;
    public event EventHandler<NadeEventArgs> FireNadeStarted;
    public event EventHandler<NadeEventArgs> FireNadeEnded;
    public event EventHandler<BombEventArgs> BombBeginPlant;
    public event EventHandler<BombEventArgs> BombPlanted;
    public event EventHandler<BombEventArgs> BombDefused;
    public event EventHandler<BombEventArgs> BombAbortPlant;
    public event EventHandler<BombEventArgs> BombExploded;
    public event EventHandler<BombDefuseEventArgs> BombBeginDefuse;
    public event EventHandler<BombDefuseEventArgs> BombAbortDefuse;
    public event EventHandler<RankUpdateEventArgs> RankUpdate;

    /// <summary>
    /// Plays every line of the input. A line that can't be read throws InvalidDataException with its
    /// number; what a listener throws passes through unchanged.
    /// </summary>
    public void ParseToEnd()
    {
        using var reader = new StreamReader(_input);
        int lineNumber = 0;
        for (string line; (line = reader.ReadLine()) != null;)
        {
            lineNumber++;
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith('#'))
                continue;

            Delegate handler = null;
            object target;
            try
            {
                target = words[0] switch
                {
                    "parser" => this,
                    "player" => ParseValue(typeof(Player), FirstValue(words, "SteamId")),
                    "projectile" => ParseValue(typeof(Projectile), FirstValue(words, "EntityId")),
                    _ => NewEventArgs(words[0], out handler)
                };
                foreach (string word in words.Skip(1))
                    SetProperty(target, word);
            }
            catch (Exception e)
            {
                throw new InvalidDataException($"Line {lineNumber}: {e.Message}", e);
            }
            handler?.GetType().GetMethod("Invoke")!.Invoke(handler, BindingFlags.DoNotWrapExceptions, null, new[] { this, target }, null);
        }
    }

    private static string FirstValue(string[] words, string name)
    {
        string prefix = name + "=";
        return words.Length > 1 && words[1].StartsWith(prefix) ? words[1][prefix.Length..] : throw new FormatException($"{words[0]} needs {prefix} first");
    }

    private object NewEventArgs(string name, out Delegate handler)
    {
        EventInfo info = GetType().GetEvent(name) ?? throw new FormatException($"'{name}' names no event");
        // A field-like event keeps its handlers in a private field of the same name.
        handler = (Delegate)GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(this);
        return Activator.CreateInstance(info.EventHandlerType!.GetGenericArguments()[0]);
    }

    private void SetProperty(object target, string word)
    {
        string[] pair = word.Split('=', 2);
        PropertyInfo property = target.GetType().GetProperty(pair[0]);
        if (property?.CanWrite != true || pair.Length < 2)
            throw new FormatException($"'{pair[0]}' names no property of {target.GetType().Name}");
        property.SetValue(target, ParseValue(property.PropertyType, pair[1]));
    }

    private object ParseValue(Type type, string text)
    {
        type = Nullable.GetUnderlyingType(type) ?? type;
        if (type == typeof(Player))
            return GetOrAdd(_players, long.Parse(text, CultureInfo.InvariantCulture), id => new Player { SteamId = id });
        if (type == typeof(Projectile))
            return GetOrAdd(_projectiles, int.Parse(text, CultureInfo.InvariantCulture), id => new Projectile { EntityId = id });
        if (type == typeof(Vector))
        {
            float[] xyz = text.Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            return new Vector { X = xyz[0], Y = xyz[1], Z = xyz[2] };
        }
        return type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    private static T GetOrAdd<TKey, T>(Dictionary<TKey, T> items, TKey id, Func<TKey, T> create)
    {
        return items.TryGetValue(id, out T item) ? item : items[id] = create(id);
    }
}
