/*
 * Sends a single electrode code measured across both legs to the v2/twoLegs endpoint, together
 * with age, height, sex and weight, and returns the raw JSON reply. The string dictionary is
 * signed through the Sign helper with a timestamp and the access secret. The same dictionary is
 * then posted as the JSON body with AccessKey, Timestamp and Sign headers. Exceptions are printed
 * and rethrown.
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
    public class WebBodyTwoLegs
    {
        /// <summary>
        /// 2电极 计算双腿体成分
        /// </summary>
        /// <param name="bodyTwoLegsInfo"></param>
        public string GetTwoLegsBia(BodyTwoLegsInfo bodyTwoLegsInfo, String clientUser = "BMH05106AP", String accessKey = "YOUR_ACCESS_KEY", String accessSecret = "YOUR_ACCESS_SECRET")
        {
            // Whole seconds since the Unix epoch, shared by the signed text and the Timestamp
            // header.
            DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            long timestamp = (long)(DateTime.Now - startTime).TotalSeconds;

            try
            {
                // peopleType is fixed at "0". Weight is formatted with F2 under the invariant
                // culture, so 80.125 becomes 80.13 (rounded to two decimals) with a dot.
                Dictionary<string, string> paramSr = new Dictionary<string, string> { {"clientUser", clientUser },
                                                                           {"age", bodyTwoLegsInfo.Age.ToString()},
                                                                           { "peopleType", "0" },
                                                                           {"heightCm", bodyTwoLegsInfo.HeightCm.ToString() },
                                                                           {"sex", bodyTwoLegsInfo.Sex.ToString() },
                                                                           {"weightKg", bodyTwoLegsInfo.WeightKg.ToString("F2", CultureInfo.InvariantCulture) },
                                                                           {"zTwoLegsEnCode", bodyTwoLegsInfo.ZTwoLegsEnCode.ToString() },
                                                                          };
                string src = Sign.GetParamSrc(paramSr);
                Console.WriteLine(src);
                // The timestamp and accessSecret follow the parameter string before hashing, and
                // the secret is never sent.
                String sign = src + "&timestamp=" + timestamp.ToString() + "&accessSecret=" + accessSecret;
                if (!string.IsNullOrEmpty(sign))
                {
                    sign = Sign.GetMd5(sign);
                }
                Console.WriteLine(sign);

                RestClient client = new RestClient(WebApiConfig.baseAddress + "v2/twoLegs");
                client.Timeout = -1;
                RestRequest request = new RestRequest(Method.POST);
                request.AddHeader("AccessKey", accessKey);
                request.AddHeader("Timestamp", timestamp.ToString());
                request.AddHeader("Sign", sign);
                request.AddHeader("Content-Type", "application/json");
                request.AddJsonBody(paramSr);
                IRestResponse response = client.Execute(request);
                // The response body is passed back unparsed, whatever status the reply carried.
                return response.Content;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                // Logs the exception and rethrows it unchanged for the caller to handle.
                throw;
            }

        }
    }
}
