/*
 * XAML markup extension that turns EnumType into an array of EnumerationMember items. Each item
 * pairs an enum value with its [Description] text, or with its name when no attribute exists, so a
 * list can bind to the pairs.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Markup;

namespace CALVADOR.Plugin.Tools.Extensions
{
    /// <summary>
    /// 枚举扩展类
    /// </summary>
    public class EnumerationExtension : MarkupExtension
    {
        public EnumerationExtension()
        {
        }

        public class EnumerationMember
        {
            public string Description { get; set; }
            public object Value { get; set; }
        }

        public Type EnumType { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // EnumType must be set before this runs, because Enum.GetValues throws on a null type.
            // Each value becomes one member, in the order Enum.GetValues returns them.
            return (from object enumValue in Enum.GetValues(EnumType) select new EnumerationMember { Value = enumValue, Description = GetDescription(enumValue) }).ToArray();
        }

        private string GetDescription(object enumValue)
        {
            // Unlike EnumDescriptionTypeConverter, an attribute with an empty Description is
            // returned as is and does not fall back to the name.
            var descriptionAttribute = EnumType.GetField(enumValue.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false).FirstOrDefault() as DescriptionAttribute;

            return descriptionAttribute == null ? enumValue.ToString() : descriptionAttribute.Description;
        }
    }
}
