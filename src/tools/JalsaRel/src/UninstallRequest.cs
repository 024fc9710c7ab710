/*
 * Defines the two uninstall modes and the immutable request that the planner reads.
 */
namespace QuameNo.Uninstaller;

public enum UninstallMode
{
    PreserveUserData,
    Full,
}

public sealed record UninstallRequest(
    UninstallMode Mode,
    string InstallRoot,
    string AppExePath,
    string PreservedDataDir,
    bool DeleteModels,
    bool DeleteDuix,
    bool DeleteUserData);
