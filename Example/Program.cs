/*
 * Example: does what the tool's window does for one whole-body measurement. It creates
 * SerialPortHelper and SerialBmh05106, joins ReceiveData to ProtocolAnalysis, takes the weight and
 * the 20 kHz and 100 kHz impedances from the module, has the module analyse the whole body, asks
 * the web API for the composition of the same readings, saves the info and the composition to the
 * database and prints each result.
 * Usage (from the output folder, where data/dbBHM05106.db lies): mono Bmb05106Example.exe PORT API_BASE_ADDRESS
 */
using System;
using System.Data;
using System.Threading;
using Bmb05106BLL;
using Bmb05106DAL;
using Bmb05106Models;
using Common;
using Stubs;

namespace Bmb05106Example
{
    internal static class Program
    {
        /// <summary>
        /// Handed to ProtocolAnalysis with every batch of bytes received, so the parser reads each
        /// reply as coming from this module type.
        /// </summary>
        private const int Module = 2; // BMH05108 whole body

        private static int Main(string[] args)
        {
            // The base address is a shared static, so it must be set before any web call. A
            // missing argument throws IndexOutOfRangeException before the port is touched.
            WebApiConfig.baseAddress = args[1];
            var port = new SerialPortHelper();
            var module = new SerialBmh05106();
            // The parser is attached before Connect, so bytes that arrive as soon as the port
            // opens are not missed.
            port.ReceiveData += bytes => module.ProtocolAnalysis(bytes, Module);
            // If the port cannot be opened, the program ends with exit code 1 and nothing below
            // runs.
            if (!port.Connect(args[0]))
            {
                Console.WriteLine("cannot open " + args[0]);
                return 1;
            }
            // The pump loops only while the port is open, so Disconnect below also stops it.
            if (DataReceivedPump.IsMono) DataReceivedPump.Start(port.serialPort);

            // One counter serves all three reply events. Each event adds one, and Wait takes as
            // many as a step expects, so an event that comes late from one step counts toward the
            // next.
            var reply = new SemaphoreSlim(0);
            module.WeightStatusUpdateEvent05108_Body270 += (s, e) => reply.Release();
            module.ImpedanceStatusUpdateEvent05108_Body270 += (s, e) => reply.Release();
            module.BMH05108Body270UpdateEvent += (s, e) => reply.Release();

            // SetWeightMode returns a task. Waiting on it first means the ComResult printed
            // belongs to this command.
            module.SetWeightMode(port, WeightModes.Normal).Wait();
            Console.WriteLine("weight mode: " + module.ComResult);
            // The status comes back through WeightStatusUpdateEvent, so weightStatus is read only
            // after one reply has been counted.
            module.ReadWeightStatus(port);
            Wait(reply, 1);
            var weight = module.weightStatus;
            // The reading is divided by 10 to print kilograms. The saved info divides it the same
            // way.
            Console.WriteLine($"weight: {weight.status}, {weight.stableWeightKg / 10:F1} kg");

            // Each call switches the module to its frequency before reading, so the 20 kHz and 100
            // kHz readings are taken one after the other.
            var z20 = Impedances(port, module, reply, ImpedanceFreq.Fre20kHz);
            var z100 = Impedances(port, module, reply, ImpedanceFreq.Fre100kHz);

            // The profile is fixed. weight gets the raw reading cast to int, while the info for
            // the web API divides it by 10.
            var body = new Bmh05108BodyInfo { id = "user1", sex = 1, height = 175, age = 30, weight = (int)weight.stableWeightKg, z20kHz = z20, z100kHz = z100 };
            // Five reply events are expected for the analysis. If any one of them takes over five
            // seconds, Wait throws before the port is closed.
            module.SetBMH05108Body270(port, body);
            Wait(reply, 5);
            // The results are read only after all five events. The masses and rates are divided by
            // 10.0 for printing.
            var result = module.bmh05108_Body270;
            var c = result.bhBodyComposition2X0;
            Console.WriteLine($"module analysis: {result.errorType}; weight {c.weightKg / 10.0} kg, water {c.waterKg / 10.0} kg, fat {c.bodyFatKg / 10.0} kg, " +
                              $"protein {c.proteinKg / 10.0} kg, muscle {c.muscleKg / 10.0} kg, BMI {result.bhSuggestion.bmi / 10.0}, " +
                              $"fat rate {result.bhSuggestion.bodyFatRate / 10.0} %, body age {result.bhSuggestion.bodyAge}, score {result.bhSuggestion.bodyScore}");
            // The web call and the database steps below do not use the port, so it is closed here.
            port.Disconnect();

            // Carries the profile and both impedance readings, one field per segment and
            // frequency, for the web request and the database row.
            var info = new Body270Info
            {
                UserId = body.id, Age = (uint)body.age, HeightCm = (uint)body.height, Sex = (uint)body.sex, WeightKg = weight.stableWeightKg / 10,
                Z20KhzRightArmEnCode = z20.rightArm, Z20KhzLeftArmEnCode = z20.leftArm, Z20KhzTrunkEnCode = z20.trunk, Z20KhzRightLegEnCode = z20.rightLeg, Z20KhzLeftLegEnCode = z20.leftLeg,
                Z100KhzRightArmEnCode = z100.rightArm, Z100KhzLeftArmEnCode = z100.leftArm, Z100KhzTrunkEnCode = z100.trunk, Z100KhzRightLegEnCode = z100.rightLeg, Z100KhzLeftLegEnCode = z100.leftLeg,
            };
            // The text GetBodyCompositionStr returns for the info is parsed by GetBodyComposition,
            // and the same instance later saves the parsed items.
            var bll = new BodyCompositionBll();
            var composition = bll.GetBodyComposition(bll.GetBodyCompositionStr(info));
            foreach (var item in composition.BodyCompositions)
                Console.WriteLine($"web API: {item.Name} = {item.Value} {item.Unit}, level {item.Level} ({string.Join(" - ", item.Stand)})");

            // The info row is saved first, and the composition is stored under the same UserId.
            // Each call's boolean result is printed.
            Console.WriteLine("saved info: " + new Body270InfoBll().AddBody270Info(info));
            Console.WriteLine("saved composition: " + bll.AddBodyComposition(info.UserId, composition));
            foreach (var saved in new Body270InfoBll().GetBody270Infos())
                Console.WriteLine($"Body270Info row: {saved.UserId}, {saved.Age} y, {saved.HeightCm} cm, {saved.WeightKg} kg, z20 right arm {saved.Z20KhzRightArmEnCode}");
            // The table is read raw because its columns follow the item names saved, not a fixed
            // model.
            foreach (DataRow row in SqLiteHelper.ExecuteQueryDataTable("select * from BodyCompositionBody270").Rows)
                Console.WriteLine("BodyCompositionBody270 row: " + string.Join(", ", row.ItemArray));
            return 0;
        }

        /// <summary>
        /// Sets the body mode at one frequency and waits for that command. It then counts one
        /// impedance reply and copies its five segments into the shape Bmh05108BodyInfo takes.
        /// </summary>
        private static BhBodyImpedance Impedances(SerialPortHelper port, SerialBmh05106 module, SemaphoreSlim reply, ImpedanceFreq freq)
        {
            module.SetImpedanceMode(port, ImpedanceModes.Body270, freq).Wait();
            module.ReadImpedanceStatus(port);
            Wait(reply, 1);
            var s = module.impedanceStatus;
            Console.WriteLine($"impedance mode {freq}: {module.ComResult}; {s.status}: right arm {s.rightArm}, left arm {s.leftArm}, trunk {s.trunk}, right leg {s.rightLeg}, left leg {s.leftLeg}");
            return new BhBodyImpedance { rightArm = s.rightArm, leftArm = s.leftArm, trunk = s.trunk, rightLeg = s.rightLeg, leftLeg = s.leftLeg };
        }

        /// <summary>
        /// Each reply gets its own five-second limit, so waiting for the five analysis replies can
        /// take up to 25 seconds before the last one times out.
        /// </summary>
        private static void Wait(SemaphoreSlim reply, int count)
        {
            for (int i = 0; i < count; i++)
                if (!reply.Wait(5000)) throw new TimeoutException("no reply from the module");
        }
    }
}
