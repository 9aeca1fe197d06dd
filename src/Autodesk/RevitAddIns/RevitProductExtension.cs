/*
 * Extracts a year string for an installed Revit product by stripping every non-digit character,
 * first from its version value and then from its name.
 */
using System;
using System.Text.RegularExpressions;

namespace Autodesk.RevitAddIns
{
    /// <summary>
    /// Revit产品扩展
    /// </summary>
    public static class RevitProductExtension
    {
        /// <summary>
        /// 获取安装的Revit版本年份。
        /// </summary>
        /// <param name="revitProduct"></param>
        /// <returns></returns>
        public static string GetYear(this RevitProduct revitProduct)
        {
            var version = string.Empty;
            if (revitProduct.Version != RevitVersion.Unknown)
            {
                // Revit2022，删除所有非数字部分，获得年份
                version = Regex.Replace(revitProduct.Version.ToString(),"\\D", "");
            }

            // Reached when the version is unknown or holds no digits; a name with several digit
            // groups yields all of them joined, and a name without digits returns an empty string.
            if (string.IsNullOrWhiteSpace(version))
            {
                // 没有获取到的情况下，删除名称中所有非数字部分，获得年份
                version = Regex.Replace(revitProduct.Name, "\\D", "");
            }

            return version;
        }
    }
}
