/*
 * Posts one measurement to the web API's body120 endpoint and returns the body composition the
 * service computes from it. The request carries age, height, sex, weight and five electrode codes
 * at 20 kHz. The same string dictionary is used twice: once through the Sign helper, together with
 * a timestamp and the access secret, to build a signature, and once as the JSON body sent with
 * AccessKey, Timestamp and Sign headers. The parameter string, the signature and the response are
 * written to the console.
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
    public class WebBody120
    {
        /// <summary>
        /// 计算体成分
        /// </summary>
        /// <param name="body120Info"></param>
        public BodyComposition GetBia(Body120Info body120Info, String clientUser = "BMH05106AP", String accessKey = "YOUR_ACCESS_KEY", String accessSecret = "YOUR_ACCESS_SECRET")
        {
            // Subtracting the epoch, converted to local time, from the local now gives whole
            // seconds since the Unix epoch. The same value goes into the signed text and the
            // Timestamp header, so both must come from this one variable.
            DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            long timestamp = (long)(DateTime.Now - startTime).TotalSeconds;

            try
            {
                // F2 with the invariant culture always gives two decimals and a dot, so a weight
                // of 65.5 is sent as 65.50 on every machine. The trunk field is filled from
                // ZLeftBodyEnCode.
                Dictionary<string, string> paramSr = new Dictionary<string, string> { {"clientUser", clientUser },
                                                                           {"age", body120Info.Age.ToString()},
                                                                           {"heightCm", body120Info.HeightCm.ToString() },
                                                                           {"sex", body120Info.Sex.ToString() },
                                                                           {"weightKg", body120Info.WeightKg.ToString("F2", CultureInfo.InvariantCulture) },
                                                                           {"z20KhzRightArmEnCode", body120Info.ZRightArmEnCode.ToString() },
                                                                           {"z20KhzLeftArmEnCode", body120Info.ZLeftArmEnCode.ToString() },
                                                                           {"z20KhzTrunkEnCode", body120Info.ZLeftBodyEnCode.ToString() },
                                                                           {"z20KhzRightLegEnCode", body120Info.ZRightLegEnCode.ToString() },
                                                                           {"z20KhzLeftLegEnCode", body120Info.ZLeftLegEnCode.ToString() },
                                                                          };
                string src = Sign.GetParamSrc(paramSr);
                Console.WriteLine(src);
                // The signed text is the parameter string followed by the timestamp and
                // accessSecret, and it is hashed by Sign.GetMd5. The secret only enters the hash
                // and is not itself sent in a header or the body.
                String sign = src + "&timestamp=" + timestamp.ToString() + "&accessSecret=" + accessSecret;
                if (!string.IsNullOrEmpty(sign))
                {
                    sign = Sign.GetMd5(sign);
                }
                Console.WriteLine(sign);

                RestClient client = new RestClient(WebApiConfig.baseAddress + "body120");
                client.Timeout = -1;
                RestRequest request = new RestRequest(Method.POST);
                request.AddHeader("AccessKey", accessKey);
                request.AddHeader("Timestamp", timestamp.ToString());
                request.AddHeader("Sign", sign);
                request.AddHeader("Content-Type", "application/json");
                request.AddJsonBody(paramSr);
                IRestResponse response = client.Execute(request);
                // The raw content is parsed into BodyComposition, so the result depends on the
                // JSON field names the service returns.
                var responseObj = JsonConvert.DeserializeObject<BodyComposition>(response.Content);
                Console.WriteLine(response.Content);
                return responseObj;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                // A bare throw keeps the original stack trace after the exception has been logged.
                throw;
            }

        }
    }
}
