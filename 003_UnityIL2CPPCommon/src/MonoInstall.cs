namespace Unity.IL2CPP.Common
{
    /// <summary>
    /// The Mono installs that profiles come from: "Mono" (2.6) and "MonoBleedingEdge".
    /// </summary>
    public static class MonoInstall
    {
        public static MonoInstallationBase TwoSix
        {
            get { return new MonoInstallationOld(); }
        }

        public static MonoInstallationBase BleedingEdge
        {
            get { return new MonoInstallationNew(); }
        }

        /// <summary>
        /// The platform's separator between the folders of a path list.
        /// </summary>
        public static string MonoPathSeparator
        {
            get { return System.IO.Path.PathSeparator.ToString(); }
        }
    }
}
