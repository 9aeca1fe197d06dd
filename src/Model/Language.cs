/*
 * Lists the 15 Revit interface languages whose member names are used as launch codes; the
 * Description attributes supply the Chinese display names, which EnumDescriptionTypeConverter
 * shows in the UI.
 */
using System.ComponentModel;
using CALVADOR.Plugin.Tools.Extensions;

namespace CALVADOR.Plugin.Tools.Model
{
    /// <summary>
    /// Revit启动语言，成员名即 /language 参数
    /// </summary>
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum Language
    {
        /// <summary>
        /// Renaming a member changes the language code this enum produces, so members keep their
        /// exact three-letter names.
        /// </summary>
        [Description("英语(美国)")]
        ENU,
        [Description("英语(英国)")]
        ENG,
        [Description("简体中文")]
        CHS,
        [Description("繁体中文")]
        CHT,
        [Description("捷克语")]
        CSY,
        [Description("德语")]
        DEU,
        [Description("西班牙语")]
        ESP,
        [Description("法语")]
        FRA,
        [Description("匈牙利语")]
        HUN,
        [Description("意大利语")]
        ITA,
        [Description("日语")]
        JPN,
        [Description("韩语")]
        KOR,
        [Description("波兰语")]
        PLK,
        [Description("葡萄牙语(巴西)")]
        PTB,
        [Description("俄语")]
        RUS
    }
}
