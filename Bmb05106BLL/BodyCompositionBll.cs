/*
 * Saves measurement records, sends whole-body, two-leg and two-arm readings to web service
 * wrappers that return raw JSON, and turns the whole-body reply into a BodyComposition. Callers
 * fetch the string with GetBodyCompositionStr first, then pass it to GetBodyComposition. The class
 * keeps no state, so each call builds a fresh data or web object.
 */
using System.Collections.Generic;
using System.Linq;
using Bmb05106DAL;
using Bmb05106Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Bmb05106BLL
{
    public class BodyCompositionBll
    {
        public bool AddBodyComposition(string userId, BodyComposition bodyComposition)
            => new DbBodyComposition().AddBodyComposition(userId, bodyComposition);

        /// <summary>
        /// 获取人体成分参数
        /// </summary>
        /// <param name="bodyCompositionJson">返回数据的Json字符串</param>
        /// <returns></returns>
        public BodyComposition GetBodyComposition(string bodyCompositionJson) => DeserializeBody270(bodyCompositionJson);


        /// <summary>
        /// 用户信息接口，返回Json字符串
        /// </summary>
        /// <param name="body270Info"></param>
        /// <returns></returns>
        public string GetBodyCompositionStr(Body270Info body270Info) => new WebBody270().GetBodyComposition(body270Info, "YOUR_APP_ID", "YOUR_APP_KEY", "YOUR_APP_SECRET");

        /// <summary>
        /// 左右脚接口，返回Json字符串
        /// </summary>
        /// <param name="bodyTwoLegsInfo"></param>
        /// <returns></returns>
        public string GetBodyTwoLegsCompositionStr(BodyTwoLegsInfo bodyTwoLegsInfo)=> new WebBodyTwoLegs().GetTwoLegsBia(bodyTwoLegsInfo, "YOUR_APP_ID", "YOUR_APP_KEY", "YOUR_APP_SECRET");


        /// <summary>
        /// 左右手接口，返回Json字符串
        /// </summary>
        /// <param name="bodyTwoArmsInfo"></param>
        /// <returns></returns>
        public string GetBodyTwoArmsCompositionStr(BodyTwoArmsInfo bodyTwoArmsInfo)=> new WebBodyTwoArms().GetTwoArmsBia(bodyTwoArmsInfo, "YOUR_APP_ID", "YOUR_APP_KEY", "YOUR_APP_SECRET");





        /// <summary>
        /// Reads the reply by position, not by key. The first property value is the status and the
        /// fourth is a JSON array stored as text. Each item in that array holds nested JSON strings
        /// for description and level.
        /// </summary>
        private BodyComposition DeserializeBody270(string json)
        {
            BodyComposition bodyComposition = new BodyComposition();

            // Makes sure the list is never null, so the early return on a failed status still
            // gives back an empty record that can be enumerated.
            bodyComposition.BodyCompositions = bodyComposition.BodyCompositions ?? new List<DataItem>();


            // 解析 JSON 字符串
            JObject jsonObject = (JObject)JsonConvert.DeserializeObject(json);

            // Values are taken in property order, so reordering the reply's fields changes which
            // value is read as the status. A null parse leaves strs null, which falls into the
            // early return below.
            string[] strs = jsonObject?.Properties().Select(item => item.Value.ToString()).ToArray();

            // 解析状态码
            if ((strs?[0]) != "1000")
                return bodyComposition;


            // The reply needs at least four properties. The array arrives encoded as a string and
            // is parsed a second time here.
            JArray jArray = (JArray)JsonConvert.DeserializeObject(strs[3]);
            if (jArray == null)
            {
                // A bad status gives an empty record, but a null array gives null, so callers see
                // two different failure shapes.
                return null;
            }

            // 遍历数据项
            foreach (JToken item in jArray)
            {
                DataItem dataItem = new DataItem();
                // Description and level are strings of JSON rather than objects, so each is parsed
                // again. Missing keys leave the matching fields unset.
                string descriptionStr = item["description"]?.ToString();
                if (descriptionStr != null)
                {
                    //解析description字段中的 JSON
                    JObject descJsonObj = (JObject)JsonConvert.DeserializeObject(descriptionStr);
                    dataItem.Description = descJsonObj?["definition"]?.ToString();
                    dataItem.Tips = descJsonObj?["tips"]?.ToString();
                }

                //解析level字段中的 JSON
                string levelStr = item["level"]?.ToString();
                if (levelStr != null)
                {
                    JObject levelJsonObj = (JObject)JsonConvert.DeserializeObject(levelStr);
                    dataItem.Level = levelJsonObj?["level"]?.ToString();
                    string standStr = levelJsonObj?["stand"]?.ToString();
                    if (standStr != null)
                    {
                        // Stand is only created when the level JSON has a stand entry, and it
                        // stays unset otherwise. Each reference-range element is kept as text.
                        dataItem.Stand = new List<string>();
                        //解析stand字段中的 JSON
                        JArray standJsonArray = (JArray)JsonConvert.DeserializeObject(standStr);
                        if (standJsonArray != null)
                        {
                            foreach (JToken itemArray in standJsonArray)
                            {
                                dataItem.Stand.Add(itemArray.ToString());
                            }
                        }
                    }
                }


                // 解析其他字段
                dataItem.Name = item["name"]?.ToString();
                dataItem.Unit = item["unit"]?.ToString();
                dataItem.Value = item["value"]?.ToString();

                // Every array element is added, even one with no name or value, so the list length
                // always equals the reply array's length.
                bodyComposition.BodyCompositions.Add(dataItem);

            }

            return bodyComposition;
        }







    }
}
