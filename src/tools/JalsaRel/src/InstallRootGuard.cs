namespace QuameNo.Uninstaller;

public static class InstallRootGuard
{
    public static void EnsureSafeInstallRoot(string installRoot)
    {
        if (string.IsNullOrWhiteSpace(installRoot) || !Path.IsPathRooted(installRoot))
        {
            throw new InvalidOperationException($"安装目录不是绝对路径，已拒绝卸载：{installRoot}");
        }

        var fullPath = Path.GetFullPath(installRoot);
        if (fullPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).Length
            <= Path.GetPathRoot(fullPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).Length)
        {
            throw new InvalidOperationException($"安装目录是磁盘根目录，已拒绝卸载：{installRoot}");
        }

        if (!File.Exists(Path.Combine(fullPath, "QuameNo.exe")))
        {
            throw new InvalidOperationException($"安装目录中没有 QuameNo.exe，已拒绝卸载：{installRoot}");
        }
    }
}
