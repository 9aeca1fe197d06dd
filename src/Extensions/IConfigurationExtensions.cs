/*
 * Binds configuration sections to typed objects and writes objects back into the JSON file that
 * supplies a section. Reading and writing resolve the default key the same way: an explicit key
 * first, then the type's KeyAttribute, then the type name. A write finds the JSON provider holding
 * that key in GlobalConfig.IConfiguration. WriteJSONAsync then reads the whole file, UpdateNode
 * replaces the node at the colon-separated key, and the file is rewritten with indentation. The
 * configuration is not reloaded here.
 */
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace CALVADOR.Plugin.Tools.Extensions
{
    public static class IConfigurationExtensions
    {
        /// <summary>
        /// 获取配置类
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="configuration"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static T AsGet<T>(this IConfiguration configuration, string key = null)
        {
            Type configType = typeof(T);
            // For a generic T such as List<SystemSetting>, the first type argument supplies the
            // attribute and the default name, while binding still targets the full T.
            if (configType.IsGenericType)//针对 IEnumerable<T>
            {
                configType = configType.GetGenericArguments()?.FirstOrDefault();
            }

            var keyAttribute = configType.GetCustomAttribute<KeyAttribute>();
            // A null, empty or whitespace key falls back to KeyAttribute.Key and then to the type
            // name. For SystemSetting this gives "SystemSetting".
            if (string.IsNullOrWhiteSpace(key))
            {
                if (!string.IsNullOrWhiteSpace(keyAttribute?.Key))
                    key = keyAttribute.Key;
                else
                    key = configType.Name;
            }
            var section = configuration.GetSection(key);
            if (section == null)
                return default(T);
            return section.Get<T>();
        }

        /// <summary>
        /// 保存到json文件
        /// 本方法只支持基础对象Int Dattime String等 不支持Object类型
        /// 默认Key优先级 参数 > ObjectType.AttributeName > object.Name
        /// </summary>
        /// <typeparam name="T">需要保存的对象</typeparam>
        /// <param name="obj"></param>
        /// <param name="key">对象中所有属性的对应json 中的key父级节点</param>
        /// <returns></returns>
        public static async Task UpdateToJsonConfigurationFileAsync<T>(this T obj, string key = null)
        {
            var objectType = typeof(T);
            var noKey = string.IsNullOrWhiteSpace(key);
            // When T implements ICollection, a blank key throws before any provider lookup.
            if (objectType.GetInterfaces().Contains(typeof(ICollection)) && noKey)
                throw new Exception($"ICollection 类型必须填Key");
            key = key ?? objectType.GetCustomAttribute<KeyAttribute>()?.Key ?? objectType.Name;
            var sourceCombinationKey = new List<string>();
            // Picks the first provider that has any child keys under key. The as-cast gives null
            // when that provider is not a JSON provider, and that case throws the same error as no
            // match at all.
            var jsonSource = GlobalConfig.IConfiguration.Providers.FirstOrDefault(x => x.GetChildKeys(sourceCombinationKey, key).Any()) as Microsoft.Extensions.Configuration.Json.JsonConfigurationProvider;
            if (jsonSource == null)
                throw new Exception($"未能根据Key找到文件");
            string currentPath = Directory.GetCurrentDirectory();
            // Source.Path is combined with the process's current directory, so a relative path
            // resolves against wherever the process is running.
            await WriteJSONAsync(obj, key, Path.Combine(currentPath, jsonSource.Source.Path));
        }


        /// <summary>
        /// Walks the colon-separated key one segment at a time. For "A:B:C" it recurses into
        /// jToken["A"] with "B:C", then into ["B"] with "C", where the value is finally assigned.
        /// </summary>
        public static void UpdateNode(string key, JToken jToken, object value)
        {
            if (jToken == null)
            {
                // When an intermediate segment is missing, jToken[currentString] is null, so the
                // next recursion stops here with ArgumentNullException.
                throw new ArgumentNullException("jToken");
            }
            if (key.Contains(":"))
            {
                int indexOf = key.IndexOf(':');
                string currentString = key.Substring(0, indexOf);
                string nextString = key.Substring(indexOf, key.Length - indexOf).TrimStart(':');
                UpdateNode(nextString, jToken[currentString], value);
                return;
            }
            // Serializing and re-parsing turns any value, including a whole object, into a JToken
            // that replaces the existing property or adds it if absent.
            jToken[key] = JToken.Parse(JsonConvert.SerializeObject(value));
        }
        /// <summary>
        /// 写入JSON
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <param name="key"></param>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private static async Task WriteJSONAsync<T>(T obj, string key, string filePath)
        {
            try
            {
                JToken jToken;
                // The reader is disposed before the writer opens the same path. StreamWriter
                // truncates the file on open, so the whole document must already be in jToken.
                using (var streamReader = new StreamReader(filePath))
                {
                    using (var jsonTextReader = new JsonTextReader(streamReader))
                    {
                        jToken = JToken.ReadFrom(jsonTextReader);
                        UpdateNode(key, jToken, obj);
                    }
                }
                using (var streamWriter = new StreamWriter(filePath))
                {
                    using (var jsonTextWriter = new JsonTextWriter(streamWriter))
                    {
                        // Indented output keeps the rewritten file readable.
                        jsonTextWriter.Formatting = Formatting.Indented;
                        await jToken.WriteToAsync(jsonTextWriter);
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }            
        }
    }
}
