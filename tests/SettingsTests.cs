/*
 * Tests settings round-tripping through appsettings.json, the startup-argument parsing in
 * Program.InitArgs (reached by reflection), the enum description markup extension and
 * RevitProduct.GetYear.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Autodesk.RevitAddIns;
using CALVADOR.Plugin.Tools.Extensions;
using CALVADOR.Plugin.Tools.Model;
using Microsoft.Extensions.Configuration;
using Xunit;

namespace CALVADOR.Plugin.Tools.Tests
{
    public class SettingsTests
    {
        [Fact]
        public async Task SettingsReadFromAppsettingsAndWriteBackItsSection()
        {
            using var temp = new TempFolder();
            // The shipped appsettings.json is copied to a temp folder, which becomes the current
            // directory, so writing back leaves the copy beside the test binaries untouched. The
            // current directory is process-wide.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "appsettings.json"), Path.Combine(temp.Root, "appsettings.json"));
            Directory.SetCurrentDirectory(temp.Root);
            GlobalConfig.IConfiguration = new ConfigurationBuilder().SetBasePath(temp.Root).AddJsonFile("appsettings.json", false, false).Build();

            var setting = GlobalConfig.IConfiguration.AsGet<SystemSetting>();
            // These are the shipped defaults: Chinese (CHS) and the Alt modifier.
            Assert.Equal(Language.CHS, setting.Language);
            Assert.Equal("Alt", setting.WakeHotKey.AssistKey);

            setting.Language = Language.JPN;
            setting.SelectedRevitVersion = "2022";
            setting.WakeHotKey.VirtualKeyText = "Q";
            // The configuration was built with reloadOnChange false, so Reload is needed to see
            // the file that was just written.
            await setting.UpdateToJsonConfigurationFileAsync();
            GlobalConfig.IConfiguration.Reload();

            var saved = GlobalConfig.IConfiguration.AsGet<SystemSetting>();
            Assert.Equal(Language.JPN, saved.Language);
            Assert.Equal("2022", saved.SelectedRevitVersion);
            Assert.Equal("Q", saved.WakeHotKey.VirtualKeyText);
            // An unchanged RemoteApi shows that writing back the section keeps the keys that were
            // not edited.
            Assert.Equal(setting.RemoteApi, saved.RemoteApi);
        }

        [Fact]
        public void StartupArgumentsSplitOnColonOrEqualsWithLowercaseKeys()
        {
            // InitArgs is private and static and takes a string[], so the test invokes it through
            // reflection.
            var initArgs = typeof(Program).GetMethod("InitArgs", BindingFlags.NonPublic | BindingFlags.Static, null, new[] { typeof(string[]) }, null);

            // StartupArgs is static and refilled on each call. With no arguments, "count" defaults
            // to 0 and "occasion" to "Normal", the name of Occasion.Normal.
            initArgs.Invoke(null, new object[] { new string[0] });
            // Convert.ToInt64 makes the check independent of the numeric type stored for count.
            Assert.Equal(0L, Convert.ToInt64(Program.StartupArgs["count"]));
            Assert.Equal("Normal", Program.StartupArgs["occasion"]);

            // "count:3" splits on the colon, "TYPE=code" splits on "=" with its key lowercased and
            // its value kept, and "debug" has no separator, so it becomes a key with a null value.
            initArgs.Invoke(null, new object[] { new[] { "count:3", "TYPE=code", "debug" } });
            Assert.Equal(3L, Convert.ToInt64(Program.StartupArgs["count"]));
            Assert.Equal("code", Program.StartupArgs["type"]);
            Assert.True(Program.StartupArgs.ContainsKey("debug"));
            Assert.Null(Program.StartupArgs["debug"]);
        }

        [Fact]
        public void LanguagesShowTheirDescriptionsAndRevitYearsComeFromVersionOrName()
        {
            // ProvideValue returns one EnumerationMember for each Language member, 15 in all, each
            // carrying its Description text.
            var members = (EnumerationExtension.EnumerationMember[])new EnumerationExtension { EnumType = typeof(Language) }.ProvideValue(null);
            Assert.Equal(15, members.Length);
            Assert.Equal("简体中文", members.Single(x => Language.CHS.Equals(x.Value)).Description);

            // A known Version gives the year directly; with Unknown, the year comes from the Name,
            // for example "Autodesk Revit 2025" gives "2025".
            Assert.Equal("2022", new RevitProduct { Name = "Autodesk Revit 2022", Version = RevitVersion.Revit2022 }.GetYear());
            Assert.Equal("2025", new RevitProduct { Name = "Autodesk Revit 2025", Version = RevitVersion.Unknown }.GetYear());
        }
    }
}
