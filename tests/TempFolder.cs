using System;
using System.IO;
using Xunit;

// Tests share GlobalConfig, the AddinHelper paths and the current directory.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CALVADOR.Plugin.Tools.Tests
{
    /// <summary>
    /// A fresh folder under the system temp folder, removed on dispose.
    /// </summary>
    public sealed class TempFolder : IDisposable
    {
        public string Root { get; } = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        public string Write(string relative, string content = "")
        {
            var path = Path.Combine(Root, relative);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }

        public void Dispose() => Directory.Delete(Root, true);
    }
}
