/*
 * Wraps one SerialPort. A connect call stores the port settings in properties and opens the port
 * with them. Incoming bytes are read as they arrive and passed to ReceiveData subscribers, and
 * WriteBuf sends raw bytes. Both directions are logged to the console as hex through
 * ConvertHelper. IsOpenState holds the outcome of the last connect or disconnect call.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;

namespace Common
{
    public class SerialPortHelper
    {
        //接收数据监听
        public delegate void ReceiveDataEnventHandler(IEnumerable<byte> readBytes);

        public event ReceiveDataEnventHandler ReceiveData;
        private readonly object syncRoot;

        /// <summary>
        /// 初始化实例
        /// </summary>
        public SerialPortHelper()
        {
            // The handler is attached once here, before any connect, so reopening the port does
            // not add a second subscription.
            serialPort.DataReceived += SerialPort_DataReceived;
            syncRoot = new object();
        }

        /// <returns>串口是否打开</returns>
        public bool IsOpenState { get; private set; }

        public string ComPort { get; set; }
        public int ComBaudRate { get; set; }
        public Parity ComParity { get; set; }
        public int ComDataBis { get; set; }
        public StopBits ComStopBits { get; set; }

        //连接端口                  
        public readonly SerialPort serialPort = new SerialPort();

        /// <summary>
        /// 开启监听
        /// </summary>
        /// <param name="portName"></param>
        /// <param name="baudRate"></param>
        /// <param name="parity"></param>
        /// <param name="dataBits"></param>
        /// <param name="stopBits"></param>
        /// <returns></returns>
        public bool Connect(string portName, int baudRate = 9600, Parity parity = Parity.None, int dataBits = 8, StopBits stopBits = StopBits.One)
        {
            ComPort = portName;
            ComBaudRate = baudRate;
            ComParity = parity;
            ComDataBis = dataBits;
            ComStopBits = stopBits;
            // Connect() reads these properties, so this overload only saves them first.
            return Connect();
        }

        public bool Connect()
        {
            // SerialPort refuses a new PortName while it is open, so an open port is closed before
            // the settings are applied.
            if (serialPort.IsOpen) serialPort.Close();
            try
            {
                //设置串口
                serialPort.PortName = ComPort;
                //设置波特率
                serialPort.BaudRate = ComBaudRate;
                //设置校验位
                serialPort.Parity = ComParity;
                //设置数据位
                serialPort.DataBits = ComDataBis;
                //设置停止位
                serialPort.StopBits = ComStopBits;
                serialPort.ReadBufferSize = 8192;
                //打开监听
                serialPort.Open();
                serialPort.DiscardInBuffer(); //丢弃来自串口驱动程序的接收缓冲区的数据
                IsOpenState = true;
                return true;
            }
            catch
            {
                // Any failure, such as a missing port or an invalid setting, leaves IsOpenState
                // false and is reported only through the return value.
                IsOpenState = false;
                return false;
            }
        }

        /// <summary>
        /// 关闭监听
        /// </summary>
        /// <returns></returns>
        public bool Disconnect()
        {
            IsOpenState = false;
            if (serialPort.IsOpen) serialPort.Close();
            return true;
        }

        /// <summary>
        /// 接收数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // SerialPort raises this event on a worker thread, so ReceiveData subscribers run off
            // the UI thread and must marshal any control updates.
            if (serialPort.IsOpen)
            {
                // Only the bytes buffered at this moment are read, so the array length matches
                // what the driver already holds.
                var readBytes = new byte[serialPort.BytesToRead];
                serialPort.Read(readBytes, 0, readBytes.Length);
                Console.WriteLine("Rx : " + ConvertHelper.ByteArrayToString(readBytes));
                ReceiveData?.Invoke(readBytes);
                return;
            }

            try
            {
                serialPort.DiscardInBuffer(); //丢弃来自串口驱动程序的接收缓冲区的数据
            }
            catch (InvalidOperationException)
            {
                // The port is already closed, so there is no buffer left to discard.
            }
        }

        /// <summary>
        /// 写入数据[连续]
        /// </summary>
        public void WriteBuf(byte[] wBytes)
        {
            try
            {
                // Errors are logged and rethrown, so a closed port or a write timeout still
                // reaches the caller.
                serialPort.Write(wBytes, 0, wBytes.Length);
                Console.WriteLine("Tx : " + ConvertHelper.ByteArrayToString(wBytes));
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
        }
    }
}
