/*
 * Groups a plugin's name and type with the Addin objects found for it and the manifest file names
 * it is expected to have.
 */
using System;
using System.Collections.Generic;
using CALVADOR.Plugin.Tools.Component;
using CALVADOR.Plugin.Tools.Model.Enum;

namespace CALVADOR.Plugin.Tools.Model
{
    public class AddinToView
    {
        public virtual string PluginName { get; set; }
        /// <summary>
        /// 可用的插件
        /// </summary>
        public virtual IEnumerable<Addin> Addins { get; set; }
        /// <summary>
        /// 理论上应该有的的插件Addin文件 用于UninstallAddin
        /// </summary>
        public virtual IEnumerable<string> ShouldHasAddins { get; set; }
        /// <summary>
        /// 插件类型
        /// </summary>
        public virtual PluginType Type { get; set; }
    }
}
