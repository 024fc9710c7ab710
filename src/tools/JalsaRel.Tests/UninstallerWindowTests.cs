namespace QuameNo.Uninstaller.Tests;

public sealed class UninstallerWindowTests : IDisposable
{
    private readonly string tempRoot = Path.Combine(Path.GetTempPath(), $"JalsaRelTests-{Guid.NewGuid():N}");
    private readonly string installRoot;
    private readonly string duixDir;

    public UninstallerWindowTests()
    {
        installRoot = Path.Combine(tempRoot, "QuameNo");
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(tempRoot, "local"));
        duixDir = Path.Combine(tempRoot, "local", "QuameNo", "duix");
        WriteFile(Path.Combine(installRoot, "QuameNo.exe"), "exe");
        WriteFile(Path.Combine(installRoot, "resources", "quameno", "data", "projects.db"), "projects");
        WriteFile(Path.Combine(installRoot, "resources", "quameno", ".env.local"), "new env");
        WriteFile(Path.Combine(installRoot, "locales", "zh-CN.pak"), "locale");
        WriteFile(Path.Combine(installRoot, "unlisted.txt"), "stays");
        WriteFile(Path.Combine(duixDir, "engine.bin"), "duix");
    }

    public void Dispose()
    {
        Directory.Delete(tempRoot, recursive: true);
    }

    [Fact]
    public void PreserveModeMovesUserDataAndDeletesProgramFiles()
    {
        var preserved = Path.Combine(installRoot, "QuameNoUserData");
        WriteFile(Path.Combine(preserved, "resources", "quameno", ".env.local"), "old env");

        var texts = RunWindow(installRoot, full: false);

        Assert.Contains($"已保留数据：{preserved}", texts);
        Assert.Equal("projects", File.ReadAllText(Path.Combine(preserved, "resources", "quameno", "data", "projects.db")));
        Assert.Equal("new env", File.ReadAllText(Path.Combine(preserved, "resources", "quameno", ".env.local")));
        Assert.False(File.Exists(Path.Combine(installRoot, "QuameNo.exe")));
        Assert.False(Directory.Exists(Path.Combine(installRoot, "resources")));
        Assert.False(Directory.Exists(Path.Combine(installRoot, "locales")));
        Assert.True(File.Exists(Path.Combine(installRoot, "unlisted.txt")));
        Assert.True(Directory.Exists(duixDir));
    }

    [Fact]
    public void FullModeDeletesInstallRootAndDuixAndLogsTheRun()
    {
        var texts = RunWindow(installRoot + Path.DirectorySeparatorChar, full: true);

        Assert.False(Directory.Exists(installRoot));
        Assert.False(Directory.Exists(duixDir));
        var logPath = texts.Single(text => text.StartsWith("卸载日志：")).Substring("卸载日志：".Length);
        Assert.Contains(" INFO ", File.ReadAllText(logPath));
    }

    private static List<string> RunWindow(string root, bool full)
    {
        SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
        using var window = new UninstallerWindow(root);
        window.Show();
        window.Controls.OfType<RadioButton>().Single(button => button.Text.StartsWith(full ? "彻底" : "卸载")).Checked = true;
        window.Controls.OfType<Button>().Single(button => button.Text == "开始卸载").PerformClick();
        var labels = window.Controls.OfType<Label>().ToList();
        using var closeErrorBox = new System.Windows.Forms.Timer { Interval = 100, Enabled = true };
        closeErrorBox.Tick += (_, _) => Application.OpenForms.Cast<Form>().Where(form => form != window).ToList().ForEach(form => form.Close());
        var deadline = DateTime.Now.AddSeconds(30);
        while (labels.All(label => label.Text is not ("卸载完成" or "卸载失败")) && DateTime.Now < deadline)
        {
            Application.DoEvents();
            Thread.Sleep(10);
        }
        return labels.Select(label => label.Text).ToList();
    }

    private static void WriteFile(string path, string content)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, content);
    }
}
