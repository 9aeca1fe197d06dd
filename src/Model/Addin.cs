/*
 * Represents one add-in manifest (.addin) file and the file operations on it. GetAssembly parses
 * the manifest's Assembly elements into absolute assembly paths. ChangeStatusAsync requires those
 * assemblies to exist, then disables or enables the manifest by moving it into or out of a
 * "ZH临时隐藏" subfolder, and updates Path and TogetherStartup to match. DeleteAsync sends the
 * manifest to the recycle bin. FolderPlugin overrides all three methods for plugins stored as
 * folders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml;
using CALVADOR.Plugin.Tools.Component;
using CALVADOR.Plugin.Tools.Model.Enum;
using Clipboard = System.Windows.Clipboard;

namespace CALVADOR.Plugin.Tools.Model
{
    public class Addin
    {
        /// <summary>
        /// 插件文件名
        /// </summary>
        public virtual string Name { get; set; }
        /// <summary>
        /// 去除特殊字符的插件名
        /// </summary>
        public virtual string IgnoreSpecialCharName => Regex.Replace(Name, @"^[0|!|@|#|$|%|^|&|()|_|+|]+", "").Replace(".addin", "");
        /// <summary>
        /// 插件的完整路径
        /// </summary>
        public virtual string Path { get; set; }
        /// <summary>
        /// 是否与软件一起启动
        /// </summary>
        public virtual bool TogetherStartup { get; set; }
        /// <summary>
        /// Revit的版本
        /// </summary>
        public virtual string Year { get; set; }
        /// <summary>
        /// 插件类型
        /// </summary>
        public virtual PluginType Type { get; set; }

        public virtual IEnumerable<string> GetAssembly()
        {
            List<string> results = new List<string>();
            // A missing manifest yields an empty list. A read or parse error is logged, and the
            // paths collected before it are still returned.
            if (File.Exists(Path))
            {
                try
                {
                    using TextReader textReader = new StreamReader(Path);
                    var xmlDocument = new XmlDocument();
                    xmlDocument.Load(textReader);
                    foreach (XmlNode xmlNode in xmlDocument.GetElementsByTagName(nameof(Assembly)))
                    {
                        // Text containing the volume separator (':' on Windows, e.g.
                        // C:\Tools\a.dll) is kept as an absolute path. Anything else is resolved
                        // against the manifest's own path.
                        if (xmlNode.InnerText.Contains(System.IO.Path.VolumeSeparatorChar))
                        {
                            results.Add(xmlNode.InnerText);
                        }
                        else
                        {
                            string assemblyPath = AddinHelper.VirtualToAbsolutePath(Path, xmlNode.InnerText, System.IO.Path.DirectorySeparatorChar);
                            results.Add(assemblyPath);
                        }
                    }
                }
                catch (Exception e)
                {
                    LogHelper.LogWrite(e);
                }
            }
            return results;
        }
        /// <summary>
        /// 禁用某个程序集
        /// </summary>
        /// <param name="status">true 启用 false禁用</param>
        /// <returns></returns>
        public virtual async Task<bool> ChangeStatusAsync(bool status)
        {
            // A missing manifest counts as success, and nothing is changed.
            if (!File.Exists(Path))
                return true;
            return await Task.Run(() =>
            {
                var assemblies = GetAssembly();
                //说明：不存在插件下的程序集
                if (!assemblies.Any() || assemblies.Any(x => !File.Exists(x)))
                {
                    return false;
                }

                // Disabling targets a "ZH临时隐藏" subfolder, and enabling strips that name to target
                // the parent folder. For example, C:\A\2020\X.addin becomes
                // C:\A\2020\ZH临时隐藏\X.addin when disabled, and enabling maps it back to
                // C:\A\2020\X.addin.
                var newFolderName = status ? "" : "ZH临时隐藏";
                var fileInfo = new FileInfo(Path);
                var newFolderPath = System.IO.Path.Combine(fileInfo.DirectoryName.Replace("ZH临时隐藏", ""), newFolderName);
                var newFilePath = System.IO.Path.Combine(newFolderPath, fileInfo.Name);
                // The manifest is already where the requested status puts it, so nothing moves and
                // the properties stay unchanged.
                if (newFilePath.Equals(fileInfo.FullName))
                    return true;
                // FileInfo.MoveTo does not overwrite an existing file, so an older copy at the
                // target is recycled first.
                if (File.Exists(newFilePath))
                {
                    //放入回收站
                    Microsoft.VisualBasic.FileIO.FileSystem.DeleteFile(newFilePath, Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs, Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin);
                }
                if (!Directory.Exists(newFolderPath))
                {
                    Directory.CreateDirectory(newFolderPath);
                }
                fileInfo.MoveTo(newFilePath);
                // The listed add-in follows its manifest, so a later change (LoadOnetime's) finds it.
                Path = newFilePath;
                // TogetherStartup mirrors the status just applied, so the model matches the file's
                // new location.
                TogetherStartup = status;
                return true;
            });
        }
        /// <summary>
        /// 删除Addin文件
        /// </summary>
        /// <returns></returns>
        public virtual async Task DeleteAsync()
        {
            // The file goes to the recycle bin rather than being deleted permanently. Path and the
            // other properties are left unchanged.
            await Task.Run(() =>
            {
                if(File.Exists(Path)){
                    Microsoft.VisualBasic.FileIO.FileSystem.DeleteFile(Path,Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs , Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin);
                }
            });
        }
    }
}
