/*
 * One test per job, through Configuration and AdaptationReport as the host joins them, then the
 * dash-mode migration's branches.
 */
using ICRebuild;
using ICRebuild.Core;
using Newtonsoft.Json;
using Xunit;

namespace ICRebuild.Tests;

public sealed class JobTests
{
    [Fact]
    public void Normalize_repairs_a_stored_config_that_saves_back_without_the_snapshot()
    {
        // Normalize should give NaN for id 1 feature 1's default of 1, clamp 99 for id 2 to its
        // maximum of 30, and drop id 7, which Features.All lacks.
        var config = JsonConvert.DeserializeObject<Configuration>("""
            { "Values": { "1": NaN, "2": 99, "7": 1 }, "Requested": null, "BlockedTimelines": [0, 5, 70000],
              "BlockedStatuses": [77], "KnockSeconds": -1 }
            """)!;
        // A null Requested comes back empty, only timeline 5 of the three survives, the unlisted
        // status 77 gives way to LockedInCombat, and a negative KnockSeconds rises to 0.
        config.Normalize();

        Assert.Equal(new() { [1] = 1f, [2] = 30f }, config.Values);
        Assert.Empty(config.Requested);
        Assert.Equal([5u], config.BlockedTimelines);
        Assert.Equal([StatusCatalog.LockedInCombat], config.BlockedStatuses);
        Assert.Equal(0f, config.KnockSeconds);
        Assert.Equal(DashFilterMode.BlockListed, config.DashMode);
        // The saved JSON must hold no Published key, so the snapshot is rebuilt rather than
        // stored, and it must read back with Version 2.
        var saved = JsonConvert.SerializeObject(config);
        Assert.DoesNotContain("Published", saved);
        Assert.Equal(2, JsonConvert.DeserializeObject<Configuration>(saved)!.Version);
    }

    [Fact]
    public void Readers_see_the_initial_snapshot_until_Normalize_publishes_a_fixed_one()
    {
        // Until Normalize runs, Value and Published read the initial snapshot, which holds no
        // values, so both report 0 despite the fields set here.
        var config = new Configuration { Values = { [1] = 1.5f }, KnockSeconds = 9 };
        Assert.Equal(0f, config.Value(1));
        Assert.Equal(0f, config.Published.KnockSeconds);

        config.Normalize();
        var published = config.Published;
        // Edits made after publishing must not reach the snapshot, which keeps 1.5, an empty
        // timeline set, and KnockSeconds of 9 published as 5.
        config.Values[1] = 2f;
        config.BlockedTimelines.Add(5);

        Assert.Same(published, config.Published);
        Assert.Equal(1.5f, config.Value(1));
        Assert.Equal(5f, published.KnockSeconds);
        Assert.Empty(published.BlockedTimelines);
        Assert.Equal([StatusCatalog.LockedInCombat], published.BlockedStatuses);
    }

    [Fact]
    public void Report_counts_entries_by_Issue_alone()
    {
        // The None entry counts as ready though its state reads Blocked, and the other two count
        // as blocked whatever their states.
        var report = JsonConvert.DeserializeObject<AdaptationReport>("""
            { "Entries": [ { "Issue": "None", "AdaptationState": "Blocked" },
              { "Issue": "VersionMismatch", "AdaptationState": "Adapted" },
              { "Issue": "SignatureFailed", "AdaptationState": "Audited" } ] }
            """)!;
        Assert.Equal(1, report.ReadyCount);
        Assert.Equal(2, report.BlockedCount);
    }

    [Fact]
    public void Normalize_migrates_or_repairs_the_dash_mode()
    {
        // Returns the mode that Normalize publishes for the given legacy flag, stored mode and
        // timelines.
        static DashFilterMode Mode(bool blockListed, DashFilterMode? mode, params uint[] timelines)
        {
            var config = new Configuration { BlockListed = blockListed, DashMode = mode, BlockedTimelines = [.. timelines] };
            config.Normalize();
            return config.Published.DashMode;
        }

        // With no stored mode, an empty block list gives All, and a non-empty one gives
        // BlockListed when the flag is set and AllLocal when it is not.
        Assert.Equal(DashFilterMode.All, Mode(true, null));
        // Timeline 0 is dropped before the migration looks at the block list.
        Assert.Equal(DashFilterMode.All, Mode(true, null, 0));
        Assert.Equal(DashFilterMode.BlockListed, Mode(true, null, 5));
        Assert.Equal(DashFilterMode.AllLocal, Mode(false, null, 5));
        // A stored defined mode is kept, while an undefined value such as 42 becomes AllLocal even
        // with the flag set.
        Assert.Equal(DashFilterMode.All, Mode(false, DashFilterMode.All, 5));
        Assert.Equal(DashFilterMode.AllLocal, Mode(true, (DashFilterMode)42));
    }
}
