/*
 * Extension method that returns the Value of the StringValueAttribute on an enum member, or null
 * when the member has none.
 */
using System;
using System.Web;
using System.Reflection;
using Entities.Enums;

namespace MIR.Helpers
{
    public static class EnumHelper
    {
        public static string GetStringValue(this Enum value)
        {
            string output = null;

            // Looks up the field named by the value's text and reads only attributes declared on
            // it.
            var StringAttributes = value.GetType().GetField(value.ToString())
                    .GetCustomAttributes(typeof (StringValueAttribute), false) as StringValueAttribute[];

            if (StringAttributes.Length > 0)
            {
                output = StringAttributes[0].Value;
            }
            return output;
        }
    }
}
