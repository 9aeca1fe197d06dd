/*
 * Carries a plugin's name and type, its .addin file list, and the paths of disabled add-ins that
 * sit in folders.
 */
using System;
using System.Collections.Generic;
using CALVADOR.Plugin.Tools.Model.Enum;

namespace CALVADOR.Plugin.Tools.Model
{
    /// <summary>
    /// 用于启动插件(执行ZH.Plugin.Tools.App里的方法DoPlugin)
    /// </summary>
    public class PluginsDto
    {
        public virtual string PluginName { get; set; }

        /// <summary>
        /// 插件的addin文件列表(.addin)
        /// </summary>
        public virtual IEnumerable<string> Addins { get; set; }
        /// <summary>
        /// 存在于文件夹中的Addin路径 已经临时禁用的插件
        /// </summary>
        public virtual IEnumerable<string> LocalAddinsPath { get; set; }
        /// <summary>
        /// 插件类型
        /// </summary>
        public virtual PluginType Type { get; set; }

        /// <summary>
        /// Both lists start empty, so a new instance can be enumerated without null checks.
        /// </summary>
        public PluginsDto(){
            Addins=new List<string>();
            LocalAddinsPath = new List<string>();
        }
    }
}
