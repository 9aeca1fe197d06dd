using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using CALVADOR.Plugin.Tools.Model.Enum;

namespace CALVADOR.Plugin.Tools.Component.Http
{
    /// <summary>
    /// Http请求帮助类
    /// </summary>
    public static class HttpUtils
    {
        /// <summary>
        /// 异步 获取
        /// </summary>
        /// <param name="url"> 请求url </param>
        /// <param name="param"> 请求参数 </param>
        /// <typeparam name="T"> 泛型 </typeparam>
        /// <returns></returns>
        public static async Task<T> GetAsync<T>(Apis url, object param = null)
        {
            // Every Apis member must carry a KeyAttribute holding its relative path. Without one,
            // this line throws.
            string key = typeof(Apis).GetField(url.ToString()).GetCustomAttribute<KeyAttribute>().Key;
            //拼接路径
            SplicingUrl(ref key);
            // The Dictionary argument selects the private overload. That overload splices again,
            // which has no effect on an absolute url.
            return await GetAsync<T>(key, GetDictionary(param));
        }

        /// <summary>
        /// 异步 获取
        /// </summary>
        /// <param name="url"> 请求url </param>
        /// <param name="param"> 请求参数 </param>
        /// <typeparam name="T"> 泛型 </typeparam>
        /// <returns></returns>
        public static async Task<T> GetAsync<T>(string url, object param = null)
        {
            //拼接路径
            SplicingUrl(ref url);
            return await GetAsync<T>(url, GetDictionary(param));
        }

        /// <summary>
        /// 同步 获取
        /// </summary>
        /// <param name="url"> 请求url </param>
        /// <param name="param"> 请求参数 </param>
        /// <typeparam name="T"> 泛型 </typeparam>
        /// <returns></returns>
        public static T Get<T>(string url, object param = null)
        {
            SplicingUrl(ref url);
            return Get<T>(url, GetDictionary(param));
        }

        public static T Get<T>(Apis url, object param = null)
        {
            string key = typeof(Apis).GetField(url.ToString()).GetCustomAttribute<KeyAttribute>().Key;
            SplicingUrl(ref key);
            return Get<T>(key, GetDictionary(param));
        }

        public static async Task<T> GetAsync<T>(string url, Dictionary<string, string> param = null)
        {
            SplicingUrl(ref url);

            // The blocking request runs on a thread-pool thread.
            return await Task.Run(() => Get<T>(url, param));
        }

        #region 私有方法

        /// <summary>
        /// Public fields and then properties become query pairs as strings, and a null value
        /// becomes an empty string. A field and a property with the same name would throw on Add.
        /// </summary>
        private static Dictionary<string, string> GetDictionary(object param = null)
        {
            var dictionary = new Dictionary<string, string>();
            if (param != null)
            {
                var type = param.GetType();
                var propertyInfos = type.GetProperties();
                var fields = type.GetFields();

                foreach (var fieldInfo in fields)
                {
                    dictionary.Add(fieldInfo.Name, Convert.ToString(fieldInfo.GetValue(param)));
                }

                foreach (var propertyInfo in propertyInfos)
                {
                    dictionary.Add(propertyInfo.Name, Convert.ToString(propertyInfo.GetValue(param)));
                }
            }

            return dictionary;
        }

        private static string BuilderParams(Dictionary<string, string> dictionary = null)
        {
            if (dictionary == null)
            {
                return string.Empty;
            }

            var result = new StringBuilder("?");
            foreach (var pair in dictionary)
            {
                // Keys and values are URL-encoded. For example, {id=3, name=a b} becomes
                // "?id=3&name=a+b".
                result.Append(WebUtility.UrlEncode(pair.Key) + "=" + WebUtility.UrlEncode(pair.Value) + "&");
            }

            return result.ToString().TrimEnd('&');
        }

        private static T Get<T>(string url, Dictionary<string, string> param = null)
        {
            var urlParam = string.Empty;
            if (param != null && param.Any())
            {
                urlParam = BuilderParams(param);
            }

            var httpWebRequest =
                (HttpWebRequest) WebRequest.Create(new Uri(url + urlParam));
            httpWebRequest.Method = HttpMethod.Get.Method;
            httpWebRequest.ContentType = "application/json";
            string body = string.Empty;
            // A non-success status code throws a WebException here.
            WebResponse webResponse = httpWebRequest.GetResponse();
            using (var streamReader = new StreamReader(webResponse.GetResponseStream(), Encoding.UTF8))
            {
                body = streamReader.ReadToEnd();
            }

            webResponse.Close();
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(body);
        }
        
        /// <summary>
        /// 拼接相对路径
        /// </summary>
        /// <param name="url">url</param>
        private static void SplicingUrl(ref string url)
        {
            // An absolute http or https url is left as is. Others get RemoteApi prepended
            // with exactly one slash between, so "base/" plus "/plugins" gives "base/plugins".
            if (!url.StartsWith("http://") && !url.StartsWith("https://"))
            {
                url = $"{GlobalConfig.SystemSetting.RemoteApi.TrimEnd('/')}/{url.TrimStart('/')}";
            }
        }

        #endregion
    }
}
