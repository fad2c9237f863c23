/*
 * Builds command frames for a body-composition module on a serial port and decodes its replies
 * into status and result objects that are handed out through events. Each outgoing frame starts
 * with 0x55, carries its total length in byte 1 and a command in byte 2, and ends with a checksum
 * that makes all its bytes add to 0 modulo 256. The two mode setters send through
 * WriteBytesWithAck on a worker thread, which resends until the receive path clears the matching
 * ack flag. Received bytes go through ProtocolAnalysis into a cache, where ProtocolRecursion finds
 * 0xAA frames checked by the same length and checksum rules, decodes them by command byte into
 * weightStatus, impedanceStatus or the three BMH05108 result objects, and raises an event. Every
 * send and every valid frame received is written with a timestamp to Logs.
 */
using Bmb05106Models;
using Common;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Bmb05106BLL
{
    /// <summary>
    /// One instance keeps the receive cache, the two ack flags and the latest decoded values
    /// between calls. Replies must therefore reach ProtocolAnalysis on the same instance that sent
    /// the commands, or WriteBytesWithAck never sees its ack cleared.
    /// </summary>
    public class SerialBmh05106
    {
        /// <summary>
        /// Filled by each valid 0xA1 reply and passed as the sender of whichever weight update
        /// event the module number selects.
        /// </summary>
        public WeightStatus weightStatus;
        /// <summary>
        /// Holds both what was last requested (txImMode and txImFreq, written by SetImpedanceMode)
        /// and what the last 0xB1 reply reported. The requested mode decides which segment layout
        /// that reply is decoded with.
        /// </summary>
        public ImpedanceStatus impedanceStatus;

        /// <summary>
        /// Set true by WriteBytesWithAck when a weight mode frame goes out, and set false by
        /// ProtocolRecursion when a valid 0xA0 reply arrives; true means the sender is still
        /// waiting.
        /// </summary>
        private bool gbvAckSetWeightMode;
        /// <summary>
        /// The same handshake for impedance mode frames, cleared by a valid 0xB0 reply.
        /// </summary>
        private bool gbvAckSetImpedanceMode;
        /// <summary>
        /// Smallest length accepted on receive: header, length, command, one byte and checksum.
        /// While fewer bytes than this are buffered, a parse pass ends and waits for more.
        /// </summary>
        private const int frameLenMin = 5;
        /// <summary>
        /// Largest length byte accepted on receive; a length byte outside 5 to 128 makes the parser
        /// drop two bytes and search again.
        /// </summary>
        private const int frameLenMax = 128;
        /// <summary>
        /// Start byte of incoming frames; outgoing frames begin with 0x55 instead.
        /// </summary>
        private const byte frameHeader = 0xAA;

        /// <summary>
        /// The weight and impedance event pairs are chosen by the module number passed to
        /// ProtocolAnalysis: 0 for this pair, then 1, 2, 3 and 4 in declaration order. Each is
        /// raised with the status object as sender and null args, and a module number outside 0 to
        /// 4 raises none of them.
        /// </summary>
        public event EventHandler WeightStatusUpdateEvent05106;
        public event EventHandler ImpedanceStatusUpdateEvent05106;

        /// <summary>
        /// Module 1.
        /// </summary>
        public event EventHandler WeightStatusUpdateEvent05108;
        public event EventHandler ImpedanceStatusUpdateEvent05108;

        /// <summary>
        /// Module 2.
        /// </summary>
        public event EventHandler WeightStatusUpdateEvent05108_Body270;
        public event EventHandler ImpedanceStatusUpdateEvent05108_Body270;

        /// <summary>
        /// Module 3.
        /// </summary>
        public event EventHandler WeightStatusUpdateEvent05108_TwoLegs;
        public event EventHandler ImpedanceStatusUpdateEvent05108_TwoLegs;

        /// <summary>
        /// Module 4.
        /// </summary>
        public event EventHandler WeightStatusUpdateEvent05108_TwoArms;
        public event EventHandler ImpedanceStatusUpdateEvent05108_TwoArms;

        /// <summary>
        /// Raised for every valid 0xD0 frame whatever the module number, with bmh05108_Body270 as
        /// sender.
        /// </summary>
        public event EventHandler BMH05108Body270UpdateEvent;
        /// <summary>
        /// Raised for every valid 0xD1 frame, with bmh05108_TwoLegs as sender.
        /// </summary>
        public event EventHandler BMH05108Body140UpdateEvent_TwoLegs;
        /// <summary>
        /// Raised for every valid 0xD2 frame, with bmh05108_TwoArms as sender.
        /// </summary>
        public event EventHandler BMH05108Body140UpdateEvent_TwoArms;

        /// <summary>
        /// Outcome of the last WriteBytesWithAck run. The single-shot senders do not touch it, and
        /// an early return for a closed port leaves the previous value in place.
        /// </summary>
        public ComResultEnum ComResult { get; set; }

        /// <summary>
        /// Each entry is one formatted line from AddLog; nothing in this class removes entries.
        /// </summary>
        public Queue<string> Logs { get; } = new Queue<string>();


        /// <summary>
        /// Sends the 5-byte weight mode command with the mode as its payload byte, and awaits the
        /// retry loop on a worker thread so the caller is not blocked during the ack polling. When
        /// the await completes, ComResult holds Pass or Fail for this send.
        /// </summary>
        public async Task SetWeightMode(SerialPortHelper serialPort, WeightModes mode)
        {
            // A closed port only adds a log line; the method returns a completed task without
            // sending anything.
            if (!serialPort.IsOpenState)
            {
                AddLog("请先打开串口");
                return;
            }
            // Layout: 0x55 start, total length 5, command 0xA0, mode byte, then a checksum slot
            // filled in below.
            byte[] txBuf = new byte[] {
                0x55,0x05,0xA0, (byte)mode,0x00
            };
            byte checkSum = 0;
            // Sums every byte but the last, wrapping modulo 256 because checkSum is a byte.
            for (byte i = 0; i < txBuf.Length - 1; i++)
            {
                checkSum += txBuf[i];
            }
            // Stores the two's complement of the sum so that all five bytes add to 0 modulo 256.
            // For example, a sum of 0xFB (251) gives 256 - 251 = 5, the same checksum that is
            // written as a constant in ReadWeightStatus.
            txBuf[txBuf.Length - 1] = (byte)(~checkSum + 1);
            await Task.Run(() =>
            {
                // The field is passed by ref, so the loop reads the live field and sees
                // ProtocolRecursion clear it from the receive path.
                WriteBytesWithAck(serialPort, txBuf, ref gbvAckSetWeightMode);
            });
        }

        /// <summary>
        /// Sends a weight status request once, with no retry and no wait; the answer arrives later
        /// as a 0xA1 frame through ProtocolAnalysis.
        /// </summary>
        public void ReadWeightStatus(SerialPortHelper serialPort)
        {
            if (!serialPort.IsOpenState)
            {
                AddLog("请先打开串口");
                return;
            }
            // The last byte is the checksum worked out in advance: 0x55 + 0x05 + 0xA1 + 0x00 =
            // 0xFB, and 256 - 251 = 0x05. Changing any other byte here means changing this one
            // too.
            byte[] txBuf = new byte[] { 0x55, 0x05, 0xA1, 0x00, 0x05 };
            serialPort.WriteBuf(txBuf);
            AddLog(ConvertHelper.ByteArrayToString(txBuf), "Tx");
        }

        /// <summary>
        /// Records the requested mode and frequency first, even when the port is closed or no
        /// frequency is chosen, and then sends a 6-byte 0xB0 frame with the raw mode and frequency
        /// bytes through the ack loop. The stored mode is folded as value % 4 + value / 4: values 0
        /// to 3 stay the same, 4 becomes 1, 5 becomes 2 and 7 becomes 4, while the frame still
        /// carries the unfolded value. The 0xB1 decoder compares this folded mode with Body270,
        /// TwoLegs and TwoArms to pick a layout.
        /// </summary>
        public async Task SetImpedanceMode(SerialPortHelper serialPort, ImpedanceModes mode, ImpedanceFreq freq)
        {
            //更新TxMode判断标志
            impedanceStatus.txImMode = (ImpedanceModes)(Convert.ToInt16(mode) % 4 + Convert.ToInt16(mode) / 4);
            impedanceStatus.txImFreq = freq;

            if (!serialPort.IsOpenState)
            {
                AddLog("请先打开串口");
                return;
            }
            // ImpedanceFreq.Null stops before sending; txImFreq has already been set to Null by
            // then.
            if (freq == ImpedanceFreq.Null)
            {
                AddLog("请選擇測量頻率");
                return;
            }
            // Layout: 0x55 start, total length 6, command 0xB0, mode, frequency, checksum slot.
            byte[] txBuf = new byte[] {
                0x55,0x06,0xB0, (byte)mode, (byte)freq, 0x00
            };
            byte checkSum = 0;
            for (byte i = 0; i < txBuf.Length - 1; i++)
            {
                checkSum += txBuf[i];
            }
            txBuf[txBuf.Length - 1] = (byte)(~checkSum + 1);
            // As in SetWeightMode, the retry loop runs off the caller's thread, and ComResult
            // reports its outcome after the await.
            await Task.Run(() =>
            {
                WriteBytesWithAck(serialPort, txBuf, ref gbvAckSetImpedanceMode);
            });
        }

        /// <summary>
        /// Sends one impedance status request naming the impedance type (BhImpedance by default),
        /// with a computed checksum and no retry. The reply is decoded from a 0xB1 frame.
        /// </summary>
        public void ReadImpedanceStatus(SerialPortHelper serialPort, ImpedanceType type = ImpedanceType.BhImpedance)
        {
            if (!serialPort.IsOpenState)
            {
                AddLog("请先打开串口");
                return;
            }
            // Layout: 0x55 start, total length 5, command 0xB1, type byte, checksum slot.
            byte[] txBuf = new byte[] { 0x55, 0x05, 0xB1, (byte)type, 0x00 };
            byte checkSum = 0;
            for (byte i = 0; i < txBuf.Length - 1; i++)
            {
                checkSum += txBuf[i];
            }
            txBuf[txBuf.Length - 1] = (byte)(~checkSum + 1);
            serialPort.WriteBuf(txBuf);
            AddLog(ConvertHelper.ByteArrayToString(txBuf), "Tx");
        }

        #region BMH05108_Body270
        /// <summary>
        /// Sends sex, a sportsman flag, height, age, weight and two sets of five segment impedances
        /// as one 30-byte 0xD0 frame. It is sent once, without ack handling, and the results come
        /// back in 0xD0 frames decoded in ProtocolRecursion.
        /// </summary>
        public void SetBMH05108Body270(SerialPortHelper serialPort, Bmh05108BodyInfo bmh05108BodyInfo)
        {
            if (!serialPort.IsOpenState)
            {
                AddLog("请先打开串口");
                return;
            }
            // After the 0x55 start, the length 0x1E (30) and the command come sex, the sportsman
            // flag (1 or 0), and height and age as single bytes. Weight and each impedance follow
            // as 16-bit pairs, low byte first, with the z20kHz values ahead of the z100kHz values,
            // each in the order right arm, left arm, trunk, right leg, left leg. Each (byte) cast
            // keeps only the low 8 bits of its value. Count: 3 + 4 + 2 + 20 + 1 = 30.
            byte[] txBuf = new byte[] {
                0x55,0x1E,0xD0,
                (byte)bmh05108BodyInfo.sex,
                (byte)(bmh05108BodyInfo.sportsman? 0x01:0x00),
                (byte)bmh05108BodyInfo.height,
                (byte)bmh05108BodyInfo.age,
                (byte)(bmh05108BodyInfo.weight),
                (byte)(bmh05108BodyInfo.weight>>8),
                (byte)bmh05108BodyInfo.z20kHz.rightArm,
                (byte)(bmh05108BodyInfo.z20kHz.rightArm>>8),
                (byte)bmh05108BodyInfo.z20kHz.leftArm,
                (byte)(bmh05108BodyInfo.z20kHz.leftArm>>8),
                (byte)bmh05108BodyInfo.z20kHz.trunk,
                (byte)(bmh05108BodyInfo.z20kHz.trunk>>8),
                (byte)bmh05108BodyInfo.z20kHz.rightLeg,
                (byte)(bmh05108BodyInfo.z20kHz.rightLeg>>8),
                (byte)bmh05108BodyInfo.z20kHz.leftLeg,
                (byte)(bmh05108BodyInfo.z20kHz.leftLeg>>8),
                (byte)bmh05108BodyInfo.z100kHz.rightArm,
                (byte)(bmh05108BodyInfo.z100kHz.rightArm>>8),
                (byte)bmh05108BodyInfo.z100kHz.leftArm,
                (byte)(bmh05108BodyInfo.z100kHz.leftArm>>8),
                (byte)bmh05108BodyInfo.z100kHz.trunk,
                (byte)(bmh05108BodyInfo.z100kHz.trunk>>8),
                (byte)bmh05108BodyInfo.z100kHz.rightLeg,
                (byte)(bmh05108BodyInfo.z100kHz.rightLeg>>8),
                (byte)bmh05108BodyInfo.z100kHz.leftLeg,
                (byte)(bmh05108BodyInfo.z100kHz.leftLeg>>8),
                0x00
            };
            // The checksum covers the 29 bytes before the slot, by the same rule as the other
            // senders.
            byte checkSum = 0;
            for (byte i = 0; i < txBuf.Length - 1; i++)
            {
                checkSum += txBuf[i];
            }
            txBuf[txBuf.Length - 1] = (byte)(~checkSum + 1);
            serialPort.WriteBuf(txBuf);
            AddLog(ConvertHelper.ByteArrayToString(txBuf), "Tx");
        }
        #endregion

        #region BMH05108_TwoLegs
        /// <summary>
        /// Sends the two-leg variant: the same personal fields as the 0xD0 sender, followed by a
        /// single 16-bit impedance, as a 12-byte 0xD1 frame. It is sent once without ack handling,
        /// and the reply is decoded under 0xD1.
        /// </summary>
        public void SetBMH05108Body140_TwoLegs(SerialPortHelper serialPort, Bmh05108BodyInfo bmh05108BodyInfo)
        {
            if (!serialPort.IsOpenState)
            {
                AddLog("请先打开串口");
                return;
            }
            // Count: 3 header bytes + sex, sportsman, height and age + 2 weight bytes + 2
            // impedance bytes (low byte first) + checksum = 12 = 0x0C.
            byte[] txBuf = new byte[] {
                0x55,0x0C,0xD1,
                (byte)bmh05108BodyInfo.sex,
                (byte)(bmh05108BodyInfo.sportsman? 0x01:0x00),
                (byte)bmh05108BodyInfo.height,
                (byte)bmh05108BodyInfo.age,
                (byte)(bmh05108BodyInfo.weight),
                (byte)(bmh05108BodyInfo.weight>>8),
                (byte)(bmh05108BodyInfo.impedance),
                (byte)(bmh05108BodyInfo.impedance>>8),
                0x00
            };
            byte checkSum = 0;
            for (byte i = 0; i < txBuf.Length - 1; i++)
            {
                checkSum += txBuf[i];
            }
            txBuf[txBuf.Length - 1] = (byte)(~checkSum + 1);
            serialPort.WriteBuf(txBuf);
            AddLog(ConvertHelper.ByteArrayToString(txBuf), "Tx");
        }
        #endregion

        #region BMH05108_TwoArms
        /// <summary>
        /// Identical to the two-leg sender except for command 0xD2, whose reply is decoded into
        /// bmh05108_TwoArms.
        /// </summary>
        public void SetBMH05108Body140_TwoArms(SerialPortHelper serialPort, Bmh05108BodyInfo bmh05108BodyInfo)
        {
            if (!serialPort.IsOpenState)
            {
                AddLog("请先打开串口");
                return;
            }
            // Same 12-byte layout as the 0xD1 frame; only the command byte differs.
            byte[] txBuf = new byte[] {
                0x55,0x0C,0xD2,
                (byte)bmh05108BodyInfo.sex,
                (byte)(bmh05108BodyInfo.sportsman? 0x01:0x00),
                (byte)bmh05108BodyInfo.height,
                (byte)bmh05108BodyInfo.age,
                (byte)(bmh05108BodyInfo.weight),
                (byte)(bmh05108BodyInfo.weight>>8),
                (byte)(bmh05108BodyInfo.impedance),
                (byte)(bmh05108BodyInfo.impedance>>8),
                0x00
            };
            byte checkSum = 0;
            for (byte i = 0; i < txBuf.Length - 1; i++)
            {
                checkSum += txBuf[i];
            }
            txBuf[txBuf.Length - 1] = (byte)(~checkSum + 1);
            serialPort.WriteBuf(txBuf);
            AddLog(ConvertHelper.ByteArrayToString(txBuf), "Tx");
        }
        #endregion

        /// <summary>
        /// Sends a frame and resends it until the receive path clears ack, or until maxReSendTimes
        /// sends have gone out. ack is set true here, and ProtocolRecursion sets the matching field
        /// false when the 0xA0 or 0xB0 reply arrives. Each send waits up to 1000 ms, polling every
        /// 20 ms, so with the default of 5 the total wait is about 5 s. An exception, such as a
        /// write to a closed port, gives Fail.
        /// </summary>
        private void WriteBytesWithAck(SerialPortHelper serialPort, byte[] wBytes, ref bool ack, int maxReSendTimes = 5)
        {
            try
            {
                // Set before the first write so that a reply arriving before the wait loop starts
                // clears the flag instead of being overwritten by it.
                ack = true;
                int reSendTimes = 0;
                do
                {
                    serialPort.WriteBuf(wBytes);
                    AddLog(ConvertHelper.ByteArrayToString(wBytes), "Tx");
                    reSendTimes++;

                    // A fresh stopwatch for each send gives every attempt its own 1000 ms window.
                    var sw = Stopwatch.StartNew();
                    var last = sw.ElapsedMilliseconds;

                    do
                    {
                        // Polling in 20 ms steps means a cleared ack is noticed up to about 20 ms
                        // late; the sleep blocks this worker thread, not the caller awaiting the
                        // task.
                        Thread.Sleep(20);
                    } while (sw.ElapsedMilliseconds - last < 1000 && ack);

                    // After the last send's wait, Fail is reported only if ack is still set, so a
                    // reply to the last send still ends in Pass.
                    if (ack && reSendTimes >= maxReSendTimes)
                    {
                        AddLog("数据发送无Ack，请确认硬件是否有正确运行");
                        ComResult = ComResultEnum.Fail;
                        return;
                    }
                } while (ack);

                // Reached only after the matching reply has cleared ack.
                ComResult = ComResultEnum.Pass;

            }
            catch
            {
                // Any exception ends the attempt with Fail and no further resends.
                ComResult = ComResultEnum.Fail;
            }
        }

        //缓存机制，防止丢包；
        private readonly List<byte> dealBufCache = new List<byte>();

        /// <summary>
        /// Each result object is created once and then updated field by field, so a field that a
        /// frame does not carry keeps its value from an earlier frame.
        /// </summary>
        public BMH05108_Body270 bmh05108_Body270 = new BMH05108_Body270();
        public BMH05108_TwoLegs bmh05108_TwoLegs = new BMH05108_TwoLegs();
        public BMH05108_TwoArms bmh05108_TwoArms = new BMH05108_TwoArms();

        /// <summary>
        /// Entry point for received bytes. It appends them to the cache and parses as many whole
        /// frames as the cache holds, so a frame split across two calls is finished on the later
        /// call. module only decides which weight or impedance event fires.
        /// </summary>
        public void ProtocolAnalysis(IEnumerable<byte> readBytes, int module)
        {
            // Reads the sequence once into a list so it is enumerated a single time before the
            // checks below.
            var bytes = readBytes.ToList();

            // An empty read adds nothing and skips the parse, leaving any partial frame in the
            // cache.
            if (!bytes.Any())
            {
                return;
            }

            dealBufCache.AddRange(bytes);
            ProtocolRecursion(module);
        }

        /// <summary>
        /// Loops over the cache; each pass consumes one frame, drops bytes to find the start of a
        /// frame again, or returns to wait for more data. Trace with cache 01 AA 05 A0 00 B1: the
        /// leading 01 is dropped and the length byte 5 is in range, with five bytes present. 0xAA +
        /// 0x05 + 0xA0 + 0x00 = 0x14F wraps to 0x4F, whose two's complement 0xB1 matches, so the
        /// frame is removed and the weight mode ack flag is cleared.
        /// </summary>
        private void ProtocolRecursion(int module)
        {
            while (true)
            {
                // Writes the whole cache to the console on every pass, including passes that only
                // drop bytes.
                Console.WriteLine(@"protocol start ： data is = " + ConvertHelper.ByteArrayToString(dealBufCache));

            // Fewer than 5 bytes cannot hold a frame, so they are kept until more arrive.
            if (dealBufCache.Count < frameLenMin)
            {
                Console.WriteLine(@"1.protocol stop ：data count <= frameLenMin");
                return;
            }

            //找帧头
            var headerIndex = dealBufCache.FindIndex(a => a == frameHeader);
            // With no 0xAA anywhere, none of the buffered bytes can start a frame, so all of them
            // are discarded.
            if (headerIndex < 0)
            {
                dealBufCache.Clear();
                Console.WriteLine(@"2.protocol stop : data is not have Frame header");
                return;
            }

            // Bytes before the header cannot belong to a frame and are dropped, so the frame
            // starts at index 0, which every index below assumes.
            if (headerIndex != 0)
            {
                dealBufCache.RemoveRange(0, headerIndex);
            }

            //数据够的话；
            if (dealBufCache.Count < frameLenMin)
            {
                  // Dropping leading bytes can leave a header with too few bytes behind it; wait
                  // for more data.
                  Console.WriteLine(@"4.protocol stop ：data count2 < frameLenMin");
                return;
            }

            //长度判断
            if (dealBufCache[1] < frameLenMin || dealBufCache[1] > frameLenMax)
            {
                // A length byte below 5 or above 128 means this 0xAA did not start a real frame,
                // so it is removed together with the length byte and the next pass searches again.
                // A second 0xAA in byte 1 (170) is out of range and is discarded by this same
                // step.
                dealBufCache.RemoveRange(0, 2);
                Console.WriteLine(@"5.protocol stop ：Byte[1] <  MinLength or > MaxLength");
                continue;
            }

            //数据够的话；
            if (dealBufCache.Count < dealBufCache[1])
            {
                // The whole frame, whose length counts header and checksum, has not arrived yet;
                // the cache is kept as it is and the next ProtocolAnalysis call resumes.
                return;
            }
            // Copies exactly as many bytes as the length byte states, so bytes of the next frame
            // stay in the cache.
            byte[] dealDataBuf = dealBufCache.GetRange(0, dealBufCache[1]).ToArray();



            //校验
            byte checkSum = 0;
            // Same rule as for outgoing frames: the last byte must equal the two's complement of
            // the byte sum of all earlier bytes, header included.
            for (int i = 0; i < dealDataBuf.Length - 1; ++i)
            {
                checkSum += dealDataBuf[i];
            }
            checkSum = (byte)(~checkSum + 1);

            if (checkSum == dealDataBuf[dealDataBuf.Length - 1])
            {
                // The frame is removed before decoding, so the continue at the end of the switch
                // moves straight to the next frame. If a decoder throws, the cache already starts
                // after this frame.
                dealBufCache.RemoveRange(0, dealDataBuf.Length);
                AddLog(ConvertHelper.ByteArrayToString(dealDataBuf), "Rx");
                Console.WriteLine("Protocol result = " + ConvertHelper.ByteArrayToString(dealDataBuf));

                    // Payload fields of 0xD0, 0xD1 and 0xD2 frames start at index 5, after the
                    // command at 2, the sub-type at 3 and the error type at 4; iCnt moves forward
                    // by one for each byte read.
                    int iCnt = 5;
                    // Reset to -1 on every valid frame of any command, and set again only by a
                    // 0xD0 frame with sub-type 0x55. A -1 therefore tells a subscriber that the
                    // last frame carried no level values; only the right-arm entries are reset,
                    // and the other segments keep earlier values.
                    bmh05108_Body270.fatLevel.rightArm = -1;
                    bmh05108_Body270.muscleLevel.rightArm = -1;

                    // The command byte at index 2 picks the decoder; frames with any other command
                    // are consumed and ignored.
                    switch (dealDataBuf[2])
                {
                    case 0xA0:
                        // Clearing this flag ends the wait in WriteBytesWithAck, which then sets
                        // ComResult to Pass; the rest of this reply is not read.
                        gbvAckSetWeightMode = false;
                        AddLog("Set Weight Mode Ok");
                        break;
                    // Ends the impedance mode wait in the same way.
                    case 0xB0:
                        gbvAckSetImpedanceMode = false;
                        AddLog("Set Impedance Mode Ok");
                        break;
                    case 0xA1:
                        // A status byte whose high nibble is 0xC is kept whole, so 0xC3 stays
                        // 0xC3; any other value keeps only its high nibble, so 0x21 becomes 2.
                        if ((dealDataBuf[3] & 0xf0) == 0xc0)
                        {
                            weightStatus.status = (WeightStatusEnum)dealDataBuf[3];
                        }
                        else
                        {
                            weightStatus.status = (WeightStatusEnum)(dealDataBuf[3] >> 4);
                        } 
                       
                        // Byte 4 is cast directly to Tare. Bytes 5 to 12 follow as two 16-bit
                        // weights and a 32-bit raw reading, so this decoder reads indexes up to
                        // 12.
                        weightStatus.tare = (Tare)dealDataBuf[4];
                        // Low byte first: bytes 0x10 then 0x27 give 0x2710 = 10000, before the
                        // sign step below.
                        weightStatus.stableWeightKg = ((dealDataBuf[5] & 0xff) + ((dealDataBuf[6] & 0xff) << 8));
                        weightStatus.currentWeightKg = ((dealDataBuf[7] & 0xff) + ((dealDataBuf[8] & 0xff) << 8));
                        // Values above 32767 are 16-bit two's complement negatives. For example,
                        // 0xFFFF gives -1.
                        if (weightStatus.stableWeightKg > 32767)
                            weightStatus.stableWeightKg = weightStatus.stableWeightKg - 65536;
                        if (weightStatus.currentWeightKg > 32767)
                            weightStatus.currentWeightKg = weightStatus.currentWeightKg - 65536;
                        // Four bytes, least significant first, combined in int arithmetic; a top
                        // byte of 0x80 or more makes the shifted term negative.
                        weightStatus.weightKgAdc = (dealDataBuf[9] & 0xff) + ((dealDataBuf[10] & 0xff) << 8) + ((dealDataBuf[11] & 0xff) << 16) + ((dealDataBuf[12] & 0xff) << 24);

                        // The module number alone decides which of the five weight events fires; a
                        // value outside 0 to 4 updates weightStatus without notifying anyone.
                        if (module == 0)
                            WeightStatusUpdateEvent05106?.Invoke(weightStatus, null);
                        else if (module == 1)
                            WeightStatusUpdateEvent05108?.Invoke(weightStatus, null);
                        else if (module == 2)
                            WeightStatusUpdateEvent05108_Body270?.Invoke(weightStatus, null);
                        else if (module == 3)
                            WeightStatusUpdateEvent05108_TwoLegs?.Invoke(weightStatus, null);
                        else if (module == 4)
                            WeightStatusUpdateEvent05108_TwoArms?.Invoke(weightStatus, null);

                        break;
                    case 0xB1:
                        // The frequency byte is cast as received and is not compared with
                        // txImFreq.
                        impedanceStatus.freq = (ImpedanceFreq)dealDataBuf[3];
                        // Status bytes 1 to 6 are kept; any other value, including 0, becomes
                        // ImpedanceStatusEnum.Null.
                        if (dealDataBuf[4]>=0x01 && dealDataBuf[4] <= 0x06)
                            impedanceStatus.status = (ImpedanceStatusEnum)dealDataBuf[4];
                        else
                            impedanceStatus.status = ImpedanceStatusEnum.Null;
                        // Byte 5 is cast to ImpedanceType, and segment data starts at index 6.
                        impedanceStatus.type = (ImpedanceType)dealDataBuf[5];
                        //BH型号
                        if (impedanceStatus.txImMode == ImpedanceModes.Body270 && dealDataBuf.Length >= 27)
                        {
                            // The layout is chosen by the folded txImMode from the last
                            // SetImpedanceMode call, not by anything in the frame. Five 32-bit
                            // values, low byte first, sit at indexes 6 to 25 in the order right
                            // arm, left arm, trunk, right leg, left leg, and the minimum of 27
                            // also covers the checksum at 26. The 0xFFU masks make the arithmetic
                            // unsigned, so a top byte of 0x80 or more yields a large positive
                            // value rather than a negative one.
                            impedanceStatus.rightArm = (dealDataBuf[6] & 0xFFU) + ((dealDataBuf[7] & 0xFFU) << 8) + ((dealDataBuf[8] & 0xFFU) << 16) + ((dealDataBuf[9] & 0xFFU) << 24);
                            impedanceStatus.leftArm = (dealDataBuf[10] & 0xFFU) + ((dealDataBuf[11] & 0xFFU) << 8) + ((dealDataBuf[12] & 0xFFU) << 16) + ((dealDataBuf[13] & 0xFFU) << 24);
                            impedanceStatus.trunk = (dealDataBuf[14] & 0xFFU) + ((dealDataBuf[15] & 0xFFU) << 8) + ((dealDataBuf[16] & 0xFFU) << 16) + ((dealDataBuf[17] & 0xFFU) << 24);
                            impedanceStatus.rightLeg = (dealDataBuf[18] & 0xFFU) + ((dealDataBuf[19] & 0xFFU) << 8) + ((dealDataBuf[20] & 0xFFU) << 16) + ((dealDataBuf[21] & 0xFFU) << 24);
                            impedanceStatus.leftLeg = (dealDataBuf[22] & 0xFFU) + ((dealDataBuf[23] & 0xFFU) << 8) + ((dealDataBuf[24] & 0xFFU) << 16) + ((dealDataBuf[25] & 0xFFU) << 24);                            
                        }

                        //BH双脚
                        if (impedanceStatus.txImMode == ImpedanceModes.TwoLegs && dealDataBuf.Length >= 13)
                        {
                            // A 16-bit phase at indexes 6 and 7 and a 32-bit value at 8 to 11,
                            // with the checksum at 12, hence the minimum of 13. A shorter frame,
                            // or a mode that matches none of the three layouts, leaves the
                            // previous segment values in place while freq, status and type are
                            // still updated.
                            impedanceStatus.phase = (dealDataBuf[6] & 0xFFU) + ((dealDataBuf[7] & 0xFFU) << 8);
                            impedanceStatus.twoLegs = (dealDataBuf[8] & 0xFFU) + ((dealDataBuf[9] & 0xFFU) << 8) + ((dealDataBuf[10] & 0xFFU) << 16) + ((dealDataBuf[11] & 0xFFU) << 24);                          
                        }

                        //BH双手
                        if (impedanceStatus.txImMode == ImpedanceModes.TwoArms && dealDataBuf.Length >= 13)
                        {
                            // Same layout as the two-leg case, but the value goes to twoArms
                            // instead of twoLegs; both cases write the one phase field.
                            impedanceStatus.phase = (dealDataBuf[6] & 0xFFU) + ((dealDataBuf[7] & 0xFFU) << 8);
                            impedanceStatus.twoArms = (dealDataBuf[8] & 0xFFU) + ((dealDataBuf[9] & 0xFFU) << 8) + ((dealDataBuf[10] & 0xFFU) << 16) + ((dealDataBuf[11] & 0xFFU) << 24);                           
                        }

                        // Routed by module number like the weight events, and raised whether or
                        // not a segment layout matched.
                        if (module == 0)
                            ImpedanceStatusUpdateEvent05106?.Invoke(impedanceStatus, null);
                        else if (module == 1)
                            ImpedanceStatusUpdateEvent05108?.Invoke(impedanceStatus, null);
                        else if (module == 2)
                            ImpedanceStatusUpdateEvent05108_Body270?.Invoke(impedanceStatus, null);
                        else if (module == 3)
                            ImpedanceStatusUpdateEvent05108_TwoLegs?.Invoke(impedanceStatus, null);
                        else if (module == 4)
                            ImpedanceStatusUpdateEvent05108_TwoArms?.Invoke(impedanceStatus, null);

                        break;
                    #region BMH05108_Body270
                    case 0xD0:                    

                            // Byte 4 is the error type. Fields are only decoded when it is
                            // ERROR_TYPE_NONE, but the update event below is raised either way,
                            // carrying the previous values.
                            bmh05108_Body270.errorType = (Bh1ErrorType)dealDataBuf[4];

                            if (bmh05108_Body270.errorType == Bh1ErrorType.ERROR_TYPE_NONE)
                        {
      
                            // The sub-type at index 3 picks the block. Each block accepts two
                            // codes except the level block, which takes only 0x55; any other
                            // sub-type decodes nothing, and the event still fires.
                            if ((dealDataBuf[3] == 0x41)||(dealDataBuf[3] == 0x51))
                            {
                                // Each two-byte field is read low byte first: C# evaluates the
                                // left operand of | first, so the first iCnt++ reads the low byte,
                                // and bytes 0x34 then 0x12 give 0x1234. This block reads 37 such
                                // fields at indexes 5 to 78, so the frame must be at least 80
                                // bytes long to hold them and the checksum. Inserting a field or
                                // changing its width shifts every field after it.
                                bmh05108_Body270.bhBodyComposition2X0.weightKg = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhBodyComposition2X0.weightKgStandard0 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhBodyComposition2X0.weightKgStandard1 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));

                                bmh05108_Body270.bhBodyComposition2X0.waterKg = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhBodyComposition2X0.waterKgStandard0 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhBodyComposition2X0.waterKgStandard1 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));

                                bmh05108_Body270.bhBodyComposition2X0.bodyFatKg = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhBodyComposition2X0.bodyFatKgStandard0 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhBodyComposition2X0.bodyFatKgStandard1 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));

                                bmh05108_Body270.bhBodyComposition2X0.proteinKg = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhBodyComposition2X0.proteinKgStandard0 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhBodyComposition2X0.proteinKgStandard1 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));

                                bmh05108_Body270.bhBodyComposition2X0.mineralKg = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhBodyComposition2X0.mineralKgStandard0 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhBodyComposition2X0.mineralKgStandard1 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));

                                bmh05108_Body270.bhBodyComposition2X0.fatFreeMassKg = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhBodyComposition2X0.fatFreeMassKgStandard0 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhBodyComposition2X0.fatFreeMassKgStandard1 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));

                                bmh05108_Body270.bhBodyComposition2X0.muscleKg = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhBodyComposition2X0.muscleKgStandard0 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhBodyComposition2X0.muscleKgStandard1 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));

                                bmh05108_Body270.bhBodyComposition2X0.boneKg = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhBodyComposition2X0.boneKgStandard0 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhBodyComposition2X0.boneKgStandard1 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));

                                bmh05108_Body270.bhBodyComposition2X0.skeletalMuscleKg = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhBodyComposition2X0.skeletalMuscleKgStandard0 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhBodyComposition2X0.skeletalMuscleKgStandard1 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));

                                bmh05108_Body270.bhBodyComposition2X0.waterKgIcw = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhBodyComposition2X0.waterKgIcwStandard0 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhBodyComposition2X0.waterKgIcwStandard1 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));

                                bmh05108_Body270.bhBodyComposition2X0.waterKgEcw = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhBodyComposition2X0.waterKgEcwStandard0 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhBodyComposition2X0.waterKgEcwStandard1 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));


                                bmh05108_Body270.bhBodyComposition2X0.cellMassKg = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhBodyComposition2X0.cellMassKgStandard0 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhBodyComposition2X0.cellMassKgStandard1 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));

                                bmh05108_Body270.bhBodyComposition2X0.fatSubCutKg = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                            }
                            else  if ((dealDataBuf[3] == 0x42)||(dealDataBuf[3] == 0x52))
                            {
                                // Four groups of five segments each, in the order right arm, left
                                // arm, trunk, right leg, left leg: 20 two-byte fields at indexes 5
                                // to 44.
                                bmh05108_Body270.bhBodySegment.bodyFatKg.rightArm = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhBodySegment.bodyFatKg.leftArm = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhBodySegment.bodyFatKg.trunk = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhBodySegment.bodyFatKg.rightLeg = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhBodySegment.bodyFatKg.leftLeg = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));

                                bmh05108_Body270.bhBodySegment.bodyFatRate.rightArm = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhBodySegment.bodyFatRate.leftArm = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhBodySegment.bodyFatRate.trunk = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhBodySegment.bodyFatRate.rightLeg = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhBodySegment.bodyFatRate.leftLeg = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));

                                bmh05108_Body270.bhBodySegment.muscleKg.rightArm = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhBodySegment.muscleKg.leftArm = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhBodySegment.muscleKg.trunk = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhBodySegment.muscleKg.rightLeg = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhBodySegment.muscleKg.leftLeg = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));

                                bmh05108_Body270.bhBodySegment.muscleRate.rightArm = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhBodySegment.muscleRate.leftArm = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhBodySegment.muscleRate.trunk = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhBodySegment.muscleRate.rightLeg = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhBodySegment.muscleRate.leftLeg = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                            }
                            else if ((dealDataBuf[3] == 0x43) || (dealDataBuf[3] == 0x53))
                            {
                                // Ten single-byte fields come first, at indexes 5 to 14, then 21
                                // two-byte fields up to index 56. Because the widths are mixed,
                                // each field's width must match the frame exactly or every later
                                // field is misread.
                                bmh05108_Body270.bhSuggestion.bodyScore = dealDataBuf[iCnt++];
                                bmh05108_Body270.bhSuggestion.bodyAge = dealDataBuf[iCnt++];
                                bmh05108_Body270.bhSuggestion.bodyType = dealDataBuf[iCnt++];
                                bmh05108_Body270.bhSuggestion.smi = dealDataBuf[iCnt++];
                                bmh05108_Body270.bhSuggestion.whr = dealDataBuf[iCnt++];
                                bmh05108_Body270.bhSuggestion.whrStandard0 = dealDataBuf[iCnt++];
                                bmh05108_Body270.bhSuggestion.whrStandard1 = dealDataBuf[iCnt++];

                                bmh05108_Body270.bhSuggestion.vfal = dealDataBuf[iCnt++];
                                bmh05108_Body270.bhSuggestion.vfalStandard0 = dealDataBuf[iCnt++];
                                bmh05108_Body270.bhSuggestion.vfalStandard1 = dealDataBuf[iCnt++];
                                
                                bmh05108_Body270.bhSuggestion.obesityRate = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhSuggestion.obesityRateStandard0 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhSuggestion.obesityRateStandard1 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                
                                bmh05108_Body270.bhSuggestion.bmi = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhSuggestion.bmiStandard0 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhSuggestion.bmiStandard1 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));

                                bmh05108_Body270.bhSuggestion.bodyFatRate = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhSuggestion.bodyFatRateStandard0 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhSuggestion.bodyFatRateStandard1 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));

                                bmh05108_Body270.bhSuggestion.bmr = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhSuggestion.bmrStandard0 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhSuggestion.bmrStandard1 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));

                                bmh05108_Body270.bhSuggestion.dci = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhSuggestion.idealWeightKg = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhSuggestion.targetWeight = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhSuggestion.weightKgControl = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhSuggestion.muscleKgControl = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhSuggestion.bodyFatKgControl = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));

                                bmh05108_Body270.bhSuggestion.fatSubCutRate = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhSuggestion.fatSubCutRateStandard0 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhSuggestion.fatSubCutRateStandard1 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));

                            }
                            else if ((dealDataBuf[3] == 0x44) || (dealDataBuf[3] == 0x54))
                            {
                                // Eight two-byte fields at indexes 5 to 20, written into the same
                                // bhSuggestion object as the 0x43 or 0x53 block, so the two
                                // sub-frames together fill that object.
                                bmh05108_Body270.bhSuggestion.walking = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhSuggestion.golf = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhSuggestion.gateBall = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhSuggestion.tennisBicycleBasketball = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhSuggestion.squashRacketBallTaeKWonDoOrientalFencing = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhSuggestion.mountainClimbing = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhSuggestion.swimAerobicJoggingFootballRopeJumping = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_Body270.bhSuggestion.badmintonTableTennis = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                            }
                            else if (dealDataBuf[3] == 0x55)
                            {
                                // Sixteen single-byte levels at indexes 5 to 20; only this block
                                // overwrites the -1 values set when each frame is decoded.
                                bmh05108_Body270.fatLevel.rightArm = dealDataBuf[iCnt++];
                                bmh05108_Body270.fatLevel.leftArm = dealDataBuf[iCnt++];
                                bmh05108_Body270.fatLevel.trunk = dealDataBuf[iCnt++];
                                bmh05108_Body270.fatLevel.rightLeg = dealDataBuf[iCnt++];
                                bmh05108_Body270.fatLevel.leftLeg = dealDataBuf[iCnt++];

                                bmh05108_Body270.muscleLevel.rightArm = dealDataBuf[iCnt++];
                                bmh05108_Body270.muscleLevel.leftArm = dealDataBuf[iCnt++];
                                bmh05108_Body270.muscleLevel.trunk = dealDataBuf[iCnt++];
                                bmh05108_Body270.muscleLevel.rightLeg = dealDataBuf[iCnt++];
                                bmh05108_Body270.muscleLevel.leftLeg = dealDataBuf[iCnt++];

                                bmh05108_Body270.balanceArmsLevel = dealDataBuf[iCnt++];
                                bmh05108_Body270.balanceLegsLevel = dealDataBuf[iCnt++];
                                bmh05108_Body270.balanceArmLegLevel = dealDataBuf[iCnt++];
                                bmh05108_Body270.balanceFatArmsLevel = dealDataBuf[iCnt++];
                                bmh05108_Body270.balanceFatLegsLevel = dealDataBuf[iCnt++];
                                bmh05108_Body270.balanceFatArmLegLevel = dealDataBuf[iCnt++];
                            }
                        }
                        BMH05108Body270UpdateEvent?.Invoke(bmh05108_Body270, null);
                        break;
                    #endregion

                    #region BMH05108_TwoLegs
                    case 0xD1:                        

                            // Same error-byte rule as for 0xD0: only ERROR_TYPE_NONE frames are
                            // decoded, but the event below fires for every valid 0xD1 frame.
                            bmh05108_TwoLegs.errorType = (Bh1ErrorType)dealDataBuf[4];

                        if (bmh05108_TwoLegs.errorType == Bh1ErrorType.ERROR_TYPE_NONE)
                        {
                            // Only sub-type 0x11 carries data; any other sub-type is consumed
                            // without changing bhBodyComposition140.
                            if (dealDataBuf[3] == 0x11)
                            {
                                // Fields switch between one byte and two bytes (low byte first),
                                // 80 bytes in all at indexes 5 to 84, so the frame needs at least
                                // 86 bytes. Each line's order and width must match the frame,
                                // because one wrong width misaligns every later field.
                                bmh05108_TwoLegs.bhBodyComposition140.bodyFatKg = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoLegs.bhBodyComposition140.bodyFatRate = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoLegs.bhBodyComposition140.bodyFatRate0 = dealDataBuf[iCnt++];
                                bmh05108_TwoLegs.bhBodyComposition140.bodyFatRate1 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoLegs.bhBodyComposition140.bodyFatRate2 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoLegs.bhBodyComposition140.bodyFatRate3 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoLegs.bhBodyComposition140.bmi = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoLegs.bhBodyComposition140.bmi0 = dealDataBuf[iCnt++];
                                bmh05108_TwoLegs.bhBodyComposition140.bmi1 = dealDataBuf[iCnt++];
                                bmh05108_TwoLegs.bhBodyComposition140.bmi2 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoLegs.bhBodyComposition140.bmr = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoLegs.bhBodyComposition140.bmr0 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));

                                bmh05108_TwoLegs.bhBodyComposition140.bodyAge = dealDataBuf[iCnt++];
                                bmh05108_TwoLegs.bhBodyComposition140.bodyFatFreeMassKg = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoLegs.bhBodyComposition140.bodyFatSubCutKg = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoLegs.bhBodyComposition140.bodyFatSubCutRate = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoLegs.bhBodyComposition140.bodyFatSubCutRate0 = dealDataBuf[iCnt++];
                                bmh05108_TwoLegs.bhBodyComposition140.bodyFatSubCutRate1 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoLegs.bhBodyComposition140.bodyScore = dealDataBuf[iCnt++];
                                bmh05108_TwoLegs.bhBodyComposition140.bodyType = dealDataBuf[iCnt++];
                                bmh05108_TwoLegs.bhBodyComposition140.boneKg = dealDataBuf[iCnt++];
                                bmh05108_TwoLegs.bhBodyComposition140.boneKg0 = dealDataBuf[iCnt++];
                                bmh05108_TwoLegs.bhBodyComposition140.boneKg1 = dealDataBuf[iCnt++];
                                bmh05108_TwoLegs.bhBodyComposition140.idealWeightKg = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoLegs.bhBodyComposition140.waterRate = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoLegs.bhBodyComposition140.waterRate0 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoLegs.bhBodyComposition140.waterRate1 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoLegs.bhBodyComposition140.vfal = dealDataBuf[iCnt++];
                                bmh05108_TwoLegs.bhBodyComposition140.vfal0 = dealDataBuf[iCnt++];
                                bmh05108_TwoLegs.bhBodyComposition140.vfal1 = dealDataBuf[iCnt++];

                                bmh05108_TwoLegs.bhBodyComposition140.skeletalMuscleKg = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoLegs.bhBodyComposition140.skeletalMuscleKg0 = dealDataBuf[iCnt++];
                                bmh05108_TwoLegs.bhBodyComposition140.skeletalMuscleKg1 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoLegs.bhBodyComposition140.proteinRate = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoLegs.bhBodyComposition140.proteinRate0 = dealDataBuf[iCnt++];
                                bmh05108_TwoLegs.bhBodyComposition140.proteinRate1 = dealDataBuf[iCnt++];

                                bmh05108_TwoLegs.bhBodyComposition140.muscleRate = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoLegs.bhBodyComposition140.muscleKg = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoLegs.bhBodyComposition140.muscleKg0 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoLegs.bhBodyComposition140.muscleKg1 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));

                                bmh05108_TwoLegs.bhBodyComposition140.walking = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoLegs.bhBodyComposition140.golf = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoLegs.bhBodyComposition140.gateBall = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoLegs.bhBodyComposition140.tennisBicycleBasketball = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoLegs.bhBodyComposition140.squashRacketBallTaeKWonDoOrientalFencing = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoLegs.bhBodyComposition140.mountainClimbing = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoLegs.bhBodyComposition140.swimAerobicJoggingFootballRopeJumping = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoLegs.bhBodyComposition140.badmintonTableTennis = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));

                            }
                        }
                            BMH05108Body140UpdateEvent_TwoLegs?.Invoke(bmh05108_TwoLegs, null);
                            break;
                    #endregion

                    #region BMH05108_TwoArms
                    case 0xD2:                       

                            // Decoded exactly like the 0xD1 case, but into bmh05108_TwoArms, with
                            // its own error type and event.
                            bmh05108_TwoArms.errorType = (Bh1ErrorType)dealDataBuf[4];

                        if (bmh05108_TwoArms.errorType == Bh1ErrorType.ERROR_TYPE_NONE)
                        {
                            if (dealDataBuf[3] == 0x11)
                            {
                                // Same 80-byte field sequence as the two-leg block, at indexes 5
                                // to 84.
                                bmh05108_TwoArms.bhBodyComposition140.bodyFatKg = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoArms.bhBodyComposition140.bodyFatRate = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoArms.bhBodyComposition140.bodyFatRate0 = dealDataBuf[iCnt++];
                                bmh05108_TwoArms.bhBodyComposition140.bodyFatRate1 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoArms.bhBodyComposition140.bodyFatRate2 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoArms.bhBodyComposition140.bodyFatRate3 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoArms.bhBodyComposition140.bmi = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoArms.bhBodyComposition140.bmi0 = dealDataBuf[iCnt++];
                                bmh05108_TwoArms.bhBodyComposition140.bmi1 = dealDataBuf[iCnt++];
                                bmh05108_TwoArms.bhBodyComposition140.bmi2 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoArms.bhBodyComposition140.bmr = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoArms.bhBodyComposition140.bmr0 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));

                                bmh05108_TwoArms.bhBodyComposition140.bodyAge = dealDataBuf[iCnt++];
                                bmh05108_TwoArms.bhBodyComposition140.bodyFatFreeMassKg = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoArms.bhBodyComposition140.bodyFatSubCutKg = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoArms.bhBodyComposition140.bodyFatSubCutRate = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoArms.bhBodyComposition140.bodyFatSubCutRate0 = dealDataBuf[iCnt++];
                                bmh05108_TwoArms.bhBodyComposition140.bodyFatSubCutRate1 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoArms.bhBodyComposition140.bodyScore = dealDataBuf[iCnt++];
                                bmh05108_TwoArms.bhBodyComposition140.bodyType = dealDataBuf[iCnt++];
                                bmh05108_TwoArms.bhBodyComposition140.boneKg = dealDataBuf[iCnt++];
                                bmh05108_TwoArms.bhBodyComposition140.boneKg0 = dealDataBuf[iCnt++];
                                bmh05108_TwoArms.bhBodyComposition140.boneKg1 = dealDataBuf[iCnt++];
                                bmh05108_TwoArms.bhBodyComposition140.idealWeightKg = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoArms.bhBodyComposition140.waterRate = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoArms.bhBodyComposition140.waterRate0 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoArms.bhBodyComposition140.waterRate1 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoArms.bhBodyComposition140.vfal = dealDataBuf[iCnt++];
                                bmh05108_TwoArms.bhBodyComposition140.vfal0 = dealDataBuf[iCnt++];
                                bmh05108_TwoArms.bhBodyComposition140.vfal1 = dealDataBuf[iCnt++];

                                bmh05108_TwoArms.bhBodyComposition140.skeletalMuscleKg = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoArms.bhBodyComposition140.skeletalMuscleKg0 = dealDataBuf[iCnt++];
                                bmh05108_TwoArms.bhBodyComposition140.skeletalMuscleKg1 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoArms.bhBodyComposition140.proteinRate = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoArms.bhBodyComposition140.proteinRate0 = dealDataBuf[iCnt++];
                                bmh05108_TwoArms.bhBodyComposition140.proteinRate1 = dealDataBuf[iCnt++];

                                bmh05108_TwoArms.bhBodyComposition140.muscleRate = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoArms.bhBodyComposition140.muscleKg = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoArms.bhBodyComposition140.muscleKg0 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoArms.bhBodyComposition140.muscleKg1 = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));

                                bmh05108_TwoArms.bhBodyComposition140.walking = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoArms.bhBodyComposition140.golf = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoArms.bhBodyComposition140.gateBall = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoArms.bhBodyComposition140.tennisBicycleBasketball = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoArms.bhBodyComposition140.squashRacketBallTaeKWonDoOrientalFencing = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoArms.bhBodyComposition140.mountainClimbing = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoArms.bhBodyComposition140.swimAerobicJoggingFootballRopeJumping = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));
                                bmh05108_TwoArms.bhBodyComposition140.badmintonTableTennis = (ushort)(dealDataBuf[iCnt++] | (dealDataBuf[iCnt++] << 8));

                            }
                        }
                            BMH05108Body140UpdateEvent_TwoArms?.Invoke(bmh05108_TwoArms, null);
                            break;
                        #endregion

                    // A frame with any other command byte is dropped silently once its checksum
                    // has passed.
                    default:
                        break;
                }

                // Goes back to the top of the loop to look for another frame already in the cache.
                continue;
            }

                // On a checksum mismatch only the header and the length byte are discarded, not
                // the whole claimed frame, so a real header inside the rejected bytes is found on
                // the next pass.
                dealBufCache.RemoveRange(0, 2);
                Console.WriteLine(@"checkSum error");
        }
    }

        /// <summary>
        /// Formats one log line: the invariant-culture date and time, the milliseconds, the Tx or
        /// Rx tag (empty for status messages) and the message, ending in CRLF.
        /// </summary>
        private void AddLog(string message, string type = "")
        {
            var now = DateTime.Now;
            // The milliseconds of the same clock read follow a dot, padded to three digits. For
            // example, "…12:00:05" with 7 ms becomes "…12:00:05.007".
            var time = now.ToString(CultureInfo.InvariantCulture) + "." + now.Millisecond.ToString("000");
            // Two spaces separate the fields; with no tag, four spaces sit between the time and
            // the message.
            var str = time + "  " + type + "  " + message+"\r\n";
            Logs.Enqueue(str);
        }
    }
}
