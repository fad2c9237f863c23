/*
 * Posts one measurement to the body220 endpoint and returns the body composition the service
 * computes. The request carries age, height, sex, weight and ten electrode codes: right arm, left
 * arm, trunk, right leg and left leg at both 20 kHz and 100 kHz. The dictionary is first turned
 * into a signature through the Sign helper, together with a timestamp and the access secret. The
 * same dictionary is then sent as the JSON body, with AccessKey, Timestamp and Sign headers, and
 * the reply is deserialized into BodyComposition.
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
    public class WebBody220
    {
        /// <summary>
        /// 计算体成分
        /// </summary>
        /// <param name="body220Info"></param>
        public BodyComposition GetBia(Body220Info body220Info, String clientUser = "BMH05106AP", String accessKey = "YOUR_ACCESS_KEY", String accessSecret = "YOUR_ACCESS_SECRET")
        {
            // Gives whole seconds since the Unix epoch. This value is used both inside the signed
            // text and in the Timestamp header, so the two always agree.
            DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            long timestamp = (long)(DateTime.Now - startTime).TotalSeconds;

            try
            {
                // Every value is a string, which lets one dictionary feed both the signature and
                // the JSON body. Weight uses F2 with the invariant culture, so 72 is sent as 72.00
                // with a dot on any locale.
                Dictionary<string, string> paramSr = new Dictionary<string, string> {   
                    {"clientUser", clientUser },
                    {"age", body220Info.Age.ToString()},
                    {"heightCm", body220Info.HeightCm.ToString() },
                    {"sex", body220Info.Sex.ToString() },
                    {"weightKg", body220Info.WeightKg.ToString("F2", CultureInfo.InvariantCulture) },
                    {"z20KhzRightArmEnCode", body220Info.Z20KhzRightArmEnCode.ToString() },
                    {"z20KhzLeftArmEnCode", body220Info.Z20KhzLeftArmEnCode.ToString() },
                    {"z20KhzTrunkEnCode", body220Info.Z20KhzTrunkEnCode.ToString() },
                    {"z20KhzRightLegEnCode", body220Info.Z20KhzRightLegEnCode.ToString() },
                    {"z20KhzLeftLegEnCode", body220Info.Z20KhzLeftLegEnCode.ToString() },
                    {"z100KhzRightArmEnCode", body220Info.Z100KhzRightArmEnCode.ToString() },
                    {"z100KhzLeftArmEnCode", body220Info.Z100KhzLeftArmEnCode.ToString() },
                    {"z100KhzTrunkEnCode", body220Info.Z100KhzTrunkEnCode.ToString() },
                    {"z100KhzRightLegEnCode", body220Info.Z100KhzRightLegEnCode.ToString() },
                    {"z100KhzLeftLegEnCode", body220Info.Z100KhzLeftLegEnCode.ToString() },
                };
                string src = Sign.GetParamSrc(paramSr);
                Console.WriteLine(src);
                // The timestamp and accessSecret are appended after the parameter string before
                // hashing. The secret itself is never placed in the request.
                String sign = src + "&timestamp=" + timestamp.ToString() + "&accessSecret=" + accessSecret;
                if (!string.IsNullOrEmpty(sign))
                {
                    sign = Sign.GetMd5(sign);
                }
                Console.WriteLine(sign);

                RestClient client = new RestClient(WebApiConfig.baseAddress + "body220");
                client.Timeout = -1;
                RestRequest request = new RestRequest(Method.POST);
                request.AddHeader("AccessKey", accessKey);
                request.AddHeader("Timestamp", timestamp.ToString());
                request.AddHeader("Sign", sign);
                request.AddHeader("Content-Type", "application/json");
                request.AddJsonBody(paramSr);
                IRestResponse response = client.Execute(request);
                // The response content is deserialized into BodyComposition and returned to the
                // caller as is.
                var responseObj = JsonConvert.DeserializeObject<BodyComposition>(response.Content);
                Console.WriteLine(response.Content);
                return responseObj;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                // The exception is printed and then rethrown unchanged, so callers still see the
                // failure.
                throw;
            }

        }
    }
}
