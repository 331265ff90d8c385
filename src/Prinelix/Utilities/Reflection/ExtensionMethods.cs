/*
 * Type predicates and defaults for reflection code. IsJNative accepts primitives, enums, string
 * and decimal, and GetDefaultValue gives what default(T) would, such as 0 for int and null for any
 * class.
 */
using System;

namespace Prinelix.Utilities.Reflection
{
    public static class ExtensionMethods
    {
        public static bool IsJNative (this Type type)
        {
            return type.IsPrimitive || type.IsEnum || type == typeof (string) || type == typeof (decimal);
        }

        public static bool IsNullable(this Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);
        }
        
        public static object GetDefaultValue(this Type type)  
        {  
            return type.IsValueType ? Activator.CreateInstance (type) : null;  
        }
    }
}
