namespace CALVADOR.Plugin.Tools.Model.Enum
{
    /// <summary>
    /// 插件类型
    /// </summary>
    public enum PluginType
    {
        /// <summary>
        /// 单个.addin清单
        /// </summary>
        Addin,
        /// <summary>
        /// 文件夹插件包(PackageContents.xml)
        /// </summary>
        Folder
    }
}
