/*
 * Registry and helpers for profiles. A lookup by name scans this assembly by reflection on first
 * use, creates one instance of each concrete ProfileBase subclass, and files it under its
 * lower-cased Name in the runtime dictionary, the compile-time dictionary, or both. Later lookups
 * by name reuse those instances, and names match regardless of case. A lookup by type instead
 * creates a fresh instance on each call. Extension methods find assemblies in a profile's search
 * directories and build a MONO_PATH string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NiceIO;
using Unity.IL2CPP.Portability;

namespace Unity.IL2CPP.Common.Profiles
{
    public static class Profile
    {
        /// <summary>
        /// Shared instances; these are separate objects from the ones the lookups by name create
        /// during caching.
        /// </summary>
        public static readonly RuntimeProfile LegacyUnity = new LegacyUnityProfile();
        public static readonly RuntimeProfile Net20 = new Net20Profile();
        public static readonly RuntimeProfile Net45 = new Net45Profile();
        public static readonly RuntimeProfile UnityJit = new UnityJitProfile();
        public static readonly RuntimeProfile UnityAot = new UnityAotProfile();
        public static readonly NetStandardProfile Netstandard20 = new NetStandard20Profile();
        public static readonly NetStandardProfile Netstandard10 = new NetStandard10Profile();
        public static readonly NetStandardProfile Netstandard11 = new NetStandard11Profile();
        public static readonly NetStandardProfile Netstandard12 = new NetStandard12Profile();
        public static readonly NetStandardProfile Netstandard13 = new NetStandard13Profile();
        public static readonly NetStandardProfile Netstandard14 = new NetStandard14Profile();
        public static readonly NetStandardProfile Netstandard15 = new NetStandard15Profile();
        public static readonly NetStandardProfile Netstandard16 = new NetStandard16Profile();

        /// <summary>
        /// Both stay null until the first lookup by name and are filled together; only the runtime
        /// dictionary is checked to decide whether caching has already run.
        /// </summary>
        private static Dictionary<string, RuntimeProfile> _allRuntimeProfiles;
        private static Dictionary<string, CompileTimeProfile> _allCompileTimeProfiles;

        public static ProfileBase GetProfile(Type profileType)
        {
            return GetProfile<ProfileBase>(profileType);
        }

        /// <summary>
        /// Calls the type's parameterless constructor, so every call yields a new object; a type
        /// that is not a T fails on the cast with InvalidCastException.
        /// </summary>
        public static T GetProfile<T>(Type profileType) where T : ProfileBase
        {
            return (T)Activator.CreateInstance(profileType);
        }

        public static CompileTimeProfile GetCompileTimeProfile(Type profileType)
        {
            return GetProfile<CompileTimeProfile>(profileType);
        }

        public static CompileTimeProfile GetCompileTimeProfile(string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");

            CacheKnownProfilesIfNeeded();
            CompileTimeProfile result;
            // The input is lower-cased to match the lower-cased keys, so "NetStandard2.0" finds
            // "netstandard2.0"; on a miss, the message lists every known key.
            if (!_allCompileTimeProfiles.TryGetValue(name.ToLower(), out result))
                throw new ArgumentException(string.Format("Unknown compile profile : {0}.  Available profiles were : {1}", name, _allCompileTimeProfiles.Keys.AggregateWithComma()));
            return result;
        }

        public static RuntimeProfile GetRuntimeProfile(Type profileType)
        {
            return GetProfile<RuntimeProfile>(profileType);
        }

        public static RuntimeProfile GetRuntimeProfile(string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");

            CacheKnownProfilesIfNeeded();
            RuntimeProfile result;
            // Same lookup as for compile profiles; the two dictionaries are separate, so a name
            // may resolve in one and not in the other.
            if (!_allRuntimeProfiles.TryGetValue(name.ToLower(), out result))
                throw new ArgumentException(string.Format("Unknown runtime profile : {0}.  Available profiles were : {1}", name, _allRuntimeProfiles.Keys.AggregateWithComma()));
            return result;
        }

        public static NPath FindAssemblyInSearchDirectories(this ProfileBase profile, string fileName)
        {
            // Search directories are tried in order, so the first one holding the file wins; the
            // result is null when none holds it.
            foreach (var searchDirectory in profile.SearchDirectories)
            {
                var candidate = searchDirectory.Combine(fileName);
                if (candidate.FileExists())
                    return candidate;
            }

            return null;
        }

        /// <summary>
        /// Joins the profile path and the facades path, whichever exist, with the Mono path
        /// separator; with includeExisting it appends the current MONO_PATH after them. For
        /// example, generated "A" and existing "B" with separator ":" yield "A:B", and if either
        /// part is empty the other is returned alone.
        /// </summary>
        public static string GenerateMonoPathValue(this ProfileBase profile, bool includeExisting = false)
        {
            var separator = MonoInstall.MonoPathSeparator;
            var items = new List<string>();
            if (profile.HasProfilePath)
                items.Add(profile.ProfilePath.ToString());
            if (profile.HasFacadesPath)
                items.Add(profile.FacadesPath.ToString());
            var generatedMonoPath = items.AggregateWith(separator);

            if (!includeExisting)
                return generatedMonoPath;

            // Read on every call, so changes to the environment variable are picked up.
            var currentMonoPath = Environment.GetEnvironmentVariable("MONO_PATH");
            if (string.IsNullOrEmpty(currentMonoPath))
                return generatedMonoPath;

            if (string.IsNullOrEmpty(generatedMonoPath))
                return currentMonoPath;

            return string.Format("{0}{1}{2}", generatedMonoPath, separator, currentMonoPath);
        }

        public static string FileNameFriendlyName(this ProfileBase profile)
        {
            // Drops the dots, so "netstandard2.0" becomes "netstandard20".
            return profile.Name.Replace(".", "");
        }

        private static void CacheKnownProfilesIfNeeded()
        {
            if (_allRuntimeProfiles != null)
                return;

            IEnumerable<Type> allTypes;
            try
            {
                allTypes = typeof(Profile).GetAssemblyPortable().GetTypesPortable();
            }
            catch (System.Reflection.ReflectionTypeLoadException exception)
            {
                //In the case there are a lot of profiles compiled in, one per net45 framework, type loading fails.
                //This is caused by .net 4.7 trying matching assemblies based on who eventually loaded a type, see case 965738 and the repro in that case for more
                // info. For this to start happening there where more assemblies built... While this error handling could be more specific/general, I don't want to start
                // loading .net3 code into our process. Thus ReflectionTypeLoadException, since that thing would still try to match the correct version of things
                // and the version doesn't exist.
                allTypes = exception.Types;
            }

            _allRuntimeProfiles = new Dictionary<string, RuntimeProfile>();
            _allCompileTimeProfiles = new Dictionary<string, CompileTimeProfile>();

            // When some types fail to load, the exception's array holds null in their place, hence
            // the null filter; only non-abstract ProfileBase subclasses are kept.
            foreach (var t in allTypes.Where(t => t != null && t.IsSubclassOfPortable(typeof(ProfileBase))))
            {
                if (t.IsAbstractPortable())
                {
                    continue;
                }

                // Every concrete profile must have a public parameterless constructor for this to
                // work.
                var profile = (ProfileBase)Activator.CreateInstance(t);

                // Dictionary.Add throws ArgumentException if two profiles of the same kind share a
                // lower-cased name.
                if (profile is RuntimeProfile)
                    _allRuntimeProfiles.Add(profile.Name.ToLower(), (RuntimeProfile)profile);
                if (profile is CompileTimeProfile)
                    _allCompileTimeProfiles.Add(profile.Name.ToLower(), (CompileTimeProfile)profile);
            }
        }
    }
}
