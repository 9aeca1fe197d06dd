/*
 * Type converter for enums that, when converting to string, returns the member's [Description]
 * text and falls back to the member name. Conversions to any other type are passed to
 * EnumConverter.
 */
using System;
using System.ComponentModel;

namespace CALVADOR.Plugin.Tools.Extensions
{
    public class EnumDescriptionTypeConverter : EnumConverter
    {
        public EnumDescriptionTypeConverter(Type type)
            : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                if (value != null)
                {
                    // The enum field is looked up by the value's name. An undefined number such as
                    // 5 has no field named "5", so it skips this branch and yields an empty
                    // string, the same as a null value.
                    var fieldInfo = value.GetType().GetField(value.ToString());
                    if (null != fieldInfo)
                    {
                        var attributes = (DescriptionAttribute[])fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
                        // An empty Description counts as missing, so the member name is returned
                        // instead.
                        return ((attributes.Length > 0) && (!string.IsNullOrEmpty(attributes[0].Description)))
                            ? attributes[0].Description
                            : value.ToString();
                    }
                }

                return string.Empty;
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
