/*
 * Shows a small fixed dialog while startup data is read from the MCU. It holds an optional logo, a
 * title, a status line, a 0-100 progress bar and a grey detail line, with all text in English or
 * Chinese, chosen once at construction. Callers on any thread push updates through SetProgress,
 * and the window refuses to close until AllowClose has been called.
 */
using SyneRex.Hardware;

namespace SyneRex;

internal sealed class StartupLoadProgressForm : Form
{
    private readonly Label titleLabel;
    private readonly Label messageLabel;
    private readonly Label detailLabel;
    private readonly PictureBox logoPictureBox;
    private readonly ProgressBar progressBar;
    private readonly bool useEnglish;
    private bool allowClose;

    /// <summary>
    /// The layout has five rows. The logo row is 190 px when a logo loads and 0 px otherwise, and
    /// the client area shrinks from 620x360 to 420x150 to match; the detail row takes whatever
    /// space remains.
    /// </summary>
    public StartupLoadProgressForm(bool useEnglish)
    {
        this.useEnglish = useEnglish;
        AutoScaleMode = AutoScaleMode.Font;
        Image logo = AppBranding.LoadLogoImage();
        ClientSize = logo == null ? new Size(420, 150) : new Size(620, 360);
        ControlBox = false;
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = useEnglish ? "Startup Load" : "启动加载";
        Font = SystemFonts.MessageBoxFont;

        Icon icon = AppBranding.LoadIcon();
        if (icon != null) Icon = icon;

        TableLayoutPanel layout = new()
        {
            ColumnCount = 1,
            Dock = DockStyle.Fill,
            Padding = new Padding(22, 18, 22, 18),
            RowCount = 5
        };
        layout.RowStyles.Add(new RowStyle(
            SizeType.Absolute,
            logo == null ? 0 : 190));
        layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 30));
        layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 26));
        layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 32));
        layout.RowStyles.Add(new RowStyle(SizeType.Percent, 100));

        logoPictureBox = new PictureBox
        {
            AutoSize = false,
            BackColor = Color.White,
            Dock = DockStyle.Fill,
            Image = logo,
            Margin = new Padding(0, 0, 0, 10),
            SizeMode = PictureBoxSizeMode.Zoom,
            Visible = logo != null
        };
        titleLabel = new Label
        {
            AutoSize = false,
            Dock = DockStyle.Fill,
            Font = new Font(Font, FontStyle.Bold),
            Text = useEnglish ? "Loading data from MCU..." : "正在从MCU加载数据...",
            TextAlign = ContentAlignment.MiddleLeft
        };
        messageLabel = new Label
        {
            AutoSize = false,
            Dock = DockStyle.Fill,
            Text = useEnglish ? "Preparing to read" : "准备读取",
            TextAlign = ContentAlignment.MiddleLeft
        };
        progressBar = new ProgressBar
        {
            Dock = DockStyle.Fill,
            Minimum = 0,
            Maximum = 100,
            Style = ProgressBarStyle.Blocks,
            Value = 0
        };
        detailLabel = new Label
        {
            AutoSize = false,
            Dock = DockStyle.Fill,
            ForeColor = SystemColors.GrayText,
            Text = string.Empty,
            TextAlign = ContentAlignment.MiddleLeft
        };

        layout.Controls.Add(logoPictureBox, 0, 0);
        layout.Controls.Add(titleLabel, 0, 1);
        layout.Controls.Add(messageLabel, 0, 2);
        layout.Controls.Add(progressBar, 0, 3);
        layout.Controls.Add(detailLabel, 0, 4);
        Controls.Add(layout);
    }

    /// <summary>
    /// Calls from other threads are re-posted to the UI thread with BeginInvoke and return at once,
    /// and nothing happens after disposal. Percent is clamped to the bar's range, so 150 shows 100
    /// and -5 shows 0, and a blank message falls back to a localized default.
    /// </summary>
    public void SetProgress(string message, int percent, string detail = null)
    {
        if (IsDisposed)
        {
            return;
        }

        if (InvokeRequired)
        {
            BeginInvoke(() => SetProgress(message, percent, detail));
            return;
        }

        int clamped = Math.Clamp(percent, progressBar.Minimum, progressBar.Maximum);
        messageLabel.Text = string.IsNullOrWhiteSpace(message)
            ? (useEnglish ? "Loading" : "正在加载")
            : message;
        detailLabel.Text = detail ?? string.Empty;
        progressBar.Value = clamped;
        // Repainting and pumping messages here lets the dialog update even when the UI thread is
        // busy loading between calls.
        Refresh();
        Application.DoEvents();
    }

    /// <summary>
    /// Must be called before Close; otherwise OnFormClosing cancels every close request, including
    /// the user's.
    /// </summary>
    public void AllowClose()
    {
        allowClose = true;
    }

    /// <summary>
    /// Detaches the logo before disposing it, so the PictureBox never draws a disposed image.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            Image logo = logoPictureBox.Image;
            logoPictureBox.Image = null;
            logo?.Dispose();
        }

        base.Dispose(disposing);
    }

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        if (!allowClose)
        {
            e.Cancel = true;
            return;
        }

        base.OnFormClosing(e);
    }
}
