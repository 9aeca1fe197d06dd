namespace CALVADOR.Plugin.Tools.Model
{
    /// <summary>
    /// The wake hotkey as stored in settings. VirtualKey and VirtualKeyScanCode come from the
    /// keyboard hook, and VirtualKeyText is the key name shown to the user.
    /// </summary>
    public class HotKey
    {
        /// <summary>
        /// 辅助键
        /// </summary>
        public string AssistKey { get; set; }
        /// <summary>
        /// 快捷键的虚拟码
        /// </summary>
        public int VirtualKey { get; set; }
        /// <summary>
        /// 快捷键的扫描码
        /// </summary>
        public int VirtualKeyScanCode { get; set; }
        /// <summary>
        /// 快捷键
        /// </summary>
        public string VirtualKeyText { get; set; }
    }
}
