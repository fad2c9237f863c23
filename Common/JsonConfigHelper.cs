/*
 * Keeps string settings as one flat JSON object in a file, through a single static dictionary
 * shared by all three methods. ReadConfig reloads that dictionary from the file it is given.
 * WriteConfig and DeleteConfig save the whole dictionary to their file, so a write carries
 * whatever was last read, from any file. Reading the same file first keeps that file's other keys.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Common
{
    public static class JsonConfigHelper
    {
        public static string ReadConfig(string key, string fileName)
        {
            // A missing file is created empty. An empty file deserializes to null, so the lookup
            // returns an empty string and the next write starts a new dictionary.
            if (!File.Exists(fileName)) File.Create(fileName).Close();
            string dicjson = File.ReadAllText(fileName);
            try
            {
                _configDic = JsonConvert.DeserializeObject<Dictionary<string, string>>(dicjson);
            }
            catch
            {
                _configDic = new Dictionary<string, string>();
            }
            if (_configDic != null && _configDic.ContainsKey(key))
            {
                return _configDic[key];
            }
            return string.Empty;
        }

        public static void WriteConfig(string key, string value, string fileName)
        {
            if (_configDic == null) _configDic = new Dictionary<string, string>();
            _configDic[key] = value;
            string configData = JsonConvert.SerializeObject(_configDic);
            File.WriteAllText(fileName, configData);
        }

        public static void DeleteConfig(string key, string fileName)
        {
            if (_configDic == null) return;
            if (!_configDic.ContainsKey(key)) return;
            _configDic.Remove(key);
            string configData = JsonConvert.SerializeObject(_configDic);
            File.WriteAllText(fileName, configData);
        }

        private static Dictionary<string, string> _configDic = new Dictionary<string, string>();
    }
}
