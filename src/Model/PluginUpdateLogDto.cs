using System;

namespace CALVADOR.Plugin.Tools.Model
{
    /// <summary>
    /// 插件更新日志
    /// </summary>
    public class PluginUpdateLogDto
    {
        /// <summary>
        /// 主键
        /// </summary>
        public virtual int Id { get; set; }
        /// <summary>
        /// 插件Id
        /// </summary>
        public virtual int PluginInfoId { get; set; }
        /// <summary>
        /// 版本号
        /// </summary>
        public virtual string Version { get; set; }
        /// <summary>
        ///安装包内版本号
        /// </summary>
        public virtual string CMVersion { get; set; }
        /// <summary>
        ///详情
        /// </summary>
        public virtual string Detail { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public virtual DateTimeOffset CreatedTime { get; set; }
        /// <summary>
        ///重要
        /// </summary>
        public virtual bool IsImportant { get; set; }
        /// <summary>
        /// 下载地址
        /// </summary>
        public virtual string DownloadUrl { get; set; }
        /// <summary>
        ///状态
        /// </summary>
        public virtual string Status { get; set; }
    }
}
