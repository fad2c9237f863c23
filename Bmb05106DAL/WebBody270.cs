/*
 * Posts one measurement to the v2/body270 endpoint and hands back the service's reply as an
 * unparsed string. The request carries age, height, sex, weight and ten electrode codes covering
 * arms, trunk and legs at 20 kHz and 100 kHz. A signature is built from the same dictionary with
 * the Sign helper, a timestamp and the access secret, and is sent with the AccessKey and Timestamp
 * headers. Unlike the other request classes, an exception here is logged and turned into a null
 * return instead of propagating.
 */
using System;
using System.Globalization;
using RestSharp;
using System.Collections.Generic;
using Newtonsoft.Json;
using Bmb05106Models;
using Common;

namespace Bmb05106DAL
{
    public class WebBody270
    {
        /// <summary>
        /// 计算体成分
        /// </summary>
        /// <param name="body270Info"></param>
        public string GetBodyComposition(Body270Info body270Info, String clientUser = "BMH05106AP", String accessKey = "YOUR_ACCESS_KEY", String accessSecret = "YOUR_ACCESS_SECRET")
        {
            // Whole seconds since the Unix epoch, taken once so the signed text and the Timestamp
            // header carry the same number.
            DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            long timestamp = (long)(DateTime.Now - startTime).TotalSeconds;

            try
            {
                // Weight is formatted with F2 under the invariant culture, for example 58.25, so
                // the signed text does not vary with the machine's locale.
                Dictionary<string, string> paramSr = new Dictionary<string, string> {   
                    {"clientUser", clientUser },
                    {"age", body270Info.Age.ToString()},
                    {"heightCm", body270Info.HeightCm.ToString() },
                    {"sex", body270Info.Sex.ToString() },
                    {"weightKg", body270Info.WeightKg.ToString("F2", CultureInfo.InvariantCulture) },
                    {"z20KhzRightArmEnCode", body270Info.Z20KhzRightArmEnCode.ToString() },
                    {"z20KhzLeftArmEnCode", body270Info.Z20KhzLeftArmEnCode.ToString() },
                    {"z20KhzTrunkEnCode", body270Info.Z20KhzTrunkEnCode.ToString() },
                    {"z20KhzRightLegEnCode", body270Info.Z20KhzRightLegEnCode.ToString() },
                    {"z20KhzLeftLegEnCode", body270Info.Z20KhzLeftLegEnCode.ToString() },
                    {"z100KhzRightArmEnCode", body270Info.Z100KhzRightArmEnCode.ToString() },
                    {"z100KhzLeftArmEnCode", body270Info.Z100KhzLeftArmEnCode.ToString() },
                    {"z100KhzTrunkEnCode", body270Info.Z100KhzTrunkEnCode.ToString() },
                    {"z100KhzRightLegEnCode", body270Info.Z100KhzRightLegEnCode.ToString() },
                    {"z100KhzLeftLegEnCode", body270Info.Z100KhzLeftLegEnCode.ToString() },
                };
                string src = Sign.GetParamSrc(paramSr);
                Console.WriteLine(src);
                // The accessSecret is only appended to the text that Sign.GetMd5 hashes; the
                // request itself never carries it.
                String sign = src + "&timestamp=" + timestamp.ToString() + "&accessSecret=" + accessSecret;
                if (!string.IsNullOrEmpty(sign))
                {
                    sign = Sign.GetMd5(sign);
                }
                Console.WriteLine(sign);

                RestClient client = new RestClient(WebApiConfig.baseAddress + "v2/body270");
                client.Timeout = -1;
                RestRequest request = new RestRequest(Method.POST);
                request.AddHeader("AccessKey", accessKey);
                request.AddHeader("Timestamp", timestamp.ToString());
                request.AddHeader("Sign", sign);
                request.AddHeader("Content-Type", "application/json");
                request.AddJsonBody(paramSr);
                IRestResponse response = client.Execute(request);
                // The raw content is returned without parsing, so callers must deserialize the
                // JSON themselves.
                return response.Content;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                // Any exception is printed and mapped to null, so callers have to check for null
                // rather than catch.
                return null;
            }

        }
    }
}
