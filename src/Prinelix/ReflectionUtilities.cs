/*
 * Adds a recursive field lookup that includes base types.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Reflection;

namespace Prinelix
{

	public static class ReflectionUtilities
	{


		/// <summary>
		/// Lists t's own fields before its base's, recursing until BaseType is null; public fields
		/// visible at several levels may appear more than once.
		/// </summary>
		public static IEnumerable<FieldInfo> GetAllFields(this Type t, BindingFlags flags)
		{
			if (t == null)
				return Enumerable.Empty<FieldInfo>();

			return t.GetFields(flags).Concat(GetAllFields(t.BaseType, flags));
		}

	}

}
