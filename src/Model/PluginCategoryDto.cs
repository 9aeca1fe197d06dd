/*
 * Plain data holder for a plugin category: a numeric Id, a name and a code, plus creation and
 * update times kept as strings.
 */
namespace CALVADOR.Plugin.Tools.Model
{
    /// <summary>
    /// 插件分类
    /// </summary>
    public class PluginCategoryDto
    {
        public virtual int Id { get; set; }
        public virtual string Name { get; set; }
        public virtual string Code { get; set; }
        public virtual string CreateTime { get; set; }
        public virtual string UpdateTime { get; set; }
    }
}
