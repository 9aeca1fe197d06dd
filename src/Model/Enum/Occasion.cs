namespace CALVADOR.Plugin.Tools.Model.Enum
{
    /// <summary>
    /// 启动场景
    /// </summary>
    public enum Occasion
    {
        /// <summary>
        /// 正常启动
        /// </summary>
        Normal
    }
}
