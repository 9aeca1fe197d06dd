using System;

namespace CALVADOR.Plugin.Tools
{
    /// <summary>
    /// 自定义键特性。
    /// </summary>
    public class KeyAttribute : Attribute
    {
        /// <summary>
        /// 获取或设置键名。
        /// </summary>
        public virtual string Key { get; set; }

        /// <summary>
        /// 初始化自定义键特性。
        /// </summary>
        /// <param name="key"></param>
        public KeyAttribute(string key)
        {
            // The key is stored as given. Null or duplicate keys are not checked here.
            Key = key;
        }
    }
}
