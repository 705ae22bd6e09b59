/*
 * Reads the DescriptionAttribute text of an enum value. It falls back to the value's name, and
 * returns an empty string for null.
 */
using System;
using System.ComponentModel;

namespace BraroLio.Common.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// Throws when ToString names no single field, such as an undefined number or combined
        /// flags.
        /// </summary>
        public static string GetDescription(this Enum value)
            => value == null
                ? String.Empty
                : (value.GetType().GetField(value.ToString() ?? String.Empty) ??
                   throw new Exception("could not find the Field info"))
                .GetCustomAttributes(typeof(DescriptionAttribute), false) is DescriptionAttribute[] attributes &&
                  attributes.Length > 0
                    ? attributes[0].Description
                    : value.ToString();
    }
}
