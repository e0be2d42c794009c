/*
 * Extension methods that forward straight to the matching reflection members of Type and Assembly.
 * Each returns what that member returns, so callers use one name for these lookups.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Unity.IL2CPP.Portability
{
    public static class TypeExtensions
    {
        public static Assembly GetAssemblyPortable(this Type type)
        {
            return type.Assembly;
        }

        public static IEnumerable<Type> GetTypesPortable(this Assembly assembly)
        {
            return assembly.GetTypes();
        }

        public static bool IsSubclassOfPortable(this Type type, Type baseType)
        {
            return type.IsSubclassOf(baseType);
        }

        public static bool IsAbstractPortable(this Type type)
        {
            return type.IsAbstract;
        }
    }
}
