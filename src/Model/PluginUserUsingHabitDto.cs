namespace CALVADOR.Plugin.Tools.Model
{
    /// <summary>
    /// 插件用户使用习惯
    /// </summary>
    public class PluginUserUsingHabitDto
    {
        /// <summary>
        /// 插件ID
        /// </summary>
        public virtual string PluginInfoId { get; set; }
        /// <summary>
        /// 系统缓存
        /// </summary>
        public virtual string SystemCaching { get; set; }
        /// <summary>
        /// 系统ID
        /// </summary>
        public virtual string SystemID { get; set; }
        /// <summary>
        /// 更新时间
        /// </summary>
        public virtual string UpdateTime { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public virtual string CreatedTime { get; set; }
        /// <summary>
        /// 信息
        /// </summary>
        public virtual PluginInfoDto PluginInfo { get; set; }
        /// <summary>
        /// 快捷键
        /// </summary>
        public virtual string ShortcutKey { get; set; }
        /// <summary>
        /// 在选项卡中的位置
        /// </summary>
        public virtual int PresenceSection { get; set; }
        /// <summary>
        /// 在面板中的位置
        /// </summary>
        public virtual int PanelIndex { get; set; }
        /// <summary>
        /// 是否删除
        /// </summary>
        public virtual bool IsDelete { get; set;}
    }
}
