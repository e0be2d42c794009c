/*
 * Turns a reflection parameter's type into a TypeReferenceSpec: generic parameters keep only their
 * name, and other types have their full name parsed, prefixed with '[assembly] ' when
 * enforceAssemblyName is set.
 */
using System.Reflection;

using APIUpdater.Framework.Configuration;

namespace APIUpdater.Framework.Util {
	public static class ParameterInfoExtensions {
		public static TypeReferenceSpec AsTypeReferenceSpec (this ParameterInfo self, bool enforceAssemblyName) {
			if (self.ParameterType.IsGenericParameter)
				return new TypeReferenceSpec (assemblyName: null, @namespace: null, className: self.ParameterType.Name);

			if (!enforceAssemblyName)
				return self.ParameterType.FullName.ParseType ();

			var assemblyName = self.ParameterType.Assembly.GetName ().Name;
			var descriptor = string.Format ("[{0}] {1}", assemblyName, self.ParameterType.FullName);
			return descriptor.ParseType ();
		}
	}
}
