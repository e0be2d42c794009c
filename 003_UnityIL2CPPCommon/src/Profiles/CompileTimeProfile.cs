/*
 * Supplies a profile's compile-time settings: the compiler arguments, the managed defines and the
 * assemblies to reference. All reference paths are resolved under the inherited ProfilePath and
 * FacadesPath. Each list is built lazily, so every enumeration rebuilds the paths, and the
 * globbing members rescan their directory each time. Subclasses override members to narrow or
 * replace these defaults.
 */
using System.Collections.Generic;
using System.Linq;
using NiceIO;

namespace Unity.IL2CPP.Common.Profiles
{
    public abstract class CompileTimeProfile : ProfileBase
    {
        public abstract IEnumerable<string> AdditionalManagedDefines { get; }

        public virtual IEnumerable<string> AdditionalMonoCSharpCompilerArguments
        {
	        get
	        {
		        yield return "-sdk:4.6";
		        yield return "-langversion:6";
	        }
        }

        public virtual bool SupportsFSharp => true;
        public virtual bool SupportsWindowsRuntime => true;

        public virtual IEnumerable<NPath> DefaultReferences
        {
	        get
	        {
		        yield return ProfilePath.Combine("mscorlib.dll");
		        yield return ProfilePath.Combine("System.dll");
		        yield return ProfilePath.Combine("System.Core.dll");
		        yield return ProfilePath.Combine("System.Xml.dll");
	        }
        }

        public virtual IEnumerable<NPath> AllReferences
        {
            // Globs every .dll in ProfilePath and keeps mscorlib plus any name starting with
            // System. For example, System.Xml.dll is kept but Mono.Posix.dll is not. The test
            // compares the file name without its extension, case-sensitively.
            get { return ProfilePath.Files("*.dll").Where(f => f.FileNameWithoutExtension == "mscorlib" || f.FileNameWithoutExtension.StartsWith("System")); }
        }

        public virtual IEnumerable<NPath> CompatibilityReferencesForNetStandard2
        {
	        get
	        {
		        yield return FacadesPath.Combine("netstandard.dll");
	        }
        }

        public virtual IEnumerable<NPath> CompatibilityReferencesForNetStandard2TypesMissingFromRuntimeProfile
        {
	        get
	        {
				yield return FacadesPath.Combine("System.Threading.Overlapped.dll");
				yield return FacadesPath.Combine("System.Security.SecureString.dll");
				yield return FacadesPath.Combine("System.Runtime.Serialization.Primitives.dll");
			}
        }

        /// <summary>
        /// Unlike the fixed lists, this returns whatever .dll files are in the facades directory
        /// when it is enumerated.
        /// </summary>
        public virtual IEnumerable<NPath> CompatibilityReferencesForNetStandard1 => FacadesPath.Files("*.dll");

        public virtual IEnumerable<NPath> CompatibilityReferencesForNetStandard1TypesMissingFromRuntimeProfile
        {
	        get
	        {
				yield return FacadesPath.Combine("System.Security.Cryptography.Algorithms.dll");
				yield return FacadesPath.Combine("System.Runtime.InteropServices.RuntimeInformation.dll");
	        }
        }

        public virtual IEnumerable<NPath> CompatibilityReferencesForNetFx
        {
	        get
	        {
		        // The yield break gives an empty sequence rather than null, so callers can
		        // enumerate it without a null check.
		        yield break;
	        }
        }
    }
}
