namespace SyneRex
{
    public partial class MainForm
    {
        /// <summary>
        /// The startup connection is posted, so that the window has finished showing behind the
        /// startup dialog (Mono raises Shown inside Show, before the window is painted).
        /// </summary>
        private void MainForm_Shown(object sender, EventArgs e)
        {
            BeginInvoke(new Action(ConnectAtStartup));
        }

        /// <summary>
        /// AutoConnect runs on a background thread while the startup dialog is shown modally; the
        /// dialog closes when AutoConnect returns.
        /// </summary>
        private void ConnectAtStartup()
        {
            bool useEnglish = _uiLanguage != UiLanguage.Simplified;
            _startupLoadProgressForm = new StartupLoadProgressForm(useEnglish);
            StartupLoadProgressForm progressForm = _startupLoadProgressForm;
            // Started once the dialog has a window, so its BeginInvoke calls have a target.
            progressForm.Shown += (s, args) => new Thread(() =>
            {
                progressForm.SetProgress(useEnglish ? "Connecting to the controller" : "正在连接控制器", 10);
                bool connected = serial.AutoConnect();
                progressForm.SetProgress(connected ? (useEnglish ? "Connected" : "已连接") : (useEnglish ? "No controller found" : "未找到控制器"), 100);
                progressForm.BeginInvoke(new Action(() =>
                {
                    progressForm.AllowClose();
                    progressForm.Close();
                }));
            }) { IsBackground = true, Name = "Startup connect" }.Start();
            progressForm.ShowDialog(this);
            progressForm.Dispose();
            _startupLoadProgressForm = null;
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            serial.AutoReconnectEnabled = false;
            serial.ClosePort();
        }

        /// <summary>
        /// OnConnected and OnDisconnected arrive off the UI thread.
        /// </summary>
        private void ShowMachineConnectionLater(string? portName)
        {
            if (IsDisposed || !IsHandleCreated) return;
            BeginInvoke(new Action(() => ShowMachineConnection(portName)));
        }

        /// <param name="portName">The connected port, or null when no controller is connected.</param>
        private void ShowMachineConnection(string? portName)
        {
            tsLblMachineConn.Text = portName == null ? "控制器未连接" : "控制器已连接：" + portName;
        }
    }
}
