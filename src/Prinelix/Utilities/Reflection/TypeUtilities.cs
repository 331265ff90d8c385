/*
 * Maps between enum members and the text of their DescriptionAttribute by reading the enum's
 * public static fields, which are exactly its members. Each path reads attributes[0], so every
 * member must carry a DescriptionAttribute; a member without one makes that index throw.
 */
using Prinelix.Utilities;
using System;
using System.Reflection;
using System.ComponentModel;
using System.Collections.Generic;

using Smooth.Slinq;

namespace Prinelix.Utilities.Reflection
{
    public static class TypeUtilities
    {

        public static IEnumerable<string> GetDescriptionAttributes(this Type type)
        {
            return type.GetFields(BindingFlags.Public | BindingFlags.Static)
                       .Slinq()
                       .Select(field => field.GetCustomAttributes(typeof(DescriptionAttribute),
                                                                  false))
                       .Select(attributes => ((DescriptionAttribute)attributes[0]).Description)
                       .ToList();
        }

        public static string GetDescriptionAttribute(this Enum enumeration)
        {
            Type type = enumeration.GetType();

            // ToString gives the member name, so a combined flags value or an undefined number
            // finds no field and fieldInfo is null.
            FieldInfo fieldInfo = type.GetField(enumeration.ToString());

            object[] attributes = fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);

            return ((DescriptionAttribute)attributes[0]).Description;
        }

        public static T GetEnumValueFromDescriptionAttribute<T>(this string description)
        {
            // Null or empty text returns default(T), which is the enum's zero value, without any
            // search.
            if (String.IsNullOrEmpty(description)) return default(T);

            Type type = typeof(T);

            return (T)type.GetFields(BindingFlags.Public | BindingFlags.Static)
                   .Slinq()
                   .Where(field =>
                          {
                              // This cast holds because GetCustomAttributes, when given an
                              // attribute type, returns an array of that element type.
                              DescriptionAttribute[] attributes = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute),
                                                                                                                    false);
                              if (attributes[0].Description == description)
                              {
                                  return true;
                              }
                              else
                              {
                                  return false;
                              }
                          })
                   .FirstOrDefault()
                   .GetValue(type);
        }
    }
}
