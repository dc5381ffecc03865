/*
 * This build's feature and status catalogues, and the clamp that Normalize puts stored values
 * through.
 */
using System;
using System.Collections.Frozen;
using System.Collections.Generic;

namespace ICRebuild.Core;

public sealed record Feature(int Id, string Name, float Default, float Min, float Max);

public static class Features
{
    public static readonly IReadOnlyList<Feature> All =
    [
        new(1, "Movement speed", 1f, 0.5f, 2f),
        new(2, "Dash distance", 10f, 0f, 30f),
    ];
}

public static class StatusCatalog
{
    // This build's id for the locked-in-combat status.
    public const uint LockedInCombat = 1;
    public static readonly FrozenSet<uint> AuditedBlockCandidates = [LockedInCombat];
}

public static class Policies
{
    // NaN or an infinity has no place in the range, so it takes the fallback rather than a bound.
    public static float FiniteClamp(float value, float min, float max, float fallback) =>
        float.IsFinite(value) ? Math.Clamp(value, min, max) : fallback;
}
