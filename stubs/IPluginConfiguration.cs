/*
 * Stand-in for the plug-in host's interface, which no registry serves and which can't run here:
 * only the member Configuration implements.
 */
namespace Dalamud.Configuration;

public interface IPluginConfiguration
{
    int Version { get; set; }
}
