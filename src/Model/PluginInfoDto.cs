using System.Collections.Generic;

namespace CALVADOR.Plugin.Tools.Model
{
    /// <summary>
    /// 插件明细
    /// </summary>
    public class PluginInfoDto
    {
        /// <summary>
        /// Plain data for one plugin. Every property can be null, and nothing here initializes
        /// them.
        /// </summary>
        public virtual int Id { get; set; }

        public virtual string Name { get; set; }

        public virtual string Assembly { get; set; }
        public virtual string UpdateTime { get; set; }
        public virtual string CreatedTime { get; set; }
        /// <summary>
        /// - PluginCategory	插件分类
        /// </summary>
        public virtual PluginCategoryDto Category { get; set; }
        /// <summary>
        /// - Keywords	关键词
        /// </summary>
        public virtual string Keywords { get; set; }
        /// <summary>
        /// - Initiator	发起人
        /// </summary>
        public virtual string Initiator { get; set; }
        /// <summary>
        /// - Logo	logo 
        /// </summary>
        public virtual string Image { get; set; }
        /// <summary>
        /// - IsApp	是否应用
        /// </summary>
        public virtual bool IsApp { get; set; }
        /// <summary>
        /// # 描述/详情	DescrDetail	NString	NULL
        /// </summary>
        public virtual string DescrDetail { get; set; }
        /// <summary>
        /// - DescrScenarios	描述/场景	nString	NULL
        /// </summary>
        public virtual string DescrScenarios { get; set; }
        /// <summary>
        /// - 锁	锁 有即表示锁定 禁用系统缓存
        /// </summary>
        public virtual bool IsUserUseHabit { get; set; }
        /// <summary>
        /// Logs and CurrentUserHabit stay null unless they are set, so readers must check them
        /// before use.
        /// </summary>
        public virtual IEnumerable<PluginUpdateLogDto> Logs { get; set; }
        public virtual PluginUserUsingHabitDto CurrentUserHabit { get; set; }
    }
}
