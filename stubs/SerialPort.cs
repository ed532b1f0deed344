// Stand-in for the DataReceived event of System.IO.Ports.SerialPort, which Mono never raises on
// Linux (bytes do arrive: BytesToRead and Read work). Inside namespace SyneRex this class wins the
// name lookup over `using System.IO.Ports`; Open starts a background thread that polls
// BytesToRead while the port stays open and raises DataReceived when bytes wait.
using System.IO.Ports;

namespace SyneRex
{
    public class SerialPort : System.IO.Ports.SerialPort
    {
        private const int PollIntervalMs = 5;
        private int openCount;

        public new event SerialDataReceivedEventHandler? DataReceived;

        public new void Open()
        {
            base.Open();
            int generation = Interlocked.Increment(ref openCount);
            new Thread(() => PollReceived(generation)) { IsBackground = true, Name = "SerialPort poll " + PortName }.Start();
        }

        private void PollReceived(int generation)
        {
            // A thread from an earlier Open stops once the port has been closed or reopened.
            while (IsOpen && generation == Volatile.Read(ref openCount))
            {
                try
                {
                    if (BytesToRead > 0)
                    {
                        DataReceived?.Invoke(this, null!);
                    }
                }
                catch (Exception)
                {
                    // The port was closed while it was polled; the loop condition ends the thread.
                }

                Thread.Sleep(PollIntervalMs);
            }
        }
    }
}
