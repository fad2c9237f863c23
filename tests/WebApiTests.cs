/*
 * Calls BodyCompositionBll and the WebBody120, WebBody220 and WebBody270 clients against the web
 * API address in the static WebApiConfig.baseAddress, and checks the items parsed from each reply:
 * name, value, unit, level, standard range, description and tips. Expected values follow from the
 * inputs, chiefly BMI from weight and height. One test points the address at a local HttpListener
 * to capture the request body instead of reading a reply.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Bmb05106BLL;
using Bmb05106DAL;
using Bmb05106Models;
using Xunit;

namespace Bmb05106Tests
{
    /// <summary>Runs against the web API stand-in whose base address the stubs script puts in BMB_WEB_API.</summary>
    public class WebApiTests
    {
        private const string Secret = "YOUR_APP_SECRET"; // the one BodyCompositionBll sends

        public WebApiTests()
        {
            // The address is static; xUnit builds a new instance per test, so this resets what the
            // listener test overwrites. Without the variable, requests go to port 1 on loopback.
            WebApiConfig.baseAddress = Environment.GetEnvironmentVariable("BMB_WEB_API") ?? "http://127.0.0.1:1/bia/";
        }

        private static Body270Info Info(double weightKg) => new Body270Info
        {
            UserId = "u1", Age = 30, HeightCm = 175, Sex = 1, WeightKg = weightKg,
            Z20KhzRightArmEnCode = 300, Z20KhzTrunkEnCode = 30, Z100KhzLeftLegEnCode = 250,
        };

        [Fact]
        public void WholeBody_ItemsParsedFromReply()
        {
            var bll = new BodyCompositionBll();
            var composition = bll.GetBodyComposition(bll.GetBodyCompositionStr(Info(70)));
            Assert.Equal(new[] { "weight", "bmi" }, composition.BodyCompositions.Select(i => i.Name));
            var bmi = composition.BodyCompositions[1];
            // 70 / 1.75² ≈ 22.86, sent back as "22.9" and inside 18.5–24.0, hence "normal"; at 90
            // kg it is about 29.4, above 24, hence "high".
            Assert.Equal("22.9", bmi.Value);
            Assert.Equal("kg/m2", bmi.Unit);
            Assert.Equal("normal", bmi.Level);
            Assert.Equal(new[] { "18.5", "24.0" }, bmi.Stand);
            Assert.StartsWith("Body mass index", bmi.Description);
            Assert.Equal("Keep BMI between 18.5 and 24", bmi.Tips);
            Assert.Equal("high", bll.GetBodyComposition(bll.GetBodyCompositionStr(Info(90))).BodyCompositions[1].Level);
        }

        [Fact]
        public void TwoLegsAndTwoArms_ReplyForTheReadingsSent()
        {
            var bll = new BodyCompositionBll();
            var legs = bll.GetBodyTwoLegsCompositionStr(new BodyTwoLegsInfo { Age = 30, HeightCm = 180, Sex = 0, WeightKg = 81, ZTwoLegsEnCode = 500 });
            // Code 1000 marks a successful reply; the wrong-secret test checks it is absent.
            Assert.Contains("\"code\":\"1000\"", legs);
            Assert.Equal("81.0", bll.GetBodyComposition(legs).BodyCompositions[0].Value);
            var arms = bll.GetBodyTwoArmsCompositionStr(new BodyTwoArmsInfo { Age = 30, HeightCm = 160, Sex = 0, WeightKg = 40, ZTwoArmsEnCode = 600 });
            // 40 / 1.6² ≈ 15.6 is below 18.5, hence "low".
            Assert.Equal("low", bll.GetBodyComposition(arms).BodyCompositions[1].Level);
        }

        [Fact]
        public void Body120And220_CompositionFollowsInput()
        {
            var a = new WebBody120().GetBia(new Body120Info { Age = 30, HeightCm = 170, Sex = 1, WeightKg = 60, ZLeftBodyEnCode = 500 }, accessSecret: Secret);
            var b = new WebBody120().GetBia(new Body120Info { Age = 30, HeightCm = 170, Sex = 1, WeightKg = 75, ZLeftBodyEnCode = 500 }, accessSecret: Secret);
            Assert.Equal("60.0", a.BodyCompositions[0].Value);
            Assert.Equal("75.0", b.BodyCompositions[0].Value);
            var c = new WebBody220().GetBia(new Body220Info { Age = 40, HeightCm = 160, Sex = 0, WeightKg = 50 }, accessSecret: Secret);
            var d = new WebBody220().GetBia(new Body220Info { Age = 40, HeightCm = 190, Sex = 0, WeightKg = 50 }, accessSecret: Secret);
            // 50 / 1.6² ≈ 19.53 and 50 / 1.9² ≈ 13.85 give "19.5" and "13.9"; the weight range at
            // 190 cm is 18.5 × 3.61 ≈ 66.8 and 24 × 3.61 ≈ 86.6.
            Assert.Equal("19.5", c.BodyCompositions[1].Value);
            Assert.Equal("13.9", d.BodyCompositions[1].Value);
            Assert.Equal(new[] { "66.8", "86.6" }, d.BodyCompositions[0].Stand);
        }

        [Fact]
        public void Body120_ReadingsSentUnderTheirKeys_WeightWithDecimalPoint()
        {
            // Port 0 lets the system pick a free port, which is read back and released for the
            // HttpListener.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            var address = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            var listener = new HttpListener(); // takes the one request and keeps its body
            listener.Prefixes.Add(address);
            listener.Start();
            // Blocks on GetContext until the one request arrives, returns its body and closes the
            // empty response.
            var body = Task.Run(() =>
            {
                var context = listener.GetContext();
                string json;
                using (var reader = new StreamReader(context.Request.InputStream)) json = reader.ReadToEnd();
                context.Response.Close();
                return json;
            });
            WebApiConfig.baseAddress = address;
            var culture = Thread.CurrentThread.CurrentCulture;
            // With a comma as decimal separator, the body must still carry the weight with a
            // point.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE"); // decimal comma
            try
            {
                // No accessSecret is passed and the result is ignored; only the request body is
                // checked.
                new WebBody120().GetBia(new Body120Info { WeightKg = 70.5f, ZLeftBodyEnCode = 1, ZLeftArmEnCode = 2, ZLeftLegEnCode = 3, ZRightArmEnCode = 4, ZRightLegEnCode = 5 });
            }
            finally { Thread.CurrentThread.CurrentCulture = culture; listener.Close(); }
            // ZLeftBodyEnCode travels under z20KhzTrunkEnCode and the arm and leg readings under
            // their matching z20Khz keys, all as quoted strings, with the weight given to two
            // decimals.
            Assert.Contains("\"weightKg\":\"70.50\",\"z20KhzRightArmEnCode\":\"4\",\"z20KhzLeftArmEnCode\":\"2\",\"z20KhzTrunkEnCode\":\"1\",\"z20KhzRightLegEnCode\":\"5\",\"z20KhzLeftLegEnCode\":\"3\"", body.Result);
        }

        [Fact]
        public void WrongSecret_EmptyRecord()
        {
            var reply = new WebBody270().GetBodyComposition(Info(70), "id", "key", "wrong secret");
            Assert.DoesNotContain("1000", reply);
            // With a rejected secret BodyCompositionBll yields an empty item list, while
            // WebBody120 leaves BodyCompositions null.
            Assert.Empty(new BodyCompositionBll().GetBodyComposition(reply).BodyCompositions);
            Assert.Null(new WebBody120().GetBia(new Body120Info { HeightCm = 170, WeightKg = 60 }, accessSecret: "wrong").BodyCompositions);
        }
    }
}
