using System;
using System.Reflection;

namespace MSReportingTest
{
    /// <summary>
    /// Reads the string attached to an enum member by StringValueAttribute.
    /// </summary>
    public static class StringEnumerator
    {
        public static string GetStringValue(Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            StringValueAttribute[] attributes = (StringValueAttribute[])field.GetCustomAttributes(typeof(StringValueAttribute), false);
            return attributes[0].Value;
        }
    }
}
