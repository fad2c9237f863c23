/*
 * Joins a SerialPortHelper and a SerialBmh05106 by routing every received chunk into
 * ProtocolAnalysis, then drives the module's weight, impedance and body-composition requests over
 * the pty and checks the decoded fields, events, ComResult and logs. The moduleNumber field passed
 * with each chunk decides which event family fires. A second, silent port shows what happens when
 * no echo arrives, and an unconnected port shows that requests only log. Each test gets its own
 * port and module, and Dispose closes the port afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bmb05106BLL;
using Common;
using Stubs;
using Xunit;

namespace Bmb05106Tests
{
    /// <summary>
    /// Through SerialPortHelper and SerialBmh05106 joined as a program joins them, over the pty that
    /// the stubs script puts the module stand-in behind (BMB_MODULE_PORT; BMB_SILENT_PORT has nothing
    /// behind it). The stand-in has 70.5 kg on its scale.
    /// </summary>
    public class SerialTests : IDisposable
    {
        private readonly SerialPortHelper port = new SerialPortHelper();
        private readonly SerialBmh05106 module = new SerialBmh05106();
        /// <summary>
        /// Read by the ReceiveData handler on every chunk, so tests set it before Open; from the
        /// assertions, 3 raises the two-legs weight event and 2 the Body270 impedance event.
        /// </summary>
        private int moduleNumber = 1;

        private void Open(string variable = "BMB_MODULE_PORT")
        {
            port.ReceiveData += bytes => module.ProtocolAnalysis(bytes, moduleNumber);
            // The fallback path cannot be opened, so Connect returns false and the assertion fails
            // when the variable is unset.
            Assert.True(port.Connect(Environment.GetEnvironmentVariable(variable) ?? "/dev/null/none"));
            if (DataReceivedPump.IsMono) DataReceivedPump.Start(port.serialPort);
        }

        public void Dispose() => port.Disconnect();

        private static Bmh05108BodyInfo Body(int age, int weight) => new Bmh05108BodyInfo
        {
            sex = 1, height = 175, age = age, weight = weight, impedance = 480,
            z20kHz = new BhBodyImpedance { rightArm = 300, leftArm = 310, trunk = 25, rightLeg = 280, leftLeg = 290 },
            z100kHz = new BhBodyImpedance { rightArm = 270, leftArm = 280, trunk = 20, rightLeg = 250, leftLeg = 260 },
        };

        [Fact]
        public void SerialPortHelper_SendsAndReceivesRawBytes()
        {
            var received = new List<byte>();
            var done = new ManualResetEventSlim();
            // Bytes may arrive over several ReceiveData calls, so they are appended until all six
            // are in before the wait ends.
            port.ReceiveData += bytes => { lock (received) received.AddRange(bytes); if (received.Count >= 6) done.Set(); };
            Assert.False(port.IsOpenState);
            Assert.True(port.Connect(Environment.GetEnvironmentVariable("BMB_MODULE_PORT")));
            Assert.True(port.Disconnect());
            Assert.False(port.IsOpenState);
            Assert.True(port.Connect()); // reopens with the settings saved by the first call
            Assert.True(port.IsOpenState);
            if (DataReceivedPump.IsMono) DataReceivedPump.Start(port.serialPort);
            // Commands start with 0x55 and replies with 0xAA, both with the zero-sum checksum: 55
            // 06 B0 02 04 EF and AA 06 B0 02 04 9A each sum to 512.
            port.WriteBuf(new byte[] { 0x55, 0x06, 0xB0, 0x02, 0x04, 0xEF });
            Assert.True(done.Wait(5000));
            Assert.Equal(new byte[] { 0xAA, 0x06, 0xB0, 0x02, 0x04, 0x9A }, received);
            // The runtime can still raise DataReceived just after the port has been closed.
            port.Disconnect();
            DataReceivedPump.Raise(port.serialPort);
            // An unopenable path yields false instead of an exception.
            Assert.False(new SerialPortHelper().Connect("/dev/null/none"));
        }

        [Fact]
        public async Task WeightMode_PassOnEcho_FailWithoutOne()
        {
            Open();
            await module.SetWeightMode(port, WeightModes.Normal);
            Assert.Equal(ComResultEnum.Pass, module.ComResult);
            Assert.Contains(module.Logs, l => l.Contains("Set Weight Mode Ok"));

            var silent = new SerialBmh05106();
            var lastSend = new SerialBmh05106(); // its echo comes only after the fifth and last send
            var silentPort = new SerialPortHelper();
            Assert.True(silentPort.Connect(Environment.GetEnvironmentVariable("BMB_SILENT_PORT")));
            // Both requests start unawaited on one port with nothing behind it; neither module is
            // wired to silentPort's ReceiveData, so only the hand-fed echo can reach lastSend.
            var silentDone = silent.SetWeightMode(silentPort, WeightModes.Tare);
            var lastSendDone = lastSend.SetWeightMode(silentPort, WeightModes.Tare);
            while (lastSend.Logs.ToArray().Count(l => l != null && l.Contains("Tx")) < 5) Thread.Sleep(10);
            // The hand-fed mode reply AA 05 A0 00 B1 sums to 512 and arrives with module number 1.
            lastSend.ProtocolAnalysis(new byte[] { 0xAA, 0x05, 0xA0, 0x00, 0xB1 }, 1);
            await silentDone;
            await lastSendDone;
            silentPort.Disconnect();
            Assert.Equal(ComResultEnum.Pass, lastSend.ComResult);
            Assert.Equal(ComResultEnum.Fail, silent.ComResult);
            // The silent module sent exactly five times before settling on Fail, the count
            // lastSend waits for.
            Assert.Equal(5, silent.Logs.Count(l => l.Contains("Tx")));
        }

        [Fact]
        public void WeightStatus_EventOfModuleNumber()
        {
            moduleNumber = 3;
            Open();
            var raised = new ManualResetEventSlim();
            module.WeightStatusUpdateEvent05108_TwoLegs += (s, e) => raised.Set();
            // With module number 3 the weight reply must raise the two-legs event and never the
            // plain 05108 one.
            module.WeightStatusUpdateEvent05108 += (s, e) => Assert.Fail("wrong module event");
            module.ReadWeightStatus(port);
            Assert.True(raised.Wait(5000));
            Assert.Equal(WeightStatusEnum.LoadOk, module.weightStatus.status);
            // The 70.5 kg on the scale arrives as 705 in stableWeightKg.
            Assert.Equal(705, module.weightStatus.stableWeightKg);
            Assert.Equal(70500, module.weightStatus.weightKgAdc);
        }
    
        [Fact]
        public async Task Impedance_Body270AndTwoLegs()
        {
            moduleNumber = 2;
            Open();
            // A semaphore counts each release, so the two readings each need their own event; the
            // two-legs reading from module 2 is expected to raise the same Body270 event.
            var raised = new SemaphoreSlim(0);
            module.ImpedanceStatusUpdateEvent05108_Body270 += (s, e) => raised.Release();
            await module.SetImpedanceMode(port, ImpedanceModes.Body270, ImpedanceFreq.Fre50kHz);
            Assert.Equal(ComResultEnum.Pass, module.ComResult);
            module.ReadImpedanceStatus(port);
            Assert.True(raised.Wait(5000));
            var status = module.impedanceStatus;
            Assert.Equal(ImpedanceFreq.Fre50kHz, status.freq);
            Assert.Equal(ImpedanceStatusEnum.Success, status.status);
            Assert.Equal(ImpedanceType.BhImpedance, status.type);
            Assert.Equal(new uint[] { 225, 235, 18, 205, 215 }, new[] { status.rightArm, status.leftArm, status.trunk, status.rightLeg, status.leftLeg });

            await module.SetImpedanceMode(port, ImpedanceModes.TwoLegs, ImpedanceFreq.Fre100kHz);
            module.ReadImpedanceStatus(port, ImpedanceType.RawImpedance);
            Assert.True(raised.Wait(5000));
            Assert.Equal(48u, module.impedanceStatus.phase);
            Assert.Equal(350u, module.impedanceStatus.twoLegs);
            Assert.Equal(225u, module.impedanceStatus.rightArm); // left from the whole-body reading
        }

        [Fact]
        public async Task ImpedanceMode_WithoutFrequencyRefused_ClosedPortLogsOnly()
        {
            Open();
            await module.SetImpedanceMode(port, ImpedanceModes.TwoArms, ImpedanceFreq.Null);
            Assert.Equal(ImpedanceModes.TwoArms, module.impedanceStatus.txImMode);
            // Each log entry is split on double spaces into at most three parts and its last part
            // compared, so exactly one entry exists: the frequency prompt, with no Tx line because
            // nothing is sent.
            Assert.Equal(new[] { "请選擇測量頻率" }, module.Logs.Select(l => l.Trim().Split(new[] { "  " }, 3, StringSplitOptions.None).Last()));

            var closed = new SerialBmh05106();
            var closedPort = new SerialPortHelper();
            await closed.SetWeightMode(closedPort, WeightModes.Normal);
            closed.ReadWeightStatus(closedPort);
            closed.SetBMH05108Body270(closedPort, Body(30, 705));
            closed.SetBMH05108Body140_TwoArms(closedPort, Body(30, 705));
            // Four calls on a port never connected give exactly four entries, so SetWeightMode
            // logs once and does not retry.
            Assert.Equal(4, closed.Logs.Count);
            Assert.All(closed.Logs, l => Assert.Contains("请先打开串口", l));
        }

        [Fact]
        public void Body270_FilledFromSentInfo_ErrorLeavesFields()
        {
            Open();
            var frames = new SemaphoreSlim(0);
            module.BMH05108Body270UpdateEvent += (s, e) => frames.Release();
            module.SetBMH05108Body270(port, Body(30, 705));
            // A whole-body request yields five frames, each raising the update event, so all five
            // are awaited before reading the result.
            for (int i = 0; i < 5; i++) Assert.True(frames.Wait(5000));
            // The reference is kept across both requests, and its changed errorType afterwards
            // shows the module updates this object in place.
            var result = module.bmh05108_Body270;
            Assert.Equal(Bh1ErrorType.ERROR_TYPE_NONE, result.errorType);
            Assert.Equal(705, result.bhBodyComposition2X0.weightKg);
            Assert.Equal(566, result.bhBodyComposition2X0.weightKgStandard0);
            Assert.Equal(result.bhBodyComposition2X0.bodyFatKg / 2, result.bhBodySegment.bodyFatKg.trunk);
            Assert.Equal(30, result.bhSuggestion.bodyAge);
            // 70.5 / 1.75² ≈ 23.02 is kept in tenths as 230, and the ideal weight 673 matches 22 ×
            // 1.75² = 67.375.
            Assert.Equal(230, result.bhSuggestion.bmi);
            Assert.Equal(673, result.bhSuggestion.idealWeightKg);
            Assert.Equal(141, result.bhSuggestion.walking);
            Assert.InRange(result.fatLevel.rightArm, 1, 3);
            Assert.Equal(2, result.balanceFatArmLegLevel);

            module.SetBMH05108Body270(port, Body(90, 800));
            for (int i = 0; i < 5; i++) Assert.True(frames.Wait(5000));
            // Age 90 gives the age error while the weight 705 and body age 30 of the first request
            // remain, even though 800 was sent.
            Assert.Equal(Bh1ErrorType.ERROR_TYPE_AGE, result.errorType);
            Assert.Equal(705, result.bhBodyComposition2X0.weightKg);
            Assert.Equal(30, result.bhSuggestion.bodyAge);
        }

        [Fact]
        public void TwoLegsAndTwoArms_FilledFromSentInfo()
        {
            Open();
            var legs = new SemaphoreSlim(0);
            var arms = new SemaphoreSlim(0);
            module.BMH05108Body140UpdateEvent_TwoLegs += (s, e) => legs.Release();
            module.BMH05108Body140UpdateEvent_TwoArms += (s, e) => arms.Release();
            module.SetBMH05108Body140_TwoLegs(port, Body(30, 705));
            Assert.True(legs.Wait(5000));
            var twoLegs = module.bmh05108_TwoLegs.bhBodyComposition140;
            Assert.Equal(Bh1ErrorType.ERROR_TYPE_NONE, module.bmh05108_TwoLegs.errorType);
            Assert.Equal(230, twoLegs.bmi);
            Assert.Equal(30, twoLegs.bodyAge);
            Assert.Equal(673, twoLegs.idealWeightKg);
            Assert.Equal(211, twoLegs.badmintonTableTennis); // the last field of the frame

            var body = Body(30, 600);
            body.sex = 7;
            module.SetBMH05108Body140_TwoArms(port, body);
            Assert.True(arms.Wait(5000));
            Assert.Equal(Bh1ErrorType.ERROR_TYPE_SEX, module.bmh05108_TwoArms.errorType);
            // The sex error leaves bmi at 0, as this module has no earlier two-arms result.
            Assert.Equal(0, module.bmh05108_TwoArms.bhBodyComposition140.bmi);
            module.SetBMH05108Body140_TwoArms(port, Body(40, 600));
            Assert.True(arms.Wait(5000));
            // 60.0 / 1.75² ≈ 19.59, yet 195 is expected, so the value is truncated rather than
            // rounded.
            Assert.Equal(195, module.bmh05108_TwoArms.bhBodyComposition140.bmi);
            Assert.Equal(40, module.bmh05108_TwoArms.bhBodyComposition140.bodyAge);
        }
    }
}
