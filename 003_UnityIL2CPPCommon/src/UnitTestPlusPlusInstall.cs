/*
 * Locates the UnitTest++ sources once, when the static Current instance is created, and exposes
 * the result through Path.
 */
using NiceIO;
using System;
using System.IO;

namespace Unity.IL2CPP.Common
{
    public class UnitTestPlusPlusInstall
    {
        readonly NPath _installRoot;

        UnitTestPlusPlusInstall()
        {
            _installRoot = FindInstallRoot();
        }

        public NPath Path
        {
            get { return _installRoot; }
        }

        static NPath FindInstallRoot()
        {
            // The IL2CPP dependencies copy is used only when no Unity source tree is found. When a
            // source tree is available it is used, even if the dependencies are present too.
            if (Il2CppDependencies.Available && !UnitySourceCode.Available)
                return Il2CppDependencies.Root.Combine("UnitTest++");

            if (UnitySourceCode.Available)
                return UnitySourceCode.Paths.UnityRoot.Combine("External/UnitTest++/src");

            // This runs while the static Current field is initialized, so the error surfaces as a
            // TypeInitializationException on first use of the class.
            throw new InvalidOperationException("Unable to find UnitTest++ install.");
        }

        public static UnitTestPlusPlusInstall Current = new UnitTestPlusPlusInstall();
    }
}
