/*
 * Handles plugins whose Path is a folder rather than a single .addin file. GetAssembly reads
 * ComponentEntry ModuleName attributes from the folder's PackageContents.xml, or from *.hide files
 * when that is absent, and resolves them relative to the XML file. ChangeStatusAsync checks that
 * those assemblies exist, then toggles the plugin by renaming top-level .xml files to .hide or
 * back. DeleteAsync recycles the whole folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using CALVADOR.Plugin.Tools.Component;

namespace CALVADOR.Plugin.Tools.Model
{
    /// <summary>
    /// 个别插件以文件夹的方式存在，启用只需要更改文件名即可
    /// </summary>
    public class FolderPlugin: Addin
    {
        public override IEnumerable<string> GetAssembly()
        {
            List<string> results = new List<string>();
            // Only the top directory is searched. Disabling renames PackageContents.xml to
            // PackageContents.hide, which is why .hide files are the fallback.
            string[] xmlFiles =Directory.GetFiles(base.Path, "PackageContents.xml", SearchOption.TopDirectoryOnly);
            if(!xmlFiles.Any()){
                xmlFiles = Directory.GetFiles(base.Path, "*.hide", SearchOption.TopDirectoryOnly);
            }
            foreach (string file in xmlFiles)
            {                    
                try
                {
                    using TextReader textReader = new StreamReader(file);
                    var xmlDocument = new XmlDocument();
                    xmlDocument.Load(textReader);
                    foreach (XmlNode xmlNode in xmlDocument.GetElementsByTagName("ComponentEntry"))
                    {
                        // An entry without a ModuleName attribute throws here. The catch logs it
                        // and skips the rest of that file, but other files are still read.
                        string assemblyName = xmlNode.Attributes["ModuleName"].Value;
                        string assemblyPath = AddinHelper.VirtualToAbsolutePath(file, assemblyName, System.IO.Path.DirectorySeparatorChar);
                        results.Add(assemblyPath);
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
        /// 改变插件的状态
        /// </summary>
        public override async Task<bool> ChangeStatusAsync(bool status)
        {
            return await Task.Run<bool>(() =>
            {
                var assemblies = GetAssembly();
                //说明：不存在插件下的程序集
                if (!assemblies.Any() || assemblies.Any(x => !File.Exists(x)))
                {
                    return false;
                }
                // Enabling renames *.hide to *.xml and disabling does the reverse, e.g.
                // PackageContents.xml to PackageContents.hide. Every top-level file with the old
                // extension is renamed, not only the package file.
                var oldExtension = status ? ".hide" : ".xml";
                var newExtension = status ? ".xml" : ".hide";
                foreach (var file in Directory.GetFiles(Path, "*" + oldExtension, SearchOption.TopDirectoryOnly))
                {
                    var fileInfo = new FileInfo(file);
                    fileInfo.MoveTo(System.IO.Path.Combine(fileInfo.DirectoryName, fileInfo.Name.Replace(oldExtension, newExtension) ?? ""));
                }
                return true;
            });
        }

        /// <summary>
        /// 删除插件文件夹
        /// </summary>
        /// <returns></returns>
        public override async Task DeleteAsync()
        {
            await Task.Run(() =>
            {
                if(Directory.Exists(Path)){
                    // The whole folder, including its assemblies, goes to the recycle bin.
                    Microsoft.VisualBasic.FileIO.FileSystem.DeleteDirectory(Path,Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs, Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin);
                }
            });
        }
    }
}
