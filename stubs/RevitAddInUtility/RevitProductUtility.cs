// Stand-in for Autodesk's RevitAddInUtility.dll (not served by any package registry): only the
// members this tool calls. It finds Revit installs as <Program Files>\Autodesk\Revit <year>\Revit.exe.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.RevitAddIns
{
    /// <summary>
    /// Revit版本
    /// </summary>
    public enum RevitVersion
    {
        Unknown,
        Revit2016,
        Revit2017,
        Revit2018,
        Revit2019,
        Revit2020,
        Revit2021,
        Revit2022,
        Revit2023,
        Revit2024
    }

    /// <summary>
    /// 已安装的Revit产品
    /// </summary>
    public class RevitProduct
    {
        public string Name { get; set; }

        public RevitVersion Version { get; set; }

        public string InstallLocation { get; set; }
    }

    /// <summary>
    /// Revit产品查询
    /// </summary>
    public static class RevitProductUtility
    {
        /// <summary>
        /// 获取所有已安装的Revit产品。
        /// </summary>
        public static List<RevitProduct> GetAllInstalledRevitProducts()
        {
            var autodesk = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Autodesk");
            if (!Directory.Exists(autodesk))
            {
                return new List<RevitProduct>();
            }

            return Directory.GetDirectories(autodesk, "Revit *")
                .Where(dir => File.Exists(Path.Combine(dir, "Revit.exe")))
                .Select(dir =>
                {
                    var year = Path.GetFileName(dir).Substring("Revit ".Length);
                    return new RevitProduct
                    {
                        Name = "Autodesk Revit " + year,
                        Version = Enum.TryParse("Revit" + year, out RevitVersion version) ? version : RevitVersion.Unknown,
                        InstallLocation = dir
                    };
                })
                .ToList();
        }
    }
}
