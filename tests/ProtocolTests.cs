/*
 * Builds module reply frames by hand and passes them straight to SerialBmh05106.ProtocolAnalysis,
 * with no port, then checks the decoded weightStatus, the log lines and the stable weights
 * gathered from the weight event. Module number 0 is passed unless a test needs another.
 */
using System.Collections.Generic;
using System.Linq;
using Bmb05106BLL;
using Xunit;

namespace Bmb05106Tests
{
    /// <summary>The frame rules of SerialBmh05106.ProtocolAnalysis, fed bytes directly.</summary>
    public class ProtocolTests
    {
        private readonly SerialBmh05106 module = new SerialBmh05106();
        private readonly List<double> weights = new List<double>();

        public ProtocolTests()
        {
            module.WeightStatusUpdateEvent05106 += (s, e) => weights.Add(((WeightStatus)s).stableWeightKg);
        }

        /// <summary>A module frame: 0xAA, length, the body, then the two's complement of the sum.</summary>
        private static byte[] Frame(params byte[] body)
        {
            var frame = new List<byte> { 0xAA, (byte)(body.Length + 3) };
            frame.AddRange(body);
            // The checksum makes all bytes sum to zero modulo 256: for Frame(0xA0, 0x01) the bytes
            // AA 05 A0 01 sum to 336, and (byte)(256 - 336) is 0xB0, taking the total to 512.
            frame.Add((byte)(0x100 - frame.Sum(b => b)));
            return frame.ToArray();
        }

        /// <summary>
        /// The body is 11 bytes, so the length byte is 14, and both weight pairs are little-endian:
        /// 0x10, 0x27 reads as 0x2710 = 10000.
        /// </summary>
        private static byte[] Weight(byte status, byte low, byte high)
            => Frame(0xA1, status, 0x00, low, high, low, high, 0x01, 0x00, 0x00, 0x00);

        [Fact]
        public void SplitFrame_CompletedByNextRead()
        {
            var frame = Weight(0x40, 0x10, 0x27);
            module.ProtocolAnalysis(frame.Take(6), 0);
            Assert.Empty(weights);
            // An empty read between the two parts must not discard the six bytes already buffered.
            module.ProtocolAnalysis(new byte[0], 0);
            module.ProtocolAnalysis(frame.Skip(6), 0);
            Assert.Equal(new double[] { 10000 }, weights);
            Assert.Equal(WeightStatusEnum.LoadOk, module.weightStatus.status);
            // A single Rx line shows the frame is logged once when complete, not once per chunk.
            Assert.Single(module.Logs, l => l.Contains("Rx"));
        }

        [Fact]
        public void JunkBadChecksumAndSeveralFrames()
        {
            var bad = Weight(0x40, 0x01, 0x00);
            // Raising the last byte breaks the zero sum, so this weight-1 frame must be dropped.
            bad[bad.Length - 1]++;
            var bytes = new byte[] { 0x01, 0x55, 0x00 }.Concat(bad).Concat(Weight(0x40, 0x02, 0x00))
                .Concat(Frame(0xA0, 0x01)).Concat(Weight(0x40, 0x03, 0x00));
            module.ProtocolAnalysis(bytes, 0);
            // The A0 frame between weights 2 and 3 is a mode reply that only logs.
            Assert.Equal(new double[] { 2, 3 }, weights);
            Assert.Contains(module.Logs, l => l.Contains("Set Weight Mode Ok"));
        }

        [Fact]
        public void BadLengthDropped_NextFrameStillRead()
        {
            // Length 2 is below the three bytes of header, length and checksum; 0x90 asks for 144
            // bytes, which would stall the next frame if kept waiting.
            module.ProtocolAnalysis(new byte[] { 0xAA, 0x02, 0x00, 0x00, 0x00 }, 0);
            module.ProtocolAnalysis(new byte[] { 0xAA, 0x90, 0x00, 0x00, 0x00 }, 0);
            Assert.Empty(weights);
            module.ProtocolAnalysis(Weight(0x40, 0x05, 0x00), 0);
            Assert.Equal(new double[] { 5 }, weights);
        }

        [Fact]
        public void WeightStatusRules()
        {
            module.ProtocolAnalysis(Weight(0xC3, 0xFF, 0xFF), 0);
            Assert.Equal(WeightStatusEnum.Cal3, module.weightStatus.status);
            // 0xFF, 0xFF reads as signed 16-bit, so -1 rather than 65535.
            Assert.Equal(-1, module.weightStatus.currentWeightKg);
            module.ProtocolAnalysis(Weight(0x21, 0x00, 0x01), 9); // decoded, no event for module 9
            Assert.Equal(WeightStatusEnum.NoLoad, module.weightStatus.status);
            Assert.Equal(256, module.weightStatus.stableWeightKg);
            Assert.Single(weights);
        }
    }
}
