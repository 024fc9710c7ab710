/*
 * Shows a fixed dialog for choosing preserve or full uninstall. The start button builds a request
 * from the selected radio button and runs the engine on a worker thread. Progress comes back to
 * the UI through Report. On success only the close button stays active. On failure the error is
 * logged, its log path is shown and the controls are enabled again.
 */
namespace QuameNo.Uninstaller;

public sealed class UninstallerWindow : Form
{
    private readonly string installRoot;
    private readonly RadioButton preserveMode = new();
    private readonly RadioButton fullMode = new();
    private readonly Button primaryButton = new();
    private readonly Button closeButton = new();
    private readonly Label statusLabel = new();
    private readonly Label detailLabel = new();
    private readonly ProgressBar progressBar = new();

    public UninstallerWindow(string installRoot)
    {
        this.installRoot = installRoot;
        InitializeComponent();
        UpdatePrimaryButtonState();
    }

    private void InitializeComponent()
    {
        Text = "QuameNo 卸载工具";
        StartPosition = FormStartPosition.CenterScreen;
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        ClientSize = new Size(520, 360);
        Font = new Font("Microsoft YaHei UI", 9);

        var iconPath = Path.Combine(AppContext.BaseDirectory, "JalsaRel.ico");
        if (File.Exists(iconPath))
        {
            Icon = new Icon(iconPath);
        }

        var title = new Label
        {
            Text = "选择卸载方式",
            Font = new Font(Font.FontFamily, 15, FontStyle.Bold),
            Location = new Point(28, 24),
            Size = new Size(440, 32),
        };

        preserveMode.Text = "卸载 QuameNo，保留我的数据";
        preserveMode.Checked = true;
        preserveMode.Location = new Point(32, 74);
        preserveMode.Size = new Size(440, 24);
        preserveMode.CheckedChanged += (_, _) => UpdatePrimaryButtonState();
        var preserveDetail = new Label
        {
            Text = "保留账号、授权、工程数据、配置、模型等，方便重新安装后继续使用。",
            ForeColor = Color.FromArgb(88, 94, 108),
            Location = new Point(56, 102),
            Size = new Size(430, 22),
        };

        fullMode.Text = "彻底卸载 QuameNo 和本地引擎";
        fullMode.Location = new Point(32, 142);
        fullMode.Size = new Size(440, 24);
        fullMode.CheckedChanged += (_, _) => UpdatePrimaryButtonState();
        var fullDetail = new Label
        {
            Text = "删除程序、本地模型、缓存数据，并尝试清理 QuameNo 接管的本地数字人引擎。",
            ForeColor = Color.FromArgb(148, 62, 62),
            Location = new Point(56, 170),
            Size = new Size(430, 22),
        };

        statusLabel.Text = "准备卸载";
        statusLabel.Location = new Point(32, 224);
        statusLabel.Size = new Size(440, 22);
        progressBar.Location = new Point(32, 250);
        progressBar.Size = new Size(456, 18);
        progressBar.Minimum = 0;
        progressBar.Maximum = 100;
        detailLabel.Text = installRoot;
        detailLabel.ForeColor = Color.FromArgb(88, 94, 108);
        detailLabel.Location = new Point(32, 276);
        detailLabel.Size = new Size(456, 22);

        primaryButton.Text = "开始卸载";
        primaryButton.Location = new Point(292, 324);
        primaryButton.Size = new Size(92, 28);
        primaryButton.Click += async (_, _) => await RunUninstallAsync();
        closeButton.Text = "取消";
        closeButton.Location = new Point(396, 324);
        closeButton.Size = new Size(92, 28);
        closeButton.Click += (_, _) => Close();
        Controls.AddRange(
        [
            title,
            preserveMode,
            preserveDetail,
            fullMode,
            fullDetail,
            statusLabel,
            progressBar,
            detailLabel,
            primaryButton,
            closeButton,
        ]);
    }

    private async Task RunUninstallAsync()
    {
        // Disables the radio buttons and both buttons so the mode can't change mid-run and the
        // window can't be closed mid-run.
        SetRunning(true);
        var logger = new UninstallLogger(installRoot);
        try
        {
            // Anything other than full mode maps to preserve mode, and preserve is checked by
            // default.
            var mode = fullMode.Checked ? UninstallMode.Full : UninstallMode.PreserveUserData;
            var request = new UninstallRequest(
                Mode: mode,
                InstallRoot: installRoot,
                AppExePath: Path.Combine(installRoot, "QuameNo.exe"),
                PreservedDataDir: Path.Combine(installRoot, "QuameNoUserData"),
                DeleteModels: mode == UninstallMode.Full,
                DeleteDuix: mode == UninstallMode.Full,
                DeleteUserData: mode == UninstallMode.Full);
            var engine = new UninstallEngine(request, logger);
            // Apply runs off the UI thread, so Report is called from the worker thread and has to
            // marshal.
            await Task.Run(() => engine.Apply(Report));
            statusLabel.Text = "卸载完成";
            detailLabel.Text = mode == UninstallMode.PreserveUserData
                ? $"已保留数据：{request.PreservedDataDir}"
                : $"卸载日志：{logger.LogPath}";
            // The close button is re-enabled here because SetRunning(false) is called only on
            // failure.
            closeButton.Text = "完成";
            closeButton.Enabled = true;
            primaryButton.Visible = false;
        }
        catch (Exception error)
        {
            logger.Error(error);
            statusLabel.Text = "卸载失败";
            detailLabel.Text = $"日志：{logger.LogPath}";
            MessageBox.Show(error.Message, "QuameNo 卸载", MessageBoxButtons.OK, MessageBoxIcon.Error);
            // Lets the user pick a mode again and retry.
            SetRunning(false);
        }
    }

    private void Report(string message, int progress)
    {
        if (InvokeRequired)
        {
            // Invoke blocks the worker until the UI thread has applied the update.
            Invoke(() => Report(message, progress));
            return;
        }
        statusLabel.Text = message;
        // Clamps to the bar's 0–100 range, so 150 shows as 100 and -5 shows as 0.
        progressBar.Value = Math.Max(progressBar.Minimum, Math.Min(progress, progressBar.Maximum));
    }

    private void SetRunning(bool running)
    {
        preserveMode.Enabled = !running;
        fullMode.Enabled = !running;
        // The start button is enabled only when not running and a mode is selected.
        primaryButton.Enabled = !running && CanStart();
        closeButton.Enabled = !running;
    }

    private void UpdatePrimaryButtonState()
    {
        primaryButton.Enabled = CanStart();
    }

    private bool CanStart()
    {
        // Returns true whenever either radio button is selected.
        return preserveMode.Checked || fullMode.Checked;
    }
}
