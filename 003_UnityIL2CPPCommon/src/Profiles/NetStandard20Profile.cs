/*
 * Describes netstandard 2.0 (Name "netstandard2.0"). It needs no netstandard 2 compatibility
 * references and takes its netstandard 1 and .NET Framework shim assemblies from the install
 * directories for version 2.0.0.
 */
using System;
using System.Collections.Generic;
using NiceIO;

namespace Unity.IL2CPP.Common.Profiles
{
    public class NetStandard20Profile : NetStandardProfile
    {
        public NetStandard20Profile()
        {
        }

        public override Version Version { get { return new Version(2, 0, 0); } }

        public override IEnumerable<NPath> CompatibilityReferencesForNetStandard2
        {
            get
            {
                yield break;
            }
        }
        public override IEnumerable<NPath> CompatibilityReferencesForNetStandard2TypesMissingFromRuntimeProfile
        {
            get
            {
                yield break;
            }
        }

        public override IEnumerable<NPath> CompatibilityReferencesForNetStandard1
        {
            get
            {
                // Returns every .dll in the netstandard 1 compatibility shim directory for version
                // 2.0.0; the directory is listed again on each access.
                return NetStandardInstall.NetStandard1CompatShimsDirectoryFor(Version).Files("*.dll");
            }
        }

        public override IEnumerable<NPath> CompatibilityReferencesForNetStandard1TypesMissingFromRuntimeProfile
        {
            get
            {
                yield break;
            }
        }

        public override IEnumerable<NPath> CompatibilityReferencesForNetFx
        {
            get
            {
                // Same pattern as above, but uses the framework compatibility shim directory for
                // the same version.
                return NetStandardInstall.FrameworkCompatShimsDirectoryFor(Version).Files("*.dll");
            }
        }
    }
}
