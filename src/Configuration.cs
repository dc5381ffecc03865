/*
 * Normalize turns null collections into empty ones and gives every feature in Features.All exactly
 * one value. It drops unknown ids, trims the block sets, sets DashMode for configs that lack one,
 * and then publishes a new SettingsSnapshot. Value and Published read only that snapshot, so they
 * return the field's initial snapshot until Normalize first runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Dalamud.Configuration;
using ICRebuild.Core;
using Newtonsoft.Json;

namespace ICRebuild;

[Serializable]
public sealed class Configuration : IPluginConfiguration
{
    public int Version { get; set; } = 1;
    public Dictionary<int, float> Values { get; set; } = [];
    public HashSet<int> Requested { get; set; } = [];
    public HashSet<uint> BlockedTimelines { get; set; } = [];
    public HashSet<uint> BlockedStatuses { get; set; } = [StatusCatalog.LockedInCombat];
    public bool BlockListed { get; set; } = true;
    public DashFilterMode? DashMode { get; set; }
    public float KnockSeconds { get; set; }
    public string MovementListGameVersion { get; set; } = "";
    public bool ShowServiceBar { get; set; } = true;

    /// <summary>
    /// Initial snapshot with empty values and timelines, zero knock seconds and BlockListed mode.
    /// </summary>
    private SettingsSnapshot published = new(new Dictionary<int, float>(), [], true, 0,
        DashFilterMode.BlockListed, null);

    // Game-thread readers take one field read and keep the local; the whole
    // object is swapped under a single write, so no caller mixes Values
    // from one tick with BlockedTimelines from another.
    [JsonIgnore]
    public SettingsSnapshot Published => Volatile.Read(ref published);

    public float Value(int id) => Published.Value(id);

    public void Normalize()
    {
        // Deserialized JSON can leave these null, and the RemoveWhere and indexer calls below need
        // real collections.
        Values ??= [];
        Requested ??= [];
        BlockedTimelines ??= [];
        BlockedStatuses ??= [StatusCatalog.LockedInCombat];
        // Only statuses this build offers as block candidates survive.
        BlockedStatuses.RemoveWhere(id => !StatusCatalog.AuditedBlockCandidates.Contains(id));
        foreach (var feature in Features.All)
        {
            // Each known feature's stored value, or its Default when there is none, goes through
            // FiniteClamp with that feature's Min, Max and Default.
            Values[feature.Id] = Policies.FiniteClamp(
                Values.GetValueOrDefault(feature.Id, feature.Default),
                feature.Min, feature.Max, feature.Default);
        }

        // ToArray collects the keys before any Remove, so the loop never walks the dictionary it
        // is changing.
        foreach (var id in Values.Keys.Where(id => !Features.All.Any(f => f.Id == id)).ToArray())
            Values.Remove(id);
        Requested.RemoveWhere(id => !Features.All.Any(f => f.Id == id));
        KnockSeconds = Policies.FiniteClamp(KnockSeconds, 0f, 5f, 0f);
        BlockedTimelines.Remove(0);
        // Drop ids outside the ushort range.
        BlockedTimelines.RemoveWhere(x => x > ushort.MaxValue);
        // Migrate a config that predates the dash knob: an empty block-list
        // becomes All, otherwise the block-list flag says which mode it was.
        DashMode ??= BlockedTimelines.Count == 0 ? DashFilterMode.All
                   : BlockListed ? DashFilterMode.BlockListed : DashFilterMode.AllLocal;
        // Any value that isn't a defined mode falls back to AllLocal.
        if (!Enum.IsDefined(DashMode.Value)) DashMode = DashFilterMode.AllLocal;
        Version = 2;
        // This runs after every repair, so each new snapshot is built from fully normalized
        // fields.
        Volatile.Write(ref published, new SettingsSnapshot(Values, BlockedTimelines, BlockListed,
            KnockSeconds, DashMode.Value, BlockedStatuses));
    }
}
