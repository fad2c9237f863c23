/*
 * STAND-IN for the BMH05106 / BMH05108 module, a device these machines lack. Not the module's
 * firmware: a plain program that socat puts on the far end of a pty, reading host frames on
 * standard input and writing the module's frames to standard output. Host frames start with 0x55,
 * module frames with 0xAA; byte 1 is the whole length, byte 2 the command, and the last byte the
 * two's complement of the sum of the others. It echoes 0xA0 and 0xB0 (remembering the impedance
 * mode and frequency), answers 0xA1 with the weight on the scale (the first argument, in 0.1 kg),
 * 0xB1 with impedances for the remembered mode and frequency, 0xD0 with the five whole-body frames
 * and 0xD1 / 0xD2 with one two-limb frame, all worked out from the age, height, weight, sex and
 * impedances sent. Byte 4 of a D frame is the error type, from the ranges in Bh1ErrorType.
 * Usage: socat pty,raw,echo=0,link=PORT EXEC:"mono ModuleStub.exe WEIGHT"
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ModuleStub
{
    internal static class Program
    {
        private static Stream output;
        private static int weightOnScale = 705;
        private static byte impedanceMode, impedanceFreq;

        private static void Main(string[] args)
        {
            if (args.Length > 0) weightOnScale = int.Parse(args[0]);
            var input = Console.OpenStandardInput();
            output = Console.OpenStandardOutput();
            var cache = new List<byte>();
            var buffer = new byte[256];
            int read;
            while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                cache.AddRange(buffer.Take(read));
                while (true)
                {
                    var start = cache.IndexOf(0x55);
                    if (start < 0) { cache.Clear(); break; }
                    cache.RemoveRange(0, start);
                    if (cache.Count < 2 || cache.Count < cache[1]) break;
                    var frame = cache.Take(cache[1]).ToArray();
                    if (frame.Length < 5 || (byte)frame.Sum(b => b) != 0) { cache.RemoveAt(0); continue; }
                    cache.RemoveRange(0, frame.Length);
                    Answer(frame);
                }
            }
        }

        private static void Send(byte command, params byte[] payload)
        {
            var frame = new List<byte> { 0xAA, (byte)(payload.Length + 4), command };
            frame.AddRange(payload);
            frame.Add((byte)(0x100 - frame.Sum(b => b) & 0xFF));
            output.Write(frame.ToArray(), 0, frame.Count);
            output.Flush();
        }

        /// <summary>Appends each value in `size` bytes, low byte first.</summary>
        private static List<byte> Put(this List<byte> bytes, int size, params int[] values)
        {
            foreach (var value in values)
                for (int i = 0; i < size; i++) bytes.Add((byte)(value >> (8 * i)));
            return bytes;
        }

        private static void Answer(byte[] f)
        {
            switch (f[2])
            {
                case 0xA0:
                    Send(0xA0, f.Skip(3).Take(f.Length - 4).ToArray());
                    break;
                case 0xB0:
                    impedanceMode = f[3];
                    impedanceFreq = f[4];
                    Send(0xB0, f.Skip(3).Take(f.Length - 4).ToArray());
                    break;
                case 0xA1:
                    // Status LoadOk in the high nibble, not tared, stable and current weight, ADC count.
                    Send(0xA1, new List<byte> { 0x40, 0x00 }.Put(2, weightOnScale, weightOnScale).Put(4, weightOnScale * 100).ToArray());
                    break;
                case 0xB1:
                    // Impedances fall as the frequency rises (freq 1..9, 5 kHz to 500 kHz).
                    var scale = 100 - 5 * impedanceFreq;
                    var status = new List<byte> { impedanceFreq, 0x03, f[3] };
                    if (impedanceMode == 1)
                        Send(0xB1, status.Put(4, 3 * scale, 3 * scale + 10, scale / 4, 3 * scale - 20, 3 * scale - 10).ToArray());
                    else
                        Send(0xB1, status.Put(2, 60 - 2 * impedanceFreq).Put(4, (impedanceMode == 2 ? 5 : 6) * scale).ToArray());
                    break;
                case 0xD0:
                    WholeBody(f);
                    break;
                case 0xD1:
                case 0xD2:
                    TwoLimbs(f);
                    break;
            }
        }

        /// <summary>Error type for the sent sex, height (cm), age and weight (0.1 kg).</summary>
        private static byte Error(byte[] f, out int sex, out int height, out int age, out int weight)
        {
            sex = f[3];
            height = f[5];
            age = f[6];
            weight = f[7] | f[8] << 8;
            if (age < 3 || age > 79) return 1;
            if (height < 3 || height > 250) return 2;
            if (weight < 20 || weight > 3500) return 3;
            return (byte)(sex > 1 ? 4 : 0);
        }

        private static void WholeBody(byte[] f)
        {
            var error = Error(f, out var sex, out var height, out var age, out var weight);
            var z20 = Enumerable.Range(0, 5).Select(i => f[9 + 2 * i] | f[10 + 2 * i] << 8).ToArray();
            var fatRate = Math.Max(50, Math.Min(450, 100 + z20.Sum() / 20 + (sex == 0 ? 80 : 0) - height / 4)); // 0.1 %
            var fat = weight * fatRate / 1000;
            var freeMass = weight - fat;
            var water = freeMass * 73 / 100;
            var protein = freeMass * 19 / 100;
            var mineral = freeMass - water - protein;
            var muscle = water + protein;
            var bmi = weight * 10000 / (height * height); // 0.1 kg/m2
            int Low(int v) => v * 9 / 10;
            int High(int v) => v * 11 / 10;
            var idealWeight = 22 * height * height / 1000;
            Send(0xD0, new List<byte> { 0x41, error }.Put(2,
                weight, 185 * height * height / 10000, 240 * height * height / 10000,
                water, Low(water), High(water), fat, Low(fat), High(fat), protein, Low(protein), High(protein),
                mineral, Low(mineral), High(mineral), freeMass, Low(freeMass), High(freeMass), muscle, Low(muscle), High(muscle),
                mineral * 4 / 5, Low(mineral * 4 / 5), High(mineral * 4 / 5), muscle * 57 / 100, Low(muscle * 57 / 100), High(muscle * 57 / 100),
                water * 62 / 100, Low(water * 62 / 100), High(water * 62 / 100), water * 38 / 100, Low(water * 38 / 100), High(water * 38 / 100),
                freeMass * 6 / 10, Low(freeMass * 6 / 10), High(freeMass * 6 / 10), fat * 8 / 10).ToArray());
            // Segments: arms 6 % each, trunk 50 %, legs 19 % each of fat and muscle.
            var shares = new[] { 6, 6, 50, 19, 19 };
            var segments = new List<byte> { 0x42, error }
                .Put(2, shares.Select(s => fat * s / 100).ToArray()).Put(2, shares.Select(s => fatRate).ToArray())
                .Put(2, shares.Select(s => muscle * s / 100).ToArray()).Put(2, shares.Select(s => 1000 - fatRate).ToArray());
            Send(0xD0, segments.ToArray());
            Send(0xD0, new List<byte> { 0x43, error }
                .Put(1, Math.Max(0, 100 - Math.Abs(bmi - 220) / 5), age, 8, freeMass * 100 / (height * height / 100), 85, 75, 90, fatRate / 30, 1, 9)
                .Put(2, weight * 100 / Math.Max(1, idealWeight), 90, 110, bmi, 185, 240, fatRate, 100, 200,
                    370 + 21 * freeMass / 10, 1200, 1800, (370 + 21 * freeMass / 10) * 13 / 10, idealWeight, idealWeight,
                    idealWeight - weight, 0, idealWeight - weight, fatRate * 7 / 10, 70, 140).ToArray());
            Send(0xD0, new List<byte> { 0x44, error }.Put(2, Exercise(weight)).ToArray());
            Send(0xD0, new List<byte> { 0x55, error }
                .Put(1, shares.Select(s => fatRate < 100 ? 1 : fatRate > 250 ? 3 : 2).ToArray())
                .Put(1, shares.Select(s => muscle * 100 / weight < 70 ? 1 : 2).ToArray()).Put(1, 2, 2, 2, 2, 2, 2).ToArray());
        }

        /// <summary>The eight exercise figures, in the frame's order, for the weight in 0.1 kg.</summary>
        private static int[] Exercise(int weight) => new[] { 20, 25, 26, 40, 60, 55, 70, 30 }.Select(m => m * weight / 100).ToArray();

        private static void TwoLimbs(byte[] f)
        {
            var error = Error(f, out var sex, out var height, out var age, out var weight);
            var impedance = f[9] | f[10] << 8;
            var fatRate = Math.Max(50, Math.Min(450, 100 + impedance / 4 + (sex == 0 ? 80 : 0) - height / 4));
            var fat = weight * fatRate / 1000;
            var freeMass = weight - fat;
            var bmi = weight * 10000 / (height * height);
            var bmr = 370 + 21 * freeMass / 10;
            var muscle = freeMass * 92 / 100;
            Send(f[2], new List<byte> { 0x11, error }
                .Put(2, fat, fatRate).Put(1, 2).Put(2, 100, 200, 300).Put(2, bmi).Put(1, 185, 240).Put(2, 300)
                .Put(2, bmr, 1500).Put(1, age).Put(2, freeMass, fat * 8 / 10, fatRate * 7 / 10).Put(1, 2).Put(2, 140)
                .Put(1, Math.Max(0, 100 - Math.Abs(bmi - 220) / 5), 8, freeMass * 4 / 100, 25, 35)
                .Put(2, 22 * height * height / 1000, 600 - fatRate / 3, 500, 650).Put(1, fatRate / 30, 1, 9)
                .Put(2, muscle * 57 / 100).Put(1, 2).Put(2, 300).Put(2, 180).Put(1, 160, 200)
                .Put(2, muscle * 1000 / weight, muscle, muscle * 9 / 10, muscle * 11 / 10)
                .Put(2, Exercise(weight)).ToArray());
        }
    }
}
