/*
 * Creates one uninstall log file per logger under a QuameNo folder in the temp directory, then
 * appends timestamped INFO lines and ERROR lines holding the full exception text.
 */
namespace QuameNo.Uninstaller;

public sealed class UninstallLogger
{
    private readonly string logPath;

    public UninstallLogger(string installRoot)
    {
        var tempRoot = Path.Combine(Path.GetTempPath(), "QuameNo");
        Directory.CreateDirectory(tempRoot);
        // The file name carries the local time to the second, so two loggers made in the same
        // second share one file and both append to it.
        logPath = Path.Combine(tempRoot, $"uninstall-{DateTime.Now:yyyyMMdd-HHmmss}.log");
    }

    public string LogPath => logPath;

    public void Info(string message)
    {
        File.AppendAllText(logPath, $"[{DateTime.Now:O}] INFO {message}{Environment.NewLine}");
    }

    public void Error(Exception error)
    {
        File.AppendAllText(logPath, $"[{DateTime.Now:O}] ERROR {error}{Environment.NewLine}");
    }
}
