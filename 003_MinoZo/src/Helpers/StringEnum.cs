using System;
using System.Reflection;

namespace Helpdesk.WebUI.Helpers
{
    public static class StringEnum
    {
        /// <summary>
        /// Returns the member of enumType whose [StringValue] is value, or null when none matches.
        /// </summary>
        public static object Parse(Type enumType, string value)
        {
            foreach (FieldInfo field in enumType.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var attr = (StringValueAttribute)Attribute.GetCustomAttribute(field, typeof(StringValueAttribute));
                if (attr != null && string.Equals(attr.Value, value, StringComparison.OrdinalIgnoreCase))
                {
                    return field.GetValue(null);
                }
            }
            return null;
        }
    }
}
