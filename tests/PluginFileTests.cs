/*
 * File-system tests in a TempFolder: disabling and enabling single addins and bundles, discovering
 * bundles, resolving assembly paths from manifests and deleting plugin files. Manifest builds a
 * minimal .addin with one Assembly element per argument, and Package builds a PackageContents
 * document with a product name and one component module.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CALVADOR.Plugin.Tools.Component;
using CALVADOR.Plugin.Tools.Model;
using Xunit;

namespace CALVADOR.Plugin.Tools.Tests
{
    public class PluginFileTests
    {
        private static string Manifest(params string[] assemblies) =>
            "<RevitAddIns><AddIn Type=\"Application\">" + string.Concat(assemblies.Select(x => $"<Assembly>{x}</Assembly>")) + "</AddIn></RevitAddIns>";

        private static string Package(string product, string module) =>
            $"<ApplicationPackage AutodeskProduct=\"{product}\"><Components><ComponentEntry ModuleName=\"{module}\" /></Components></ApplicationPackage>";

        [Fact]
        public async Task AddinMovesIntoHiddenFolderAndBackUnlessItsAssemblyIsMissing()
        {
            using var temp = new TempFolder();
            // A.dll is written next to A.addin, while B.addin gets no B.dll, which is what
            // separates the success and failure cases below.
            var path = temp.Write("2020/A.addin", Manifest("A.dll"));
            temp.Write("2020/A.dll");
            var missing = temp.Write("2020/B.addin", Manifest("B.dll"));
            var addin = new Addin { Name = "A.addin", Path = path };
            // Disabling moves the manifest into the ZH临时隐藏 folder inside its year folder.
            var hidden = Path.Combine(temp.Root, "2020", "ZH临时隐藏", "A.addin");

            // ChangeStatusAsync(false) returns true and moves the file away;
            // ChangeStatusAsync(true) moves it back.
            Assert.True(await addin.ChangeStatusAsync(false));
            Assert.True(File.Exists(hidden));
            Assert.False(File.Exists(path));

            Assert.True(await addin.ChangeStatusAsync(true));
            Assert.True(File.Exists(path));
            Assert.False(File.Exists(hidden));

            // With its assembly missing, even disabling returns false and the manifest stays where
            // it is.
            Assert.False(await new Addin { Name = "B.addin", Path = missing }.ChangeStatusAsync(false));
            Assert.True(File.Exists(missing));
        }

        [Fact]
        public async Task ApplicationPluginsListRevitBundlesAndRenamePackageContents()
        {
            using var temp = new TempFolder();
            // ApplicationPluginsPath is static and shared, so each test that relies on it points
            // it at its own temp folder.
            AddinHelper.ApplicationPluginsPath = Path.Combine(temp.Root, "ApplicationPlugins");
            var package = temp.Write("ApplicationPlugins/On.bundle/PackageContents.xml", Package("Revit", "./Contents/On.addin"));
            var module = temp.Write("ApplicationPlugins/On.bundle/Contents/On.addin", Manifest("On.dll"));
            // A bundle whose manifest is named PackageContents.hide is still listed but counted as
            // disabled.
            temp.Write("ApplicationPlugins/Off.bundle/PackageContents.hide", Package("Revit", "./Contents/Off.addin"));
            // A bundle whose AutodeskProduct is not Revit must not be listed.
            temp.Write("ApplicationPlugins/Cad.bundle/PackageContents.xml", Package("AutoCAD", "./Contents/Cad.addin"));

            var bundles = AddinHelper.GetApplicationPlugins().ToDictionary(x => x.Name);

            Assert.Equal(new[] { "Off.bundle", "On.bundle" }, bundles.Keys.OrderBy(x => x));
            Assert.False(bundles["Off.bundle"].TogetherStartup);
            var on = bundles["On.bundle"];
            Assert.True(on.TogetherStartup);
            // For a bundle, GetAssembly returns the component's .addin path, resolved from
            // "./Contents/On.addin" against the bundle folder.
            Assert.Equal(new[] { module }, on.GetAssembly());

            // Disabling a bundle renames PackageContents.xml to .hide, and a fresh scan reports it
            // as disabled.
            Assert.True(await on.ChangeStatusAsync(false));
            Assert.False(File.Exists(package));
            Assert.True(File.Exists(Path.ChangeExtension(package, ".hide")));
            Assert.False(AddinHelper.GetApplicationPlugins().Single(x => x.Name == "On.bundle").TogetherStartup);

            // Enabling Off.bundle returns false; unlike On.bundle, its module file
            // Contents/Off.addin was never written.
            Assert.False(await bundles["Off.bundle"].ChangeStatusAsync(true));
        }

        [Fact]
        public void AssemblyPathsResolveAgainstTheManifestFolderOrItsParentWhenHidden()
        {
            using var temp = new TempFolder();
            // The manifest sits inside the hidden folder, as it does after being disabled.
            var hidden = temp.Write("2020/ZH临时隐藏/A.addin", Manifest("A.dll"));

            // Relative assembly paths resolve against the parent of the hidden folder, which is
            // the year folder, so a disabled addin still points at its real DLL.
            Assert.Equal(new[] { Path.Combine(temp.Root, "2020", "A.dll") }, AddinHelper.GetAssemblyByAddin(hidden));
            // For example, "../Lib/B.dll" goes from the year folder 2020 up to the root and then
            // into Lib.
            Assert.Equal(Path.Combine(temp.Root, "Lib", "B.dll"), AddinHelper.VirtualToAbsolutePath(hidden, "../Lib/B.dll"));
            Assert.Equal(Path.Combine(temp.Root, "2020", "Sub", "C.dll"), AddinHelper.VirtualToAbsolutePath(hidden, "./Sub/C.dll"));
            // The call runs on a task with a 5-second wait, so a folder name beginning with a dot
            // must resolve without hanging and keep ".hidden" as written.
            var dotFolder = Task.Run(() => AddinHelper.VirtualToAbsolutePath(hidden, "./.hidden/D.dll"));
            Assert.True(dotFolder.Wait(5000));
            Assert.Equal(Path.Combine(temp.Root, "2020", ".hidden", "D.dll"), dotFolder.Result);
            // A manifest file that does not exist gives an empty result instead of an exception.
            Assert.Empty(AddinHelper.GetAssemblyByAddin(Path.Combine(temp.Root, "none.addin")));
        }

        [Fact]
        public void DeletingAFileOfABundleRemovesTheWholeBundle()
        {
            using var temp = new TempFolder();
            AddinHelper.ApplicationPluginsPath = Path.Combine(temp.Root, "ApplicationPlugins");
            var module = temp.Write("ApplicationPlugins/X.bundle/Contents/X.addin");
            var single = temp.Write("2020/Y.addin");

            // A file inside X.bundle deletes the whole bundle folder while ApplicationPlugins
            // stays; a plain .addin removes only that file.
            AddinHelper.DeletePlugin(new[] { module, single });

            Assert.False(Directory.Exists(Path.Combine(temp.Root, "ApplicationPlugins", "X.bundle")));
            Assert.True(Directory.Exists(AddinHelper.ApplicationPluginsPath));
            Assert.False(File.Exists(single));
        }
    }
}
