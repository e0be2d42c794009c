/*
 * Base for the netstandard compile-time profiles, all keyed off an abstract Version: the name, the
 * availability check and the reference assemblies derive from it. These profiles have no profile
 * or facades path, so ProfilePath throws and Profile.GenerateMonoPathValue contributes nothing for
 * them.
 */
using System;
using System.Collections.Generic;
using NiceIO;

namespace Unity.IL2CPP.Common.Profiles
{
    public abstract class NetStandardProfile : CompileTimeProfile
    {
        public abstract Version Version { get; }

        protected NetStandardProfile()
        {
        }

        public override bool HasProfilePath
        {
            get
            {
                return false;
            }
        }

        public override bool HasFacadesPath
        {
            get
            {
                return false;
            }
        }

        public override NPath ProfilePath
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public override IEnumerable<string> AdditionalManagedDefines
        {
            get
            {
                yield break;
            }
        }

        public override string Name
        {
            get
            {
                // For Version 1.6 this gives "netstandard1.6"; build and revision are dropped, so
                // version 2.0.0 gives "netstandard2.0".
                return $"netstandard{VersionMajorMinorOnly}";
            }
        }

        public override bool Available
        {
            // The profile counts as available only when its reference assemblies directory exists
            // on disk.
            get { return NetStandardInstall.ReferenceAssembliesDirectoryFor(Version).Exists(); }
        }

        public override IEnumerable<NPath> DefaultReferences
        {
            get
            {
                return NetStandardInstall.ReferenceAssembliesDirectoryFor(Version).Files("*.dll");
            }
        }

        public override IEnumerable<NPath> AllReferences
        {
            // No assemblies are added beyond the defaults.
            get { return DefaultReferences; }
        }

        public string VersionMajorMinorOnly
        {
            get
            {
                return $"{Version.Major}.{Version.Minor}";
            }
        }
    }
}
