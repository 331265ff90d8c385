using System;
using System.Collections.Generic;
using Prinelix.Utilities.Reflection;
using UnityEngine;
using System.Reflection;
using Object = System.Object;

namespace Prinelix.Serialization.Json
{
	/// <summary>
	/// This class is used to serialize, deserialize, and manipulate JSON data using custom serializers.
	/// Serializers are found through their attributes, so custom serializers
	/// can be built for other types of objects.
	/// 
	/// All methods are static.
	/// </summary>
	public static class JSerializer
	{
		// Store all the serializers for specific types of variables.
		private static Dictionary<Type, ISerializer> _serializers = new Dictionary<Type, ISerializer>();
		
		// Store all the serializers for specific components.
		private static Dictionary<Type, IComponentSerializer> _componentSerializers = new Dictionary<Type, IComponentSerializer>();
		
		/// <summary>
		/// Gets the serializers. We need to do this so the serializers
		/// can be created at runtime because serializing is done on a static
		/// level.
		/// </summary>
		static JSerializer()
		{
			// Runs once before any JSerializer member is first used, so both registries are filled
			// before any Serialize or Deserialize call.
			GetSerializers();
		}

		/// <summary>
		/// Gets all the serializers from the calling assembly by using
		/// reflection to find custom attributes.
		/// </summary>
		private static void GetSerializers()
		{
			// Each scan has its own try block, so a failure in one still lets the other registry
			// fill. An attributed class needs a public parameterless constructor. Otherwise
			// Activator throws and the rest of that scan is abandoned. If two classes claim the
			// same type, the one found later replaces the earlier.
			try
			{
				// Get all our serializers.
				Type[] types = Assembly.GetCallingAssembly().GetTypes();
			
				// Loop through all the serializers.
				for (int i = 0; i < types.Length; ++i)
				{
					// Get custom attributes of each type.
					Attribute[] attributes = Attribute.GetCustomAttributes(types[i], typeof (CustomSerializerFor), false);
				
					// Loop through all the custom attributes.
					foreach (Attribute attribute in attributes)
					{
						// Store the serializer.
						_serializers[((CustomSerializerFor) attribute).type] = Activator.CreateInstance(types[i]) as ISerializer;
					}
				}
			}
			
			catch (Exception e)
			{
				// Only logged; the class still initializes with whatever serializers were
				// registered before the failure.
				Debug.LogError("JSerializer::GetSerializers(): Error getting attribute of type [" + typeof(CustomSerializerFor).Name + "] from assembly. \n" + e.ToString());
			}
			
			// Same rules as the scan above: a parameterless constructor is needed, and a later
			// duplicate replaces an earlier one.
			try
			{
				// Get all our component serializers.
				Type[] types = Assembly.GetCallingAssembly().GetTypes();

				// Loop through all the component serializers.
				for (int i = 0; i < types.Length; ++i)
				{
					// Get custom attributes of each type.
					Attribute[] attributes = Attribute.GetCustomAttributes(types[i], typeof (ComponentSerializerFor), false);

					// Loop through all the custom attributes.
					foreach (Attribute attribute in attributes)
					{
						// Store the serializer.
						_componentSerializers[((ComponentSerializerFor) attribute).type] = Activator.CreateInstance(types[i]) as IComponentSerializer;
					}
				}
			}
			
			catch (Exception e)
			{
				Debug.LogError("JSerializer::GetSerializers(): Error getting attribute of type [" + typeof(ComponentSerializerFor).Name + "] from assembly. \n" + e.ToString());
			}
		}

		
		/// <summary>
		/// This function serializes a specific object into JSON data, as long as
		/// a serializer for that type exists.
		/// </summary>
		/// <param name="instance">The object we want to serialize.</param>
		/// <returns>A JSON object with the serialized object.</returns>
		public static JObject Serialize(this System.Object instance)
		{
			// If the object is null, there is nothing to serialize.
			// Return null.
			if (instance == null)
			{
				// A null instance gives a warning and null, not an exception. Lookups below use
				// the exact runtime type, so a serializer registered for a base class does not
				// match a derived instance.
				Debug.LogWarning("JSerializer::Serialize(): Object was null.");
				return null;
			}
			
			// Get the type of the object.
			Type type = instance.GetType();
			
			// If the type is JSON native, we don't need a serializer because the
			// JSON object will automatically convert it for us.
			if (type.IsJNative())
			{
				// Returns the object wrapped in a JSON object, which will tell us the
				// JSON type of the object.
				return new JObject(instance);
			}
			
			// If a serializer exists for the type within the dictionary...
			if (_serializers.ContainsKey(type))
			{
				// Use that serializer to serialize the object.
				return _serializers[type].Serialize(instance);
			}
			
			// Otherwise there is no serializer for this type. Throw an error.
			// This means we don't know anything about this type, so we don't
			// know how to serialize it.
			throw new JSerializerException("JSerializer::Serialize(): No component serializer found for object type of [" + instance.GetType().Name + "]. Object will not be serialized");
		}

		/// <summary>
		/// This function serializes a specific Unity component into JSON data, as long as
		/// a serializer for that component exists.
		/// </summary>
		/// <param name="instance">The component we want serialized.</param>
		/// <returns>A JSON object with the serialized component.</returns>
		public static JObject Serialize(UnityEngine.Component instance)
		{
			// Since components can be destroyed, we can't just check
			// for null.
			if (!instance)
			{
				// Components are matched by exact type too, so a subclass of a registered
				// component needs its own serializer.
				Debug.LogWarning("JSerializer::Serialize(): Component was null.");
				return null;
			}

			// Get the type of the object.
			Type type = instance.GetType();

			// If a serializer exists for the type within the dictionary...
			if (_componentSerializers.ContainsKey(type))
			{
				// Use that serializer to serialize the object.
				return _componentSerializers[type].Serialize(instance);
			}

			// Otherwise there is no serializer for this type. Throw an error.
			// This means we don't know anything about this type, so we don't
			// know how to serialize it.
			throw new JSerializerException("JSerializer::Serialize(): No component serializer found for component type of [" + instance.GetType().Name + "]. Component will not be serialized");
		}
		
		/// <summary>
		/// This method deserializes JSON data into an object of the requested type, as long
		/// as a serializer for that type exists.
		/// </summary>
		/// <param name="data">The JSON data we want to deserialize.</param>
		/// <typeparam name="T">The type of object we expect the JSON to be.</typeparam>
		/// <returns>The expected object.</returns>
		public static T Deserialize<T>(this JObject data)
		{
			// Get the requested type.
			Type type = typeof(T);
			
			// If the object doesn't exist, throw an error.
			if (data == null || data.Type == JType.NULL)
				throw new JSerializerException("JSerializer::Deserialize(): JSON Data is null or empty for type of [" + type.Name + "]. Data will not be deserialized.");
			
			// First we want to check if the type itself has been natively serialized...
			if (type.IsJNative())
			{
				// If its an enum we need to use the converter.
				if (type.IsEnum)
				{
					// The value is read as a string and parsed back by name; Enum.Parse is
					// case-sensitive here and throws an ArgumentException, not wrapped, for an
					// unknown name.
					return (T) Enum.Parse(type, data.GetValue<string>());
				}
				// Going through GetValue means numbers stored as another numeric type are
				// converted, and failures surface as JSerializerException.
				return data.GetValue<T>();
			}
			
			// Next we want to check if a serializer exists for the type...
			if (_serializers.ContainsKey(type))
			{
				// If it does, then use that serializer to create the object.
				return (T) _serializers[type].Deserialize(data);
			}
			
			// If we get this far, then the type hasn't been serialized, and we don't know
			// anything about the type, so it can't be deserialized.
			// If you can see this error, you need to create a custom serializer for
			// this requested type.
			throw new JSerializerException("JSerializer::Deserialize(): No serializer found for object type of [" + type.Name + "] \n" +
			                               "The default value for type of [" + type.Name + "] has been returned.");
		}

		/// <summary>
		/// This method deserializes JSON data into an existing component. This doesn't create
		/// a new component.
		/// </summary>
		/// <param name="data">The JSON we want to deserialize.</param>
		/// <param name="instance">The component we want to deserialize the JSON into.</param>
		public static void DeserializeInto(JObject data, UnityEngine.Component instance)
		{
			// If the data doesn't exist, throw an error.
			if (data == null || data.Type == JType.NULL || data.Children == null)
				throw new JSerializerException("JSerializer::Deserialize(): JSON Data is null or empty for component type of [" + instance.GetType().Name + "]. Component will not be deserialized.");


			// Get the type.
			Type type = instance.GetType();
			
			// Check if a component serializer exists for the type...
			if (_componentSerializers.ContainsKey(type))
			{
				// Use the serializer to deserialize the component.
				_componentSerializers[type].Deserialize(data, instance);
				return;
			}
			
			// Otherwise we don't know how to deserialize the component.
			throw new JSerializerException("JSerializer::Deserialize(): No component serializer found for component type of [" + type.Name + "]. Component will not be deserialized");
		}
	}
}
