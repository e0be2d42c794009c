/*
 * Describes runtime library profiles: each concrete profile names itself, places its directory
 * under the Mono install's root profile directory, and supplies managed defines, C++ defines, a
 * linker API level and linker descriptor files. ProfileBase derives the facades path and the
 * search directories from ProfilePath, and treats a profile as available when that directory
 * exists. Equality goes by concrete type alone, so two instances of the same profile class compare
 * equal and hash alike. RuntimeProfile turns on both the profile and facades paths and by default
 * adds no C++ defines or descriptor files.
 */
using System.Collections.Generic;
using NiceIO;
using Unity.IL2CPP.Portability;

namespace Unity.IL2CPP.Common.Profiles
{
	public abstract class ProfileBase
	{
		public abstract string Name { get; }
		public abstract NPath ProfilePath { get; }
		public abstract bool HasProfilePath { get; }
		public abstract bool HasFacadesPath { get; }

		protected ProfileBase()
		{
		}

		public virtual bool IsProfileForNewMono
		{
			get { return true; }
		}

		public virtual NPath FacadesPath
		{
			// For a profile directory P this gives P/Facades, built whether or not HasFacadesPath
			// is true.
			get { return ProfilePath.Combine("Facades"); }
		}

		public virtual MonoInstallationBase MonoInstall
		{
			get { return Unity.IL2CPP.Common.MonoInstall.BleedingEdge; }
		}

		public virtual bool Available
		{
			// Checks the disk each time the getter runs, so the result can change between calls.
			get { return ProfilePath.Exists(); }
		}

		public virtual IEnumerable<NPath> SearchDirectories
		{
			get
			{
				// Profile directory comes first, then facades; yields nothing when both flags are
				// false.
				if (HasProfilePath)
					yield return ProfilePath;

				if (HasFacadesPath)
					yield return FacadesPath;
			}
		}

		public override string ToString()
		{
			return Name;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;
			// Instance data is ignored, which keeps Equals in line with GetHashCode and the ==
			// operator.
			return GetType() == obj.GetType();
		}

		public override int GetHashCode()
		{
			return GetType().GetHashCode();
		}

		public static bool operator ==(ProfileBase left, ProfileBase right)
		{
			// Two nulls compare equal, while a single null compares unequal.
			if (ReferenceEquals(left, null) || ReferenceEquals(right, null))
				return ReferenceEquals(left, right);

			return left.GetType() == right.GetType();
		}

		public static bool operator !=(ProfileBase left, ProfileBase right)
		{
			return !(left == right);
		}

		public virtual IEnumerable<NPath> AdditionalSystemDllDependencies
		{
			get
			{
				yield return ProfilePath.Combine("Mono.Security.dll");
			}
		}

		public virtual IEnumerable<NPath> AdditionalSystemCoreDllDependencies
		{
			get
			{
				yield return ProfilePath.Combine("Mono.Posix.dll");
			}
		}
	}

	public abstract class RuntimeProfile : CompileTimeProfile
	{
		public abstract bool IsAotFriendly { get; }
		public abstract string LinkerApiLevel { get; }

		protected RuntimeProfile()
		{
		}

		public override bool HasProfilePath
		{
			get { return true; }
		}

		public override bool HasFacadesPath
		{
			get { return true; }
		}

		public virtual IEnumerable<string> AdditionalCppDefines
		{
			get
			{
				yield break;
			}
		}

		public virtual IEnumerable<NPath> AdditionalLinkerDescriptorFiles
		{
			get
			{
				yield break;
			}
		}
	}

	public class UnityAotProfile : RuntimeProfile
	{
		public override string Name
		{
			get { return "UnityAot"; }
		}

		public override NPath ProfilePath
		{
			get { return MonoInstall.RootProfileDirectory.Combine("unityaot"); }
		}

		public override IEnumerable<string> AdditionalManagedDefines
		{
			get
			{
				yield return "NET45";
				yield return "UNITY_AOT";
			}
		}

		public override bool IsAotFriendly
		{
			get { return true; }
		}

		public override string LinkerApiLevel
		{
			get { return "NET_4_5"; }
		}

		public override IEnumerable<string> AdditionalCppDefines
		{
			get
			{
				yield return "NET_4_0";
				yield return "UNITY_AOT";
			}
		}

		public override IEnumerable<NPath> AdditionalLinkerDescriptorFiles
		{
			get
			{
				// Takes the files in the LinkerDescriptors directory whose names end in 45.xml.
				return CommonPaths.Il2CppPath("LinkerDescriptors").ToNPath().Files("*45.xml");
			}
		}

		public override IEnumerable<NPath> AdditionalSystemCoreDllDependencies
		{
			get
			{
				// Drops the Mono.Posix.dll dependency that ProfileBase would otherwise add.
				yield break;
			}
		}
	}

	public class UnityJitProfile : RuntimeProfile
	{
		public override string Name
		{
			get { return "UnityJit"; }
		}

		public override NPath ProfilePath
		{
			get { return MonoInstall.RootProfileDirectory.Combine("unityjit"); }
		}

		public override IEnumerable<string> AdditionalManagedDefines
		{
			get
			{
				yield return "NET45";
				yield return "UNITY_JIT";
			}
		}

		/// <summary>
		/// Unlike UnityAotProfile, this profile reports itself as not AOT friendly.
		/// </summary>
		public override bool IsAotFriendly
		{
			get { return false; }
		}

		public override string LinkerApiLevel
		{
			get { return "NET_4_5"; }
		}

		public override IEnumerable<string> AdditionalCppDefines
		{
			get
			{
				yield return "NET_4_0";
				yield return "UNITY_JIT";
			}
		}

		public override IEnumerable<NPath> AdditionalLinkerDescriptorFiles
		{
			get
			{
				return CommonPaths.Il2CppPath("LinkerDescriptors").ToNPath().Files("*45.xml");
			}
		}
	}
}
