/*
 * Defaults shared by the older Mono profiles: they target the 2.0 SDK with C# 4, define NET20, and
 * turn off F#, Windows Runtime and facade assemblies.
 */
using System.Collections.Generic;
using NiceIO;

namespace Unity.IL2CPP.Common.Profiles
{
	public abstract class LegacyMonoProfile : RuntimeProfile
	{
		public override bool IsProfileForNewMono => false;

		public override bool SupportsFSharp => false;
		public override bool SupportsWindowsRuntime => false;

		public override bool HasFacadesPath => false;
		/// <summary>
		/// HasFacadesPath is false, so callers must check it first. Reading FacadesPath throws
		/// NotSupportedException.
		/// </summary>
		public override NPath FacadesPath { get { throw new System.NotSupportedException(); } }

		public override IEnumerable<string> AdditionalMonoCSharpCompilerArguments
		{
			get
			{
				yield return "-sdk:2";
				yield return "-langversion:4";
			}
		}

		public override IEnumerable<string> AdditionalManagedDefines
		{
			get
			{
				yield return "NET20";
			}
		}

		/// <summary>
		/// These are not iterators, so they throw as soon as the property is read, not on
		/// enumeration. CompatibilityReferencesForNetFx stays the empty base list.
		/// </summary>
		public override IEnumerable<NPath> CompatibilityReferencesForNetStandard2 { get { throw new System.NotSupportedException(); } }
		public override IEnumerable<NPath> CompatibilityReferencesForNetStandard2TypesMissingFromRuntimeProfile { get { throw new System.NotSupportedException(); } }
		public override IEnumerable<NPath> CompatibilityReferencesForNetStandard1 { get { throw new System.NotSupportedException(); } }
	}
}
