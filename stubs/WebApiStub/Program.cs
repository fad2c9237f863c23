/*
 * STAND-IN for the body-composition web API, which these machines cannot reach. Not the real
 * service: a plain HttpListener server on 127.0.0.1 that serves the five paths the Web* classes
 * post to (v2/body270, v2/twoLegs, twoArms, body120, body220 under any base path). It checks the
 * Sign header (uppercase MD5 of the sorted key=value body pairs joined by &, then &timestamp= and
 * &accessSecret=) and answers in the shape each caller reads, with the weight, BMI and the BMI
 * level worked out from the readings sent.
 * Usage: mono WebApiStub.exe PORT SECRET
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace WebApiStub
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            var secret = args[1];
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
            listener.Start();
            Console.WriteLine("web API stand-in on http://127.0.0.1:" + args[0] + "/");
            while (true)
            {
                var context = listener.GetContext();
                string reply;
                try
                {
                    reply = Answer(context.Request, secret);
                }
                catch (Exception e)
                {
                    reply = JsonConvert.SerializeObject(new { code = "1002", msg = e.Message });
                }
                var bytes = Encoding.UTF8.GetBytes(reply);
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private static string Answer(HttpListenerRequest request, string secret)
        {
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
            var values = JsonConvert.DeserializeObject<Dictionary<string, string>>(body);
            var src = string.Join("&", values.OrderBy(v => v.Key, StringComparer.Ordinal).Select(v => v.Key + "=" + v.Value))
                      + "&timestamp=" + request.Headers["Timestamp"] + "&accessSecret=" + secret;
            var sign = string.Concat(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(src)).Select(b => b.ToString("X2")));
            var path = request.Url.AbsolutePath;
            var list = path.EndsWith("/body120") || path.EndsWith("/body220");
            if (sign != request.Headers["Sign"])
                return JsonConvert.SerializeObject(new { code = "1001", msg = "sign error", timestamp = request.Headers["Timestamp"], data = "" });
            if (!list && !path.EndsWith("/v2/body270") && !path.EndsWith("/v2/twoLegs") && !path.EndsWith("/twoArms"))
                return JsonConvert.SerializeObject(new { code = "1004", msg = "no such path " + path, timestamp = request.Headers["Timestamp"], data = "" });

            var weight = double.Parse(values["weightKg"], System.Globalization.CultureInfo.InvariantCulture);
            var height = double.Parse(values["heightCm"]) / 100;
            var bmi = weight / (height * height);
            var items = new[]
            {
                Item("weight", "kg", weight, "Body weight", "Weigh at the same time each day", 18.5 * height * height, 24 * height * height),
                Item("bmi", "kg/m2", bmi, "Body mass index: weight over height squared", "Keep BMI between 18.5 and 24", 18.5, 24),
            };
            if (list)
            {
                var bodyCompositions = items.Select(i => new
                {
                    Name = i.name, Unit = i.unit, Value = i.value, Description = i.definition, Tips = i.tips,
                    Level = i.level, Stand = i.stand.ToList()
                });
                return JsonConvert.SerializeObject(new { BodyCompositions = bodyCompositions });
            }
            var data = items.Select(i => new
            {
                i.name, i.unit, i.value,
                description = JsonConvert.SerializeObject(new { i.definition, i.tips }),
                level = JsonConvert.SerializeObject(new { i.level, stand = JsonConvert.SerializeObject(i.stand) })
            });
            return JsonConvert.SerializeObject(new { code = "1000", msg = "success", timestamp = request.Headers["Timestamp"], data = JsonConvert.SerializeObject(data) });
        }

        private static (string name, string unit, string value, string definition, string tips, string level, string[] stand)
            Item(string name, string unit, double value, string definition, string tips, double low, double high)
        {
            var level = value < low ? "low" : value > high ? "high" : "normal";
            return (name, unit, value.ToString("F1"), definition, tips, level, new[] { low.ToString("F1"), high.ToString("F1") });
        }
    }
}
