namespace QuameNo.Uninstaller.Tests;

public sealed class InstallRootGuardTests
{
    [Fact]
    public void UnsafeInstallRootsAreRefusedBeforeAnythingIsDeleted()
    {
        var notInstalled = Path.Combine(Path.GetTempPath(), $"JalsaRelTests-{Guid.NewGuid():N}");
        var resources = Directory.CreateDirectory(Path.Combine(notInstalled, "resources")).FullName;
        try
        {
            (string Root, string Reason)[] unsafeRoots =
            [
                (Root: "", Reason: "不是绝对路径"),
                (Root: "  ", Reason: "不是绝对路径"),
                (Root: "QuameNo", Reason: "不是绝对路径"),
                (Root: Path.GetPathRoot(Path.GetTempPath()), Reason: "磁盘根目录"),
                (Root: notInstalled, Reason: "没有 QuameNo.exe"),
            ];
            foreach (var (root, reason) in unsafeRoots)
            {
                var error = Assert.Throws<InvalidOperationException>(() => UninstallPlanner.Build(Request(root)));
                Assert.Contains(reason, error.Message);
                Assert.Contains(root, error.Message);
            }

            var engine = new UninstallEngine(Request(notInstalled), new UninstallLogger(notInstalled));
            Assert.Throws<InvalidOperationException>(() => engine.Apply((_, _) => { }));
            Assert.True(Directory.Exists(resources));
        }
        finally
        {
            Directory.Delete(notInstalled, recursive: true);
        }
    }

    private static UninstallRequest Request(string installRoot)
    {
        return new UninstallRequest(
            Mode: UninstallMode.Full,
            InstallRoot: installRoot,
            AppExePath: Path.Combine(installRoot, "QuameNo.exe"),
            PreservedDataDir: Path.Combine(installRoot, "QuameNoUserData"),
            DeleteModels: true,
            DeleteDuix: true,
            DeleteUserData: true);
    }
}
