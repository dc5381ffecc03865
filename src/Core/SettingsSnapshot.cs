/*
 * The dash filter modes and the immutable settings snapshot that Configuration publishes for
 * game-thread readers.
 */
using System.Collections.Frozen;
using System.Collections.Generic;

namespace ICRebuild.Core;

public enum DashFilterMode { All, AllLocal, BlockListed }

public sealed class SettingsSnapshot(IReadOnlyDictionary<int, float> values, IEnumerable<uint> blockedTimelines,
    bool blockListed, float knockSeconds, DashFilterMode dashMode, IEnumerable<uint>? blockedStatuses)
{
    // Frozen copies, so later edits to the Configuration's collections never reach a published snapshot.
    public IReadOnlyDictionary<int, float> Values { get; } = values.ToFrozenDictionary();
    public IReadOnlySet<uint> BlockedTimelines { get; } = blockedTimelines.ToFrozenSet();
    public bool BlockListed { get; } = blockListed;
    public float KnockSeconds { get; } = knockSeconds;
    public DashFilterMode DashMode { get; } = dashMode;
    // Null, as in the initial snapshot, means no blocked statuses.
    public IReadOnlySet<uint> BlockedStatuses { get; } = (blockedStatuses ?? []).ToFrozenSet();

    public float Value(int id) => Values.GetValueOrDefault(id);
}
