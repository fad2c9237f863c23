/*
 * Builds a canonical key=value string from request parameters and hashes text to an uppercase MD5
 * hex digest.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Common
{
    public class Sign
    {
        /// <summary>
        /// 把参数用&连着传过来
        /// </summary>
        /// <param name="paramsMap"></param>
        /// <returns></returns>
        public static string GetParamSrc(Dictionary<string, string> paramsMap)
        {
            // Keys are sorted, so the result does not depend on dictionary order: {b:2, a:1} gives
            // "a=1&b=2" once the trailing & is cut off. An empty map makes the Substring length
            // -1, which throws, so at least one entry is required.
            var str = new StringBuilder();

            foreach (KeyValuePair<string, string> kv in paramsMap.OrderBy(objDic => objDic.Key))
            {
                str.Append(kv.Key + "=" + kv.Value + "&");
            }
            return str.ToString().Substring(0, str.ToString().Length - 1);
        }

        /// <summary>
        /// MD5加密
        /// </summary>
        /// <returns></returns>
        public static string GetMd5(string myString)
        {
            // Blank input returns null. Otherwise the UTF-8 bytes are hashed and each of the 16
            // hash bytes becomes two hex digits, giving 32 uppercase characters.
            if (string.IsNullOrWhiteSpace(myString)) return null;
            var md5 = new MD5CryptoServiceProvider();
            var fromData = Encoding.UTF8.GetBytes(myString);
            var targetData = md5.ComputeHash(fromData);
            return targetData.Aggregate<byte, string>(null, (current, item) => current + item.ToString("x2")).ToUpper();
        }
    }
}
