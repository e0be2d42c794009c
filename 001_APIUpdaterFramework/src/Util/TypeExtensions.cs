/*
 * Decides whether a runtime type converts implicitly to another the way C# allows. It tries three
 * checks in turn: assignability, then a fixed table of the implicit numeric conversions, then a
 * public static op_Implicit declared on either type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace APIUpdater.Framework.Util {
	public static class TypeExtensions {
		/// <summary>
		/// The implicit numeric conversions of the C# language.
		/// </summary>
		static readonly Dictionary<Type, Type[]> ImplicitNumericConversions = new Dictionary<Type, Type[]> {
			{ typeof (sbyte), new [] { typeof (short), typeof (int), typeof (long), typeof (float), typeof (double), typeof (decimal) } },
			{ typeof (byte), new [] { typeof (short), typeof (ushort), typeof (int), typeof (uint), typeof (long), typeof (ulong), typeof (float), typeof (double), typeof (decimal) } },
			{ typeof (short), new [] { typeof (int), typeof (long), typeof (float), typeof (double), typeof (decimal) } },
			{ typeof (ushort), new [] { typeof (int), typeof (uint), typeof (long), typeof (ulong), typeof (float), typeof (double), typeof (decimal) } },
			{ typeof (int), new [] { typeof (long), typeof (float), typeof (double), typeof (decimal) } },
			{ typeof (uint), new [] { typeof (long), typeof (ulong), typeof (float), typeof (double), typeof (decimal) } },
			{ typeof (long), new [] { typeof (float), typeof (double), typeof (decimal) } },
			{ typeof (ulong), new [] { typeof (float), typeof (double), typeof (decimal) } },
			{ typeof (char), new [] { typeof (ushort), typeof (int), typeof (uint), typeof (long), typeof (ulong), typeof (float), typeof (double), typeof (decimal) } },
			{ typeof (float), new [] { typeof (double) } },
		};

		/// <summary>
		/// True where a value of this type converts implicitly to the other: by reference or
		/// boxing, by a numeric conversion, or by a user-defined implicit operator.
		/// </summary>
		public static bool IsCastableTo (this Type self, Type other) {
			// Covers identity, base classes, implemented interfaces and boxing, e.g. int to
			// object.
			if (other.IsAssignableFrom (self))
				return true;

			// Only the source type's row is searched. For example, int to long is found in the int
			// row, while double to float has no row and fails here.
			if (ImplicitNumericConversions.TryGetValue (self, out var targets) && targets.Contains (other))
				return true;

			// A user-defined operator counts only when its return type is exactly the target and
			// its first parameter is exactly the source. An operator taking a base type or
			// returning a derived type is not taken.
			return self.GetMethods (BindingFlags.Public | BindingFlags.Static)
				.Concat (other.GetMethods (BindingFlags.Public | BindingFlags.Static))
				.Any (m => m.Name == "op_Implicit" && m.ReturnType == other && m.GetParameters () [0].ParameterType == self);
		}
	}
}
