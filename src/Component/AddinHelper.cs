/*
 * Finds, enables, disables, checks and deletes Revit plugins on disk. The three root paths are set
 * once in the static constructor, and every other method builds on them. Single .addin manifests
 * sit in per-year folders. They are disabled by moving them into a "ZH临时隐藏" subfolder and enabled
 * by moving them back. Application package folders are switched by renaming their manifest
 * extensions to or from .hide. Assembly checks read the manifests' Assembly elements and resolve
 * relative entries through VirtualToAbsolutePath, which resolves from outside a "ZH临时隐藏" folder so
 * that hidden manifests give the same paths as enabled ones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using CALVADOR.Plugin.Tools.Model;
using CALVADOR.Plugin.Tools.Model.Enum;

namespace CALVADOR.Plugin.Tools.Component
{
    /// <summary>
    /// 插件帮助类
    /// </summary>
    public class AddinHelper
    {
        /// <summary>
        /// Revit AddIns插件路径， 所有用户共用
        /// </summary>
        public static string AddinsPath;

        /// <summary>
        /// Revit AddIns插件路径， 当前用户独占
        /// </summary>
        public static string UsersAddinsPath;

        /// <summary>
        /// Revit 前期插件路径
        /// </summary>
        public static string ApplicationPluginsPath;

        /// <summary>
        /// 静态构造方法，初始化路径
        /// </summary>
        static AddinHelper()
        {
            // These run once, the first time the class is used, so later changes to the special
            // folders are not picked up.
            AddinsPath = GetAddinsPath();
            UsersAddinsPath = GetUsersAddinsPath();
            ApplicationPluginsPath = GetApplicationPluginsPath();
        }
        
        private static string GetAddinsPath()
        {
            // The year folder is not part of this path; the listing methods append it for each
            // call.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                @"Autodesk\Revit\Addins");
        }
        
        private static string GetUsersAddinsPath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                @"Autodesk\Revit\Addins");
        }
        
        private static string GetApplicationPluginsPath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                @"Autodesk\ApplicationPlugins");
        }
        
        /// <summary>
        /// 获取插件集
        /// </summary>
        /// <param name="version">年份：2016-2022</param>
        /// <returns></returns>
        public static IEnumerable<Addin> GetAddinByVersion(string version)
        {
            // Plain concatenation, so version "2020" gives AddinsPath\2020. No check is made that
            // the version is a year.
            var addinsPath = AddinsPath + "\\" + version;
            var list = new List<string>();
            if (Directory.Exists(addinsPath))
            {
                // The search recurses, but the filter keeps only files placed directly in the year
                // folder or in any folder named "ZH临时隐藏" below it.
                var addinFiles = Directory.GetFiles(addinsPath, "*.addin", SearchOption.AllDirectories)
                    .Where(x =>
                    {
                        var parent = new DirectoryInfo(Path.GetDirectoryName(x) ?? string.Empty);
                        return parent.Name == "ZH临时隐藏" || parent.FullName == addinsPath;
                    });
                list.AddRange(addinFiles);
            }


            // The Select is deferred, so an Addin is built on each enumeration. TogetherStartup
            // comes from what follows the year folder: "\ZH临时隐藏\a.addin" gives false and
            // "\a.addin" gives true.
            return list.Select(path => new Addin()
                {
                    Name = Path.GetFileName(path), Path = path,
                    TogetherStartup = !path.Remove(0, addinsPath.Length).StartsWith("\\ZH临时隐藏"), Year = version,
                    Type = PluginType.Addin
                });
        }

        /// <summary>
        /// 获取插件集
        /// </summary>
        /// <param name="version">年份：2016-2022</param>
        /// <returns></returns>
        public static IEnumerable<Addin> GetUserAddinByVersion(string version)
        {
            var userAddinsPath = UsersAddinsPath + "\\" + version;
            var list = new List<string>();
            if (Directory.Exists(userAddinsPath))
            {
                var addinFiles = Directory.GetFiles(userAddinsPath, "*.addin", SearchOption.AllDirectories)
                    .Where(x =>
                    {
                        var parent = new DirectoryInfo(Path.GetDirectoryName(x) ?? string.Empty);
                        return parent.Name == "ZH临时隐藏" || parent.FullName == userAddinsPath;
                    });
                list.AddRange(addinFiles);
            }

            // Here TogetherStartup is decided by the name of the file's immediate parent folder
            // rather than by the path prefix.
            return list.Select(path => new Addin()
                {
                    Name = Path.GetFileName(path), Path = path,
                    TogetherStartup = new DirectoryInfo(Path.GetDirectoryName(path)).Name != "ZH临时隐藏", Year = version,
                    Type = PluginType.Addin
                });
        }

        /// <summary>
        /// 获取插件包集
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<FolderPlugin> GetApplicationPlugins()
        {
            var folderPlugins = new List<FolderPlugin>();
            if (Directory.Exists(ApplicationPluginsPath))
            {
                // Only top-level subfolders are checked. A folder is kept if it holds
                // PackageContents.xml or any .hide file, and its first PackageContents.* file must
                // read as a Revit package. When no such file exists, the null path makes
                // IsRevitPackage return false.
                var dirs = Directory.GetDirectories(ApplicationPluginsPath, "*")
                    .Where(x => Directory.GetFiles(x, "PackageContents.xml").Union(Directory.GetFiles(x, "*.hide"))
                        .Any()).Where(x => IsRevitPackage(Directory.GetFiles(x, "PackageContents.*")
                        .FirstOrDefault()))
                    .Select(x => new FolderPlugin()
                    {
                        Name = new DirectoryInfo(x).Name, Path = x,
                        TogetherStartup = !Directory.GetFiles(x, "*.hide").Any(), Type = PluginType.Folder
                    });
                folderPlugins.AddRange(dirs);
            }

            return folderPlugins;
        }

        /// <summary>
        /// 更新应用程序包
        /// </summary>
        /// <param name="dirName"></param>
        /// <param name="isEnable"></param>
        public static void UpdateApplicationPlugins(string dirName, bool isEnable)
        {
            // Enabling renames .hide to .addin and disabling does the reverse, through all
            // subfolders. Replace acts on every occurrence in the name, not only the extension.
            var fromStr = isEnable ? ".hide" : ".addin";
            var toStr = isEnable ? ".addin" : ".hide";
            var xmlFiles = Directory.GetFiles(dirName, "*" + fromStr, SearchOption.AllDirectories);
            foreach (var xmlFile in xmlFiles)
            {
                var fileInfo = new FileInfo(xmlFile);
                // MoveTo throws if a file with the new name already exists, which stops the
                // remaining renames.
                fileInfo.MoveTo(Path.Combine(fileInfo.DirectoryName, fileInfo.Name.Replace(fromStr, toStr) ?? ""));
            }
        }

        /// <summary>
        /// 更新插件
        /// </summary>
        /// <param name="addins"></param>
        /// <param name="isEnable"></param>
        public static void UpdateAddins(IEnumerable<string> addins, bool isEnable, PluginType pluginType = PluginType.Addin)
        {
            switch (pluginType)
            {
                case PluginType.Addin:
                {
                    // An empty folder name makes the target the plain year folder. For example,
                    // disabling ...\2020\a.addin moves it to ...\2020\ZH临时隐藏\a.addin, and enabling
                    // moves it back.
                    var folderName = isEnable ? "" : "ZH临时隐藏";
                    foreach (var addin in addins)
                    {
                        var file = new FileInfo(addin);
                        // Removing "ZH临时隐藏" from the current folder first means the same code
                        // works whichever state the file is in.
                        var targetPath = Path.Combine(file.DirectoryName.Replace("ZH临时隐藏", ""), folderName);
                        if (targetPath != file.FullName)
                        {
                            if (!Directory.Exists(targetPath))
                            {
                                Directory.CreateDirectory(targetPath);
                            }

                            var path = Path.Combine(targetPath, file.Name);
                            // If a file of that name is already at the target, the move is skipped
                            // silently and the source stays where it is.
                            if (!File.Exists(path))
                            {
                                file.MoveTo(path);
                            }
                        }
                    }

                    break;
                }
                case PluginType.Folder:
                {
                    // Package folders are toggled by renaming top-level files between .xml and
                    // .hide, such as PackageContents.xml and PackageContents.hide. This matches
                    // what GetApplicationPlugins looks for.
                    var oldStr = isEnable ? ".hide" : ".xml";
                    var newStr = isEnable ? ".xml" : ".hide";
                    foreach (var addin in addins)
                    {
                        var xmlFiles = Directory.GetFiles(addin, "*" + oldStr, SearchOption.TopDirectoryOnly);
                        foreach (var xmlFile in xmlFiles)
                        {
                            var fileInfo = new FileInfo(xmlFile);
                            fileInfo.MoveTo(Path.Combine(fileInfo.DirectoryName,
                                fileInfo.Name.Replace(oldStr, newStr) ?? ""));
                        }
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// 获取路径下的所有执行程序集
        /// </summary>
        /// <param name="fullFileName">完整路径</param>
        /// <returns></returns>
        public static IEnumerable<string> GetAssemblyByAddin(string fullFileName)
        {
            var list = new List<string>();
            try
            {
                if (File.Exists(fullFileName))
                {
                    // Every Assembly element is read, at any depth in the manifest.
                    using var reader = new StreamReader(fullFileName);
                    var xmlDocument = new XmlDocument();
                    xmlDocument.Load(reader);
                    var nodes = xmlDocument.GetElementsByTagName("Assembly");
                    foreach (XmlNode node in nodes)
                    {
                        // Text containing the volume separator, such as "C:\x.dll" on Windows, is
                        // taken as absolute. Anything else is resolved against the manifest's
                        // folder.
                        if (node.InnerText.Contains(Path.VolumeSeparatorChar))
                        {
                            list.Add(node.InnerText);
                        }
                        else
                        {
                            var absolute = VirtualToAbsolutePath(fullFileName, node.InnerText);
                            list.Add(absolute);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are logged, not rethrown. Entries added before the failure are still
                // returned.
                LogHelper.LogWrite(e);
            }

            return list;
        }

        public static string VirtualToAbsolutePath(string fileFullPath, string path, char directorySeparatorChar = '\0')
        {
            // The base is the manifest's folder. When the manifest is hidden, the base is that
            // folder's parent, so relative paths resolve as if the file were enabled.
            var directoryInfo = new DirectoryInfo(Path.GetDirectoryName(fileFullPath));

            if (directoryInfo.Name.Equals("ZH临时隐藏"))
            {
                directoryInfo = directoryInfo.Parent;
            }

            var stringBuilder = new StringBuilder(path);
            // Strips each leading ".\" and climbs one directory for each leading "..\". Either
            // separator is accepted; any other leading dot, as in ".hidden\", is kept.
            do
            {
                var str = stringBuilder.ToString();
                if (str.StartsWith(string.Format(".{0}", Path.DirectorySeparatorChar)) ||
                    str.StartsWith(string.Format(".{0}", Path.AltDirectorySeparatorChar)))
                {
                    stringBuilder = stringBuilder.Remove(0, 2);
                }
                else if (str.StartsWith(string.Format("..{0}", Path.DirectorySeparatorChar)) ||
                         str.StartsWith(string.Format("..{0}", Path.AltDirectorySeparatorChar)))
                {
                    stringBuilder = stringBuilder.Remove(0, 3);
                    directoryInfo = directoryInfo.Parent;
                }
                else
                {
                    break;
                }
            } while (stringBuilder.ToString().StartsWith("."));

            // Example: manifest C:\A\B\x.addin with path "..\.\lib\p.dll". The "..\" is removed
            // and the base climbs to C:\A, the ".\" is removed, and the result is C:\A\lib\p.dll.
            var result = Path.Combine(directoryInfo.FullName, stringBuilder.ToString());
            // By default, backslashes become forward slashes, so the example above returns
            // "C:/A/lib/p.dll". A nonzero character replaces both separator kinds.
            return directorySeparatorChar != '\0'
                ? result.Replace(Path.DirectorySeparatorChar, directorySeparatorChar)
                    .Replace(Path.AltDirectorySeparatorChar, directorySeparatorChar)
                : result.Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }

        /// <summary>
        /// 获取文件夹下所有插件路径
        /// </summary>
        /// <param name="path"></param>
        /// <param name="suffix"></param>
        /// <returns></returns>
        public static IEnumerable<string> GetAddinPathsInApplication(string path, string suffix)
        {
            // The suffix is a search pattern such as "*.addin", and the search covers all
            // subfolders.
            return Directory.GetFiles(path, suffix, SearchOption.AllDirectories);
        }

        /// <summary>
        /// 检测所有插件文件是否存在
        /// </summary>
        /// <param name="paths">插件地址</param>
        /// <param name="notExistPath">保存不存在的插件地址</param>
        /// <returns></returns>
        public static bool AssemblysAllExists(IEnumerable<string> paths, List<string> notExistPath, PluginType pluginType = PluginType.Addin)
        {
            // Holds one result per assembly found, plus one false per failing manifest or entry.
            // The final answer is true only if the list is non-empty and all true, so an empty
            // paths input returns false.
            var bools = new List<bool>();
            switch (pluginType)
            {
                case PluginType.Addin:
                    foreach (var path in paths)
                    {
                        // This is lazy, so Any, All and AddRange each enumerate it again and read
                        // the manifest again.
                        var assemblyExists = GetAssemblyByAddin(path).Select(x =>
                            !string.IsNullOrWhiteSpace(x) && File.Exists(x));
                        // A manifest with no Assembly entries counts as missing, because Any is
                        // false.
                        if (assemblyExists.Any() && assemblyExists.All(x => x))
                        {
                            bools.AddRange(assemblyExists);
                            continue;
                        }

                        bools.Add(false);
                        notExistPath?.Add(path);
                    }

                    break;
                default:
                    foreach (var path in paths)
                    {
                        // PackageContents.xml is preferred. If it is absent, the hidden .hide
                        // manifests are used instead.
                        var xmlFiles = Directory.GetFiles(path, "PackageContents.xml", SearchOption.TopDirectoryOnly);
                        if (!xmlFiles.Any())
                        {
                            xmlFiles = Directory.GetFiles(path, "*.hide", SearchOption.TopDirectoryOnly);
                        }

                        foreach (var xmlFile in xmlFiles)
                        {
                            using (var reader = new StreamReader(xmlFile))
                            {
                                var xmlDocument = new XmlDocument();
                                xmlDocument.Load(reader);
                                foreach (XmlNode node in xmlDocument.GetElementsByTagName("ComponentEntry"))
                                {
                                    var name = node.Attributes["ModuleName"].Value;
                                    // Each ModuleName is resolved relative to the package file and
                                    // then parsed as a manifest in its own right.
                                    var assemblyExists = GetAssemblyByAddin(VirtualToAbsolutePath(xmlFile, name))
                                        .Select(x => !string.IsNullOrWhiteSpace(x) && File.Exists(x));
                                    if (assemblyExists.Any() && assemblyExists.All(x => x))
                                    {
                                        bools.AddRange(assemblyExists);
                                        continue;
                                    }

                                    bools.Add(false);
                                    // The package folder path is added once for each failing
                                    // entry, so one folder can appear several times.
                                    notExistPath?.Add(path);
                                }
                            }
                        }
                    }

                    break;
            }

            return bools.Any() && bools.All(x => x);
        }

        /// <summary>
        /// 删除多个插件
        /// </summary>
        /// <param name="path"></param>
        public static void DeletePlugin(IEnumerable<string> path)
        {
            // The list is copied first, so the sequence is enumerated only once.
            path.ToList().ForEach((x) => DeletePlugin(x));
        }

        /// <summary>
        /// 删除插件
        /// </summary>
        /// <param name="path"></param>
        public static void DeletePlugin(string path)
        {
            // This is a substring test. A path under the packages root deletes its whole top-level
            // package folder, not just the file.
            if (path.Contains(ApplicationPluginsPath))
            {
                //移除二级目录
                path = FindPluginDir(new FileInfo(path).DirectoryName);
                if (Directory.Exists(path))
                {
                    // Items go to the recycle bin, and only error dialogs are shown.
                    Microsoft.VisualBasic.FileIO.FileSystem.DeleteDirectory(path,
                        Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs,
                        Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin);
                }
            }
            else if (File.Exists(path))
            {
                Microsoft.VisualBasic.FileIO.FileSystem.DeleteFile(path,
                    Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs,
                    Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin);
            }
        }

        /// <summary>
        /// 查找插件所在目录
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string FindPluginDir(string path)
        {
            var directoryInfo = new DirectoryInfo(path);
            // The test is an exact string comparison with ApplicationPluginsPath. For example,
            // ...\ApplicationPlugins\Pkg\Contents\2020 climbs to ...\ApplicationPlugins\Pkg.
            if (directoryInfo.Parent.FullName == ApplicationPluginsPath)
            {
                return directoryInfo.FullName;
            }
            else
            {
                return FindPluginDir(directoryInfo.Parent.FullName);
            }
        }

        internal static bool IsRevitPackage(string path)
        {
            try
            {
                using (var reader = new StreamReader(path))
                {
                    var xmlDocument = new XmlDocument();
                    xmlDocument.Load(reader);
                    // Only the first ApplicationPackage element is read, and its AutodeskProduct
                    // attribute must equal "Revit" exactly.
                    var att = xmlDocument.GetElementsByTagName("ApplicationPackage")[0].Attributes["AutodeskProduct"];
                    return att.Value == "Revit";
                }
            }
            catch (Exception)
            {
                // A null path, unreadable XML, or a missing element or attribute all give false.
                return false;
            }
        }
    }
}
