/*
 * Extracts every entry of a zip archive under a target folder, recreating its directory tree, and
 * can keep existing files instead of replacing them.
 */
using System.IO;
using System.IO.Compression;

namespace CALVADOR.Plugin.Tools.Component
{
    /// <summary>
    /// 压缩包帮助类
    /// </summary>
    public static class ZipHelper
    {
        /// <summary>
        /// 解压全部条目（保留目录结构）到目标目录。
        /// </summary>
        /// <param name="zipFile">压缩包路径</param>
        /// <param name="targetDirectory">目标目录</param>
        /// <param name="overwrite">是否覆盖已存在的文件</param>
        public static void UnZip(string zipFile, string targetDirectory, bool overwrite)
        {
            using var archive = ZipFile.OpenRead(zipFile);
            foreach (var entry in archive.Entries)
            {
                var path = Path.Combine(targetDirectory, entry.FullName);
                // An entry whose Name is empty is a directory entry; for example "Contents/" has
                // Name "" and only creates the folder.
                if (string.IsNullOrEmpty(entry.Name))
                {
                    Directory.CreateDirectory(path);
                    continue;
                }
                // The parent folder is created here because archives need not contain explicit
                // directory entries.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // With overwrite false, existing files are skipped, which avoids the IOException
                // that ExtractToFile throws for an existing file.
                if (overwrite || !File.Exists(path))
                {
                    entry.ExtractToFile(path, overwrite);
                }
            }
        }
    }
}
