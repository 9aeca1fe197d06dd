/*
 * Settings object bound from, and saved back to, the "SystemSetting" configuration section.
 */
using System.Collections.Generic;

namespace CALVADOR.Plugin.Tools.Model
{
    /// <summary>
    /// This key sets the section name that AsGet and UpdateToJsonConfigurationFileAsync use when no
    /// explicit key is passed.
    /// </summary>
    [Key(nameof(SystemSetting))]
    public class SystemSetting
    {
        /** 接受快捷键 */
        public virtual List<int> WakeupKey { get; set; }

        public virtual HotKey WakeHotKey { get; set; }

        /** 是否隐藏进系统托盘 */
        public virtual bool IsToTray { get; set; }

        /** 开机自启 */
        public virtual bool Autostart { get; set; }

        /** 快捷方式名称 */
        public virtual string ShortcutName { get; set; }

        /** 快捷方式描述 */
        public virtual string ShortcutDescription { get; set; }

        /** 官网 */
        public virtual string OfficialWebsite { get; set; }

        /** 定时器时间间隔 */
        public virtual int TimerInterval { get; set; }

        /** 选中的Revit默认版本设置 */
        public virtual string SelectedRevitVersion { get; set; }

        /** 语言 */
        public virtual Language Language { get; set; }

        /** api地址 */
        public virtual string RemoteApi { get; set; }

        /// <summary>
        /// Starts with an empty key list and an empty HotKey, so MoreSettingViewModel can read and
        /// write WakeHotKey fields on a fresh instance without a null check.
        /// </summary>
        public SystemSetting() {
            WakeupKey = new List<int>();
            WakeHotKey = new HotKey ();
        }
    }
}
