/*
 * Tests GlobalConfig.MergePlugins for a single year against prepared global lists. A group whose
 * addins are all present becomes one row built from both the system and the user lists. When only
 * part of a group is present, its present addins appear as their own rows. Members of a nameless
 * group are hidden. Checked rows come first.
 */
using System.Collections.Generic;
using System.Linq;
using CALVADOR.Plugin.Tools.Model;
using Xunit;

namespace CALVADOR.Plugin.Tools.Tests
{
    public class MergePluginsTests
    {
        private static Addin Addin(string name, bool on, string year = "2020") =>
            new Addin { Name = name, Path = "/" + year + "/" + name, TogetherStartup = on, Year = year };

        [Fact]
        public void GroupsWholeSetsHidesListedAndPutsCheckedFirst()
        {
            // "Partial" has only C present in 2020, and the null-named group hides X even though X
            // is enabled.
            GlobalConfig.PluginNameFromApi = new List<PluginsDto>
            {
                new PluginsDto { PluginName = "Group", Addins = new[] { "A", "B" } },
                new PluginsDto { PluginName = "Partial", Addins = new[] { "C", "D" } },
                new PluginsDto { PluginName = null, Addins = new[] { "X" } },
            };
            // The 2021 copy of A.addin must be left out when merging 2020; within the group, A is
            // disabled and B is enabled.
            GlobalConfig.Addins = new List<Addin> { Addin("A.addin", false), Addin("C.addin", true), Addin("X.addin", true), Addin("A.addin", true, "2021") };
            GlobalConfig.UserAddins = new List<Addin> { Addin("B.addin", true), Addin("S.addin", false) };
            GlobalConfig.ApplicationsAddins = new List<FolderPlugin>();

            var rows = GlobalConfig.MergePlugins("2020").ToList();

            // The rows are Group (A from Addins, B from UserAddins), then C on its own, then the
            // ungrouped S. Group is checked although A is off, and the unchecked S comes last.
            Assert.Equal(new[] { "Group", "C.addin", "S.addin" }, rows.Select(x => x.PluginName));
            Assert.Equal(new[] { true, true, false }, rows.Select(x => x.IsChecked));
            Assert.Equal(new[] { "A.addin", "B.addin" }, rows[0].Addins.Select(x => x.Name));
            // Paths follow the order of the group's Addins.
            Assert.Equal(new[] { "/2020/A.addin", "/2020/B.addin" }, rows[0].Paths);
        }
    }
}
