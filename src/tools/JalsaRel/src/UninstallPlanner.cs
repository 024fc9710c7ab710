/*
 * Turns an uninstall request into a plan of what to keep and what to remove. The install root is
 * checked before either mode is planned, and the plan's shape depends on the mode. Full mode
 * removes the whole install root. Preserve mode gives fixed lists of relative paths to keep and to
 * delete, and it keeps the install root itself.
 */
namespace QuameNo.Uninstaller;

public sealed record UninstallPlan(
    UninstallMode Mode,
    string InstallRoot,
    string PreservedDataDir,
    IReadOnlyList<string> PreserveRelativePaths,
    IReadOnlyList<string> DeleteRelativePaths,
    bool CleanupDuix,
    bool DeleteInstallRoot);

public static class UninstallPlanner
{
    /// <summary>
    /// Paths are relative to the install root and use backslashes. All of them lie under the
    /// resources directory, which the delete list also names.
    /// </summary>
    private static readonly string[] PreserveModePreservedPaths =
    [
        @"resources\quameno\data",
        @"resources\quameno\.env.local",
        @"resources\quameno\runtime\models",
        @"resources\quameno\runtime\fonts",
        @"resources\quameno\assets\fonts",
    ];

    /// <summary>
    /// Program files, Chromium runtime files and the resources directory, removed in preserve mode.
    /// </summary>
    private static readonly string[] PreserveModeDeletedPaths =
    [
        "QuameNo.exe",
        "QuameNoUpdater.exe",
        "JalsaRel.exe",
        "resources",
        "locales",
        "swiftshader",
        "vk_swiftshader.dll",
        "vulkan-1.dll",
        "chrome_100_percent.pak",
        "chrome_200_percent.pak",
        "icudtl.dat",
        "libEGL.dll",
        "libGLESv2.dll",
        "resources.pak",
        "snapshot_blob.bin",
        "v8_context_snapshot.bin",
    ];

    public static UninstallPlan Build(UninstallRequest request)
    {
        // Runs for both modes, before any plan is returned.
        InstallRootGuard.EnsureSafeInstallRoot(request.InstallRoot);
        // In full mode both path lists are empty because DeleteInstallRoot covers everything.
        if (request.Mode == UninstallMode.Full)
        {
            return new UninstallPlan(
                Mode: request.Mode,
                InstallRoot: request.InstallRoot,
                PreservedDataDir: request.PreservedDataDir,
                PreserveRelativePaths: [],
                DeleteRelativePaths: [],
                CleanupDuix: request.DeleteDuix,
                DeleteInstallRoot: true);
        }

        // Preserve mode sets CleanupDuix to false even when the request's DeleteDuix is true.
        return new UninstallPlan(
            Mode: request.Mode,
            InstallRoot: request.InstallRoot,
            PreservedDataDir: request.PreservedDataDir,
            PreserveRelativePaths: PreserveModePreservedPaths,
            DeleteRelativePaths: PreserveModeDeletedPaths,
            CleanupDuix: false,
            DeleteInstallRoot: false);
    }
}
