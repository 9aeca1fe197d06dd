/*
 * Holds static state that other code fills, and turns it into plugin list rows. MergePlugins(year)
 * gathers the shared and user add-ins of that year plus every folder add-in. It groups them by the
 * named entries in PluginNameFromApi, keeps only groups whose expected add-ins are all present,
 * hides loose add-ins listed under unnamed entries, and puts checked rows first. The parameterless
 * overload repeats this for each year from Revits, and both overloads need PluginNameFromApi and
 * Revits assigned beforehand, since neither property has an initializer.
 */
using CALVADOR.Plugin.Tools.Model;
using System.Collections.Generic;
using Autodesk.RevitAddIns;
using System.Linq;
using System;
using Microsoft.Extensions.Configuration;

namespace CALVADOR.Plugin.Tools
{
    /// <summary>
    /// 全局静态配置属性。
    /// </summary>
    public static class GlobalConfig
    {
        /// <summary>
        /// 获取或设置配置文件生效属性。
        /// </summary>
        public static IConfigurationRoot IConfiguration { get; set; }

        /// <summary>
        /// 获取或设置系统设置属性。
        /// </summary>
        public static SystemSetting SystemSetting { get; set; }

        /// <summary>
        /// 获取或设置插件名称。
        /// </summary>
        public static IEnumerable<PluginsDto> PluginNameFromApi { get; set; }

        /// <summary>
        /// 获取或设置所有已安装的Revit产品。
        /// </summary>
        public static IEnumerable<RevitProduct> Revits { get; set; }

        /// <summary>
        /// 获取或设置所有的插件。
        /// </summary>
        public static List<Addin> Addins { get; set; } = new List<Addin>();

        /// <summary>
        /// 获取或设置当前用户的插件。
        /// </summary>
        public static List<Addin> UserAddins { get; set; } = new List<Addin>();

        /// <summary>
        /// 获取或设置所有的自定义个人目录配置。
        /// </summary>
        public static List<FolderPlugin> ApplicationsAddins { get; set; } = new List<FolderPlugin>();

        /// <summary>
        /// 合并插件。
        /// </summary>
        /// <param name="year"></param>
        /// <returns></returns>
        public static IEnumerable<ListViewPlugins> MergePlugins(string year)
        {
            // 公共插件
            var commonAddins = Addins.Where(x => x.Year == year)
                // 处理合并用户插件
                .Union(UserAddins.Where(x => x.Year == year))
                // 所有的插件
                .Union(ApplicationsAddins);

            // commonAddins is a deferred query, so each later use re-reads the three lists; folder
            // add-ins have no year filter and join every year's result.
            var addinToView = new List<AddinToView>();
            foreach (var plugin in PluginNameFromApi.Where(x => x.PluginName != null))
            {
                // 符合条件的Addin节点，找到匹配的插件
                var targetPlugin = new AddinToView
                {
                    Type = plugin.Type,
                    Addins = commonAddins?.Where(x => plugin.Addins.Contains(x.IgnoreSpecialCharName) && x.Type == plugin.Type)?.ToList(),
                    PluginName = plugin.PluginName,
                    ShouldHasAddins = plugin.Addins
                };

                // A group missing some expected add-ins still passes here, e.g. expected A and B
                // with only A found; the RemoveAll below then discards it and A falls back to a
                // single row.
                if (targetPlugin.Addins.Any())
                {
                    // 如果匹配的目标不是空，那么添加对应的配置
                    addinToView.Add(targetPlugin);
                }
            }

            // 移除缺少应有插件的分组
            addinToView.RemoveAll(x => x.ShouldHasAddins.Except(x.Addins.Select(a => a.IgnoreSpecialCharName)).Any());

            // 显示不在分组中的插件
            List<Addin> ungroupedAddins = commonAddins.Except(addinToView.SelectMany(x => x.Addins)).ToList();
            // Entries without a plugin name act as a hide list: add-ins named in them are
            // suppressed when they end up ungrouped.
            var hidePlugins = PluginNameFromApi.Where(x => x.PluginName == null);
            var singleAddins = ungroupedAddins.Where(x => !hidePlugins.Any(h => h.Addins.Contains(x.IgnoreSpecialCharName))).ToList();
            // A group row is checked when any of its add-ins starts together, and its Paths hold
            // every member's path.
            var groupRows = addinToView.Select(x => new ListViewPlugins
            {
                PluginName = x.PluginName,
                Paths = x.Addins.Select(a => a.Path),
                Type = x.Type,
                IsChecked = x.Addins.Any(a => a.TogetherStartup),
                Addins = x.Addins
            });

            var singleRows = singleAddins.Select(x =>
            {
                var mergeDto = new ListViewPlugins();
                mergeDto.PluginName = x.Name;
                mergeDto.Type = x.Type;
                mergeDto.Paths = new string[] { x.Path };
                mergeDto.IsChecked = x.TogetherStartup;
                mergeDto.Addins = new List<Addin> { x };
                return mergeDto;
            });

            // OrderByDescending is stable, so checked rows lead while group rows stay ahead of
            // single rows within each flag.
            return groupRows.Union(singleRows).OrderByDescending(x => x.IsChecked);
        }

        /// <summary>
        /// 合并插件。
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<ListViewPlugins> MergePlugins()
        {
            // Each product adds one pass, so two products reporting the same year contribute that
            // year's rows twice.
            var years = Revits.Select(x => x.GetYear());

            List<ListViewPlugins> plugins = new List<ListViewPlugins>();
            foreach (var year in years)
            {
                plugins.AddRange(MergePlugins(year));
            }

            // Re-sorts across years so all checked rows lead, keeping year order within each flag.
            return plugins.OrderByDescending(x => x.IsChecked);
        }
    }
}
