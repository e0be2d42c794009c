/*
 * Locates a named Mono installation and builds paths inside it. The constructor probes once
 * through TryGetInstallRoot and fixes the root, distribution and embedded-runtime directories. The
 * two layouts differ: a builds layout nests the distribution under monodistribution and the
 * runtimes under embedruntimes, while a sibling vendor directory holds the distribution directly.
 * Getters based on Root or Distribution throw InvalidOperationException when no install was found,
 * so callers can check Available first. Subclasses supply only the install name.
 */
using NiceIO;
using System;
using Unity.IL2CPP.Common.Profiles;

namespace Unity.IL2CPP.Common
{
    public class MonoInstallationBase
    {
        private readonly NPath _installRoot;
        private readonly NPath _distribution;
        private readonly NPath _embedruntimes;
        private readonly string _installName;

        // We are moving toward a new Mono install layout; this boolean allows us to switch until the entire
        // pipeline is established and we remove old Mono
        private readonly bool _isBuildsZip = true;

        protected MonoInstallationBase(string installName)
        {
            _installName = installName;
            // When the probe fails, all three path fields stay null, which is the state Available
            // checks.
            if (TryGetInstallRoot(installName, out _installRoot, out _isBuildsZip))
            {
                _distribution = _isBuildsZip ? _installRoot.Combine("monodistribution") : _installRoot;
                // Example: a vendor root X gives runtimes at X/EmbedRuntime, and a builds root
                // gives X/embedruntimes, with a per-platform subfolder added later.
                _embedruntimes = _isBuildsZip ? _installRoot.Combine("embedruntimes") : _installRoot.Combine("EmbedRuntime");
            }
        }

        public bool Available { get { return _installRoot != null && _distribution != null && _embedruntimes != null; } }

        public NPath Root
        {
            get
            {
                ThrowIfMonoInstallIsNotFound();
                return _installRoot;
            }
        }

        public NPath Distribution
        {
            get
            {
                ThrowIfMonoInstallIsNotFound();
                return _distribution;
            }
        }

        /// <summary>
        /// On Windows these resolve to .bat wrappers, for example bin/cli.bat under the
        /// distribution.
        /// </summary>
        public NPath Cli { get { return MonoExecutable("bin/cli"); } }
        public NPath Mcs { get { return MonoExecutable("bin/mcs"); } }
        public NPath Ilasm { get { return MonoExecutable("bin/ilasm"); } }

        public NPath LibDirectory { get { return Distribution.Combine("lib"); } }
        public NPath EtcDirectory { get { return Distribution.Combine("etc"); } }
        public NPath BinDirectory { get { return Distribution.Combine("bin"); } }

        public NPath RootProfileDirectory { get { return Distribution.Combine("lib", "mono"); } }


        /// <summary>
        /// Ignores this installation and returns the profile's own path.
        /// </summary>
        public NPath ProfilePath(ProfileBase profile)
        {
            return profile.ProfilePath;
        }

        /// <summary>
        /// Windows with the 64-bit flag picks bin-x64/mono.exe. macOS picks bin/mono whatever the
        /// flag. Every other case, including Windows without the flag, falls back to the cli
        /// wrapper.
        /// </summary>
        public NPath ExecutableForArch(bool use64BitMono)
        {
            if (PlatformUtils.IsWindows() && use64BitMono)
                return Distribution.Combine("bin-x64", "mono.exe");
            if (PlatformUtils.IsOSX())
                return Distribution.Combine("bin", "mono");
            else
                return Cli;
        }

        public NPath EmbedRuntimesDirectoryFor(PlatformUtils.Architecture arch)
        {
            ThrowIfMonoInstallIsNotFound();
            // The vendor layout has no per-platform subfolders, so the architecture is ignored
            // there.
            if (!_isBuildsZip)
                return _embedruntimes;
            // Any architecture other than x64 maps to win32.
            if (PlatformUtils.IsWindows())
                return _embedruntimes.Combine(arch == PlatformUtils.Architecture.x64 ? "win64" : "win32");
            if (PlatformUtils.IsOSX())
                return _embedruntimes.Combine("osx");
            else
                throw new System.NotImplementedException("We need to implement the location of the Mono dynamic library on Linux.");
        }

        /// <summary>
        /// Returns false only when there is no dependency install, no sibling directory named after
        /// the install and no source checkout. isBuildsZip becomes false only for the sibling
        /// directory.
        /// </summary>
        private static bool TryGetInstallRoot(string installName, out NPath installRoot, out bool isBuildsZip)
        {
            installRoot = null;
            isBuildsZip = true;

            // Are we in the player build?
            if (Il2CppDependencies.Available && !UnitySourceCode.Available)
            {
                installRoot = Il2CppDependencies.MonoInstall(installName);
            }
            else
            {
                // The sibling of the IL2CPP root is probed before the source checkout, so it takes
                // precedence when both exist.
                var vendorRoot = CommonPaths.Il2CppRoot.Parent.Combine(installName);
                if (vendorRoot.DirectoryExists())
                {
                    installRoot = vendorRoot;
                    isBuildsZip = false;
                }
                // Are we in a buildable checkout?
                else if (UnitySourceCode.Available)
                {
                    installRoot = UnitySourceCode.Paths.UnityRoot.Combine("External/" + installName + "/builds");
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        private NPath MonoExecutable(string program)
        {
            return Distribution.Combine(program + (PlatformUtils.IsWindows() ? ".bat" : ""));
        }

        private void ThrowIfMonoInstallIsNotFound()
        {
            if (!Available)
                throw new InvalidOperationException("Unable to find mono install at: " + CommonPaths.Il2CppRoot.Parent.Combine(_installName));
        }
    }

    public class MonoInstallationNew : MonoInstallationBase
    {
        /// <summary>
        /// MonoBleedingEdge is probed here. The include and source getters go through Root, so they
        /// throw if it was not found.
        /// </summary>
        public MonoInstallationNew() : base("MonoBleedingEdge") { }

        public NPath IncludeDirectory
        {
            get
            {
                return Root.Combine("include");
            }
        }

        public NPath SourceDirectory
        {
            get
            {
                return Root.Combine("source");
            }
        }
    }

    public class MonoInstallationOld : MonoInstallationBase
    {
        public MonoInstallationOld() : base("Mono") { }
    }
}
