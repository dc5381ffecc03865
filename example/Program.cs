/*
 * The host's part: loads a stored configuration, repairs it, prints what game-thread code reads and
 * the JSON saved back; with a second file, tallies an adaptation report.
 */
using System;
using System.IO;
using ICRebuild;
using ICRebuild.Core;
using Newtonsoft.Json;

var config = JsonConvert.DeserializeObject<Configuration>(File.ReadAllText(args[0]))!;
config.Normalize();
foreach (var feature in Features.All)
    Console.WriteLine($"{feature.Name}: {config.Value(feature.Id)}");
var snapshot = config.Published;
Console.WriteLine($"DashMode {snapshot.DashMode}, KnockSeconds {snapshot.KnockSeconds}, " +
    $"timelines [{string.Join(", ", snapshot.BlockedTimelines)}], statuses [{string.Join(", ", snapshot.BlockedStatuses)}]");
Console.WriteLine(JsonConvert.SerializeObject(config, Formatting.Indented));
if (args.Length > 1)
{
    var report = JsonConvert.DeserializeObject<AdaptationReport>(File.ReadAllText(args[1]))!;
    Console.WriteLine($"Ready {report.ReadyCount}, blocked {report.BlockedCount}");
}
