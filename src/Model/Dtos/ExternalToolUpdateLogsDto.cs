/*
 * Plain data holder for one update log entry: a version string, its description and a file path.
 */
using System;

namespace CALVADOR.Plugin.Tools.Model.Dtos
{
    /// <summary>
    /// 外部工具更新日志
    /// </summary>
    public class ExternalToolUpdateLogsDto
    {
        public virtual string Version { get; set; }
        public virtual string Description { get; set; }
        public virtual string FilePath { get; set; }
    }
}
