/*
 * Records for module requirements, per-module results, and a report that tallies those results by
 * each entry's Issue.
 */
using System.Linq;

namespace ICRebuild.Core;

public enum AdaptationIssue
{
    None,
    // A VersionLocked module on a client other than the audited version.
    VersionMismatch,
    // A module that RequiresSdkOffsets, on a client without them.
    MissingSdkOffsets,
    // A signature not found, or not unique where RequireUnique.
    SignatureFailed,
}

public enum Adaptation { Audited, Adapted, Blocked }

/// <summary>
/// RequireUnique defaults to true when omitted.
/// </summary>
public sealed record SignatureRequirement(string Name, string Signature, string AuditedRva, bool RequireUnique = true);

public sealed record ModuleAdaptationSpec(
    int FeatureId,
    string FeatureName,
    bool VersionLocked,
    bool RequiresSdkOffsets,
    string Evidence,
    SignatureRequirement[] Signatures);

public sealed record ModuleAdaptationEntry(
    int FeatureId,
    string FeatureName,
    bool VersionLocked,
    AdaptationIssue Issue,
    Adaptation AdaptationState,
    string Summary,
    string Evidence,
    string[] FailedSignatures);

public sealed record AdaptationReport(
    string ClientVersion,
    string AuditedVersion,
    bool VersionMatches,
    ModuleAdaptationEntry[] Entries)
{
    /// <summary>
    /// Each entry lands in exactly one count, so ReadyCount plus BlockedCount always equals
    /// Entries.Length; AdaptationState is never consulted.
    /// </summary>
    public int ReadyCount => Entries.Count(e => e.Issue == AdaptationIssue.None);
    public int BlockedCount => Entries.Count(e => e.Issue != AdaptationIssue.None);
}
