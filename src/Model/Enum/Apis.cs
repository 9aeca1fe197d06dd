namespace CALVADOR.Plugin.Tools.Model.Enum
{
    /// <summary>
    /// 远程接口，Key为相对于RemoteApi的路径
    /// </summary>
    public enum Apis
    {
        /// <summary>
        /// 外部工具最新版本
        /// </summary>
        [Key("tool/last-version")]
        GetLastVersionForTool,
        /// <summary>
        /// 插件名称分组
        /// </summary>
        [Key("plugin/names")]
        GetPluginNames,
        /// <summary>
        /// 主插件明细及更新日志
        /// </summary>
        [Key("plugin/info")]
        GetApplicationInfo,
        /// <summary>
        /// 产品信息
        /// </summary>
        [Key("product")]
        GetProduct
    }
}
