/*
 * Fixes this netstandard profile's version at 1.3, so its Name becomes "netstandard1.3".
 */
using System;

namespace Unity.IL2CPP.Common.Profiles
{
    public class NetStandard13Profile : NetStandard1xProfile
    {
        public NetStandard13Profile()
        {
        }

        public override Version Version { get { return new Version(1, 3); } }
    }
}
