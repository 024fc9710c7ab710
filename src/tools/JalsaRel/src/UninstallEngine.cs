namespace QuameNo.Uninstaller;

public sealed class UninstallEngine
{
    private readonly UninstallRequest request;
    private readonly UninstallLogger logger;

    public UninstallEngine(UninstallRequest request, UninstallLogger logger)
    {
        this.request = request;
        this.logger = logger;
    }

    public void Apply(Action<string, int> report)
    {
        report("正在检查安装目录", 5);
        var plan = UninstallPlanner.Build(request);
        logger.Info($"卸载模式：{plan.Mode}，安装目录：{plan.InstallRoot}");

        if (plan.DeleteInstallRoot)
        {
            report("正在删除安装目录", 30);
            DeletePath(plan.InstallRoot);
        }
        else
        {
            report("正在保留用户数据", 20);
            foreach (var relativePath in plan.PreserveRelativePaths)
            {
                MovePath(Combine(plan.InstallRoot, relativePath), Combine(plan.PreservedDataDir, relativePath));
            }

            report("正在删除程序文件", 50);
            foreach (var relativePath in plan.DeleteRelativePaths)
            {
                DeletePath(Combine(plan.InstallRoot, relativePath));
            }
        }

        if (plan.CleanupDuix)
        {
            report("正在清理本地数字人引擎", 80);
            var duixDir = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "QuameNo", "duix");
            try
            {
                DeletePath(duixDir);
            }
            catch (Exception error)
            {
                logger.Error(error);
            }
        }

        report("卸载完成", 100);
    }

    private static string Combine(string root, string relativePath)
    {
        return Path.Combine(root, relativePath.Replace('\\', Path.DirectorySeparatorChar));
    }

    private void MovePath(string source, string target)
    {
        var isFile = File.Exists(source);
        if (!isFile && !Directory.Exists(source))
        {
            return;
        }

        DeletePath(target);
        Directory.CreateDirectory(Path.GetDirectoryName(target));
        if (isFile)
        {
            File.Move(source, target);
        }
        else
        {
            Directory.Move(source, target);
        }
        logger.Info($"已移动：{source} -> {target}");
    }

    private void DeletePath(string path)
    {
        if (File.Exists(path))
        {
            File.Delete(path);
        }
        else if (Directory.Exists(path))
        {
            Directory.Delete(path, recursive: true);
        }
        else
        {
            return;
        }
        logger.Info($"已删除：{path}");
    }
}
