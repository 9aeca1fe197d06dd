/*
 * Row model for a plugin list, holding the plugin's name, check state, manifest paths, usable
 * Addin objects and type.
 */
using System;
using System.Collections.Generic;
using CALVADOR.Plugin.Tools.Model.Enum;

namespace CALVADOR.Plugin.Tools.Model
{
    /// <summary>
    /// 用户插件列表展示的属性集合
    /// </summary>
    public class ListViewPlugins
    {
        /// <summary>
        /// 插件名称
        /// </summary>
        public virtual string PluginName { get; set; }
        public virtual bool IsChecked { get; set; }
        /// <summary>
        /// True only for an unchecked row whose type is PluginType.Addin. It is recomputed from
        /// IsChecked and Type on every read.
        /// </summary>
        public virtual bool LoadOnceIs { get { return !IsChecked && Type == PluginType.Addin; } }
        /// <summary>
        /// Addin文件路径
        /// </summary>
        public virtual IEnumerable<string> Paths { get; set; }

        /// <summary>
        /// 插件具体可用的Addin文件
        /// </summary>
        public virtual IEnumerable<Addin> Addins { get; set; }

        /// <summary>
        /// 插件类型 用于操作删除改名
        /// </summary>
        public virtual PluginType Type { get; set; }
    }
}
