/*
 * STAND-IN piece for the runtime: Mono never raises SerialPort.DataReceived. While the port is
 * open, this pump polls BytesToRead and, when bytes wait, raises the event through SerialPort's
 * internal OnDataReceived(SerialDataReceivedEventArgs), as the .NET Framework runtime does. Only
 * the example and the tests start it, and only on Mono; it ends when the port is closed. Raise fires
 * the event once, which the tests use to fire it after the port has closed.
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

        private static readonly MethodInfo OnDataReceived = typeof(SerialPort).GetMethod("OnDataReceived",
            BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(SerialDataReceivedEventArgs) }, null);
        private static readonly object[] CharsReceived = { Activator.CreateInstance(typeof(SerialDataReceivedEventArgs),
            BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { SerialData.Chars }, null) };

        /// <summary>Raises DataReceived on the port once, open or not, as the runtime's event thread does.</summary>
        public static void Raise(SerialPort port) => OnDataReceived.Invoke(port, CharsReceived);

        public static void Start(SerialPort port)
        {
            new Thread(() =>
            {
                try
                {
                    while (port.IsOpen)
                    {
                        if (port.BytesToRead > 0) Raise(port);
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
