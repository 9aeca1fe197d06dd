using System;
using System.Collections.Generic;
using System.Windows;

namespace CALVADOR.Plugin.Tools.Extensions
{
    /// <summary>
    /// 基础类型扩展类 绝对不能导入第三方库以及项目组件
    /// </summary>
    public static class ApplicationExtensions
    {
        /// <summary>
        /// 扩展方法
        /// </summary>
        /// <typeparam name="TSource">泛型类型参数</typeparam>
        /// <typeparam name="TKey">查询条件返回的泛型</typeparam>
        /// <param name="source">要被扩展的集合</param>
        /// <param name="keySelector">查询条件</param>
        /// <returns>符合条件的集合</returns>
        public static IEnumerable<TSource> Distinct<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            // Keeps the first item for each key, drops later duplicates, and preserves order. For
            // example, keys a, b, a yield only the first two items. The method runs lazily, so
            // keySelector is called during enumeration, and each enumeration starts with a fresh
            // set.
            HashSet<TKey> hashSet = new HashSet<TKey>();
            foreach (var item in source)
            {
                var keyName = keySelector(item);
                if (hashSet.Add(keyName))//当元素添加到 false 上的 System.Collections.Generic.HashSet`1 中时
                {
                    yield return item;
                }
            }
        }
    }
}
