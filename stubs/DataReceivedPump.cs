/*
 * STAND-IN piece for the runtime: Mono never raises SerialPort.DataReceived. While the port is
 * open, this pump polls BytesToRead and, when bytes wait, raises the event through SerialPort's
 * internal OnDataReceived(SerialDataReceivedEventArgs), as the .NET Framework runtime does. Only
 * the example and the tests start it, and only on Mono; it ends when the port is closed.
 */
using System;
using System.IO.Ports;
using System.Reflection;
using System.Threading;

namespace Stubs
{
    public static class DataReceivedPump
    {
        public static bool IsMono => Type.GetType("Mono.Runtime") != null;

        public static void Start(SerialPort port)
        {
            var raise = typeof(SerialPort).GetMethod("OnDataReceived", BindingFlags.NonPublic | BindingFlags.Instance,
                null, new[] { typeof(SerialDataReceivedEventArgs) }, null);
            var args = Activator.CreateInstance(typeof(SerialDataReceivedEventArgs), BindingFlags.NonPublic | BindingFlags.Instance,
                null, new object[] { SerialData.Chars }, null);
            new Thread(() =>
            {
                try
                {
                    while (port.IsOpen)
                    {
                        if (port.BytesToRead > 0) raise.Invoke(port, new[] { args });
                        else Thread.Sleep(5);
                    }
                }
                catch (Exception)
                {
                    // The port was closed between the check and the read.
                }
            }) { IsBackground = true }.Start();
        }
    }
}
