/*
 * Resolves directories inside the NetStandard builds tree, preferring a Unity source checkout over
 * the IL2CPP dependencies root. Each path is rebuilt on every access, and only Available touches
 * the disk. Versions become folder names through Version.ToString, so new Version(2, 0) gives
 * ref/2.0, while a four-part version gives all four parts.
 */
using NiceIO;
using System;

namespace Unity.IL2CPP.Common
{
    public static class NetStandardInstall
    {
        private const string TopLevelDirectoryName = "NetStandard";

        public static NPath Root
        {
            get
            {
                if (UnitySourceCode.Available)
                    return UnitySourceCode.Paths.UnityRoot.Combine("External", TopLevelDirectoryName, "builds");
                return Il2CppDependencies.Root.Combine(TopLevelDirectoryName, "builds");
            }
        }

        public static bool Available
        {
            get
            {
                return Root.Exists();
            }
        }

        public static NPath ReferenceAssembliesRoot
        {
            get
            {
                return Root.Combine("ref");
            }
        }

        public static NPath CompatShimsRoot
        {
            get
            {
                return Root.Combine("compat");
            }
        }

        public static NPath ReferenceAssembliesDirectoryFor(Version version)
        {
            return ReferenceAssembliesRoot.Combine(version.ToString());
        }

        public static NPath FrameworkCompatShimsDirectoryFor(Version version)
        {
            // Any 1.x version throws before a path is built. The netstandard-shim method below
            // accepts every version.
            if (version.Major == 1)
                throw new NotSupportedException("We do not currently have netfx shims for netstandard1.x");

            return CompatShimsRoot.Combine(version.ToString(), "shims", "netfx");
        }

        public static NPath NetStandard1CompatShimsDirectoryFor(Version version)
        {
            return CompatShimsRoot.Combine(version.ToString(), "shims", "netstandard");
        }
    }
}
