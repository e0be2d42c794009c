/*
 * Reports whether the process runs on Windows or macOS through the runtime's OperatingSystem
 * checks, and names two architectures.
 */
using System;

namespace Unity.IL2CPP.Common
{
    public static class PlatformUtils
    {
        public enum Architecture
        {
            x86,
            x64
        }

        public static bool IsWindows()
        {
            return OperatingSystem.IsWindows();
        }

        public static bool IsOSX()
        {
            return OperatingSystem.IsMacOS();
        }
    }
}
