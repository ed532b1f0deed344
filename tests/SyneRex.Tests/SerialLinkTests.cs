/*
 * Tests SerialPortManager over a real serial link: socat joins two pseudo-terminals, the manager
 * opens one end, and the test reads and writes raw frames on the other end through farEnd.
 * ReadFrame, Write and Frame implement the frame layout on the test's side, so a test can check
 * what the manager sent and script the replies it gets. Every process that is started goes into
 * processes. Dispose stops them all after closing the manager's port and the far end, then removes
 * the temporary folder that holds the pty links.
 */
using System.Diagnostics;
using SyneRex.Hardware;
using Xunit;

namespace SyneRex.Tests;

/// <summary>
/// SerialPortManager on a socat pty pair. The test drives the far end itself, except for
/// AutoConnect, which finds the controller stand-in (stubs/controller.py) among the ports.
/// Needs stubs/ptyioctl.so preloaded (test.sh does it) and socat.
/// </summary>
public sealed class SerialLinkTests : IDisposable
{
    private readonly string dir = Path.Combine(Path.GetTempPath(), "synerex-link-" + Guid.NewGuid().ToString("N"));
    private readonly List<Process> processes = new();
    private readonly SerialPortManager manager = new SerialPortManager();
    /// <summary>
    /// OpenPair sets this field; a test that never calls OpenPair leaves it null, and Dispose
    /// allows for that.
    /// </summary>
    private FileStream? farEnd;

    public SerialLinkTests() => Directory.CreateDirectory(dir);

    public void Dispose()
    {
        manager.AutoReconnectEnabled = false;
        manager.ClosePort();
        farEnd?.Dispose();
        foreach (Process process in processes) Stop(process);
        Directory.Delete(dir, true);
    }

    [Fact]
    public void SendCommandSyncReturnsTheResultPayload()
    {
        OpenPair();
        Task<byte[]> device = Task.Run(() =>
        {
            // The command frame arrives as 0x55 0xAA, type 0x01, length 3, then the command byte
            // and its two payload bytes, so command[4] is the command byte that both replies must
            // echo.
            byte[] command = ReadFrame();
            Write(0x02, command[4], (byte)ACK_STATUS.ACK_OK);
            // An ACK frame of type 0x02 is followed by a result frame of type 0x03. The result's
            // bytes after its status, 7 8 9, are the payload the manager is expected to keep.
            Write(0x03, command[4], (byte)RESULT_STATUS.RES_OK, 7, 8, 9);
            return command;
        });

        // SendCommandSync blocks until the result arrives, while the scripted far end answers on a
        // pool thread.
        Assert.True(manager.SendCommandSync(0x21, new byte[] { 1, 2 }));
        Assert.Equal(new byte[] { 7, 8, 9 }, manager.GetLastResultPayloadSnapshot());
        Assert.True(device.Wait(5000));
        Assert.Equal(new byte[] { 0x55, 0xAA, 0x01, 3, 0x21, 1, 2 }, device.Result.Take(7));
    }

    [Fact]
    public void NackOrNoAnswerFailsWithLastSyncError()
    {
        OpenPair();
        // The far end answers only this first command, with a negative ACK and no result.
        Task device = Task.Run(() => Write(0x02, ReadFrame()[4], (byte)ACK_STATUS.ACK_INVALID));
        Assert.False(manager.SendCommandSync(0x22, null, 2000));
        Assert.Equal("ACK=ACK_INVALID", manager.LastSyncError);
        Assert.True(device.Wait(5000));

        // Nothing answers this second command, so the 300 ms wait for an ACK runs out.
        Assert.False(manager.SendCommandSync(0x23, null, 300));
        Assert.Equal("等待ACK超时(300ms)", manager.LastSyncError);
    }

    [Fact]
    public void BadCrcFrameIsDroppedAndTheNextFrameRead()
    {
        OpenPair();
        using ManualResetEventSlim received = new ManualResetEventSlim();
        List<string> errors = new();
        List<byte> commands = new();
        manager.OnError += message => { lock (errors) errors.Add(message); };
        manager.OnCommandFromMcu += (cmd, payload) => { commands.Add(cmd); received.Set(); };

        // The frame carries command 0x31 and one byte. Flipping every bit of its last byte, the
        // CRC's high byte, makes the check fail.
        byte[] bad = Frame(0x05, 0x31, 1);
        bad[bad.Length - 1] ^= 0xFF;
        // Both frames go out in one write so that the good frame directly follows the bad one.
        // bad.Length * 2 is the total length because both frames hold two data bytes.
        farEnd!.Write(bad.Concat(Frame(0x05, 0x32, 1)).ToArray(), 0, bad.Length * 2);
        farEnd.Flush();

        Assert.True(received.Wait(5000));
        Assert.Equal(new byte[] { 0x32 }, commands);
        // The bad frame yields exactly one error and no command; only 0x32 reaches
        // OnCommandFromMcu.
        lock (errors) Assert.Equal(new[] { "CRC error frame dropped" }, errors);
    }

    [Fact]
    public void AutoConnectClaimsTheControllerAndHeartbeatsThatStopDisconnect()
    {
        const string port = "/dev/ttyUSB7";
        // The script gets the port path on its command line, and the test waits only until that
        // path exists.
        Process controller = Start("python3", $"\"{UpdaterTests.RepositoryFile("stubs/controller.py")}\" {port}");
        WaitFor(() => File.Exists(port));
        string? connectedPort = null;
        manager.OnConnected += name => connectedPort = name;

        // Other ports (such as an idle /dev/ttyS0) may be probed first, about 10 s each.
        Assert.True(manager.AutoConnect(), manager.LastSyncError);
        Assert.Equal(port, connectedPort);

        manager.AutoReconnectEnabled = false;
        using ManualResetEventSlim disconnected = new ManualResetEventSlim();
        manager.OnDisconnected += disconnected.Set;
        // While the controller runs, 1.5 s without a disconnect shows the link holds. Once the
        // controller is stopped, the disconnect must be reported within 10 s.
        Thread.Sleep(1500);
        Assert.False(disconnected.IsSet, "heartbeats were missed");
        Stop(controller);
        Assert.True(disconnected.Wait(10000));
        Assert.False(manager.IsConnected);
    }

    private void OpenPair()
    {
        string port = Path.Combine(dir, "port"), far = Path.Combine(dir, "far");
        Start("socat", $"pty,raw,echo=0,link={port} pty,raw,echo=0,link={far}");
        WaitFor(() => File.Exists(port) && File.Exists(far));
        // A buffer size of 1 makes the FileStream unbuffered, so each Write reaches the pty at
        // once and each Read returns what has arrived.
        farEnd = new FileStream(far, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
        Assert.True(manager.OpenPort(port));
    }

    private Process Start(string file, string arguments)
    {
        Process process = Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false })!;
        processes.Add(process);
        return process;
    }

    /// <summary>
    /// SIGTERM, so that the controller stand-in stops its socat too.
    /// </summary>
    private static void Stop(Process process)
    {
        // Process.Kill sends SIGKILL on Linux, which the process cannot handle, so it serves only
        // as the fallback after 5 s.
        if (!process.HasExited) Process.Start("kill", "-TERM " + process.Id)!.WaitForExit();
        if (!process.WaitForExit(5000)) process.Kill();
    }

    private static void WaitFor(Func<bool> condition)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!condition())
        {
            // The assertion inside the loop fails the test after 10 s instead of letting it wait
            // forever.
            Assert.True(watch.ElapsedMilliseconds < 10000, "timed out");
            Thread.Sleep(50);
        }
    }

    private byte[] ReadFrame()
    {
        // The head is 0x55 0xAA, type and length. The rest is length data bytes plus the two CRC
        // bytes.
        byte[] head = ReadExactly(4);
        return head.Concat(ReadExactly(head[3] + 2)).ToArray();
    }

    private byte[] ReadExactly(int count)
    {
        byte[] buffer = new byte[count];
        // A pty read may return fewer bytes than asked for, so the loop goes on until count bytes
        // are in.
        for (int read = 0; read < count;) read += farEnd!.Read(buffer, read, count - read);
        return buffer;
    }

    private void Write(byte type, params byte[] data)
    {
        byte[] frame = Frame(type, data);
        farEnd!.Write(frame, 0, frame.Length);
        farEnd.Flush();
    }

    /// <summary>
    /// 0x55 0xAA, type, length, data, CRC-16 (0xA001 reflected, 0xFFFF start) low byte first.
    /// </summary>
    private static byte[] Frame(byte type, params byte[] data)
    {
        byte[] body = new[] { type, (byte)data.Length }.Concat(data).ToArray();
        ushort crc = 0xFFFF;
        foreach (byte value in body)
        {
            crc ^= value;
            for (int bit = 0; bit < 8; bit++) crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
        }

        // The CRC covers type, length and data, but not the 0x55 0xAA start.
        return new byte[] { 0x55, 0xAA }.Concat(body).Concat(new[] { (byte)crc, (byte)(crc >> 8) }).ToArray();
    }
}
