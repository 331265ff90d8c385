using System;
using Prinelix.Serialization.Json;
using Prinelix.Utilities.Reflection;
using UnityEngine;
using Object = System.Object;

namespace Prinelix.Serialization.Json
{
	/// <summary>
	/// These extension methods provide convenient ways to serialize, deserialize, 
	/// and access object data using JSON.
	///
	/// All methods are static.
	/// </summary>
	public static class ExtensionMethods
	{
		/// <summary>
		/// Wraps and adds a serialized object to a JSON object. This allows
		/// serialization of objects so they can be passed around
		/// easier as objects.
		/// </summary>
		/// <param name="jo">The JSON object we want to add the serialized object to.</param>
		/// <param name="instance">The object we want to serialize.</param>
		public static void Add(this JObject jo, object instance)
		{
			// JSerializer.Serialize throws when no serializer is registered for the instance's
			// runtime type, so this Add throws too.
			jo.Add(JSerializer.Serialize(instance));
		}
		
		/// <summary>
		/// Gets a value from a JSON object. This goes through error checking and
		/// conversion stages.
		/// </summary>
		/// <param name="jo">The JSON we are accessing the value from.</param>
		/// <typeparam name="T">The type of value we want to access from the JSON.</typeparam>
		/// <returns>The value of the JSON object.</returns>
		public static T GetValue<T>(this JObject jo)
		{
			// A JSON null throws here rather than returning default(T), even when T is nullable.
			if (jo == null || jo.Type == JType.NULL)
				throw new JSerializerException("JObject::GetValue<T>:: Error getting value. JObject is null or empty.");
			
			return Convert<T>(jo);
		}

		/// <summary>
		/// Converts the value of a JSON object to the expected type. This requires
		/// error checking and conversion.
		/// </summary>
		/// <param name="jo">The JSON object we are getting the value of.</param>
		/// <typeparam name="T">The type we are trying to convert it to.</typeparam>
		/// <returns>The value of the JSON object in the type we expect it to be.</returns>
		private static T Convert<T>(JObject jo)
		{
			// First we check if we are actually expecting the right type.
			if (jo.Data is T)
				return (T) jo.Data;
			
			// Get the type of the object.
			Type type = typeof (T);

			// If the type is nullable...
			if (type.IsNullable())
			{
				if (jo.Data == null)
					return default(T);

				// Get the underlying type.
				// This converts a nullable to its ordinary type.
				type = Nullable.GetUnderlyingType(type);
			}

			// Otherwise, we need to convert the object to its needed type.
			try
			{
				// Numeric values are converted through their string form.
				if (type == typeof (short) || type == typeof (int) || type == typeof (long) ||
				    type == typeof (float) || type == typeof (double) || type == typeof (decimal))
				{
					// Going through the string lets a number stored as another numeric type
					// convert, e.g. 3.0 becomes int 3; "3.5" fails for int and is wrapped below.
					return (T) System.Convert.ChangeType(jo.Data.ToString(), type);
				}
				
				// Other types, such as bool or string, are converted directly; a failure is
				// rethrown with the source and target type names.
				return (T) System.Convert.ChangeType(jo.Data, type);
			}
			
			catch (Exception e)
			{
				throw new JSerializerException("JObject::Convert<T>:: Error converting value of type [" + jo.Data.GetType().Name + "] to type [" + type.Name + "]. \n\n" + e);
			}
		}
	}
}
