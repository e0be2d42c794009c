/*
 * Shared base for the netstandard 1.x profiles, whose subclasses only supply a Version. Reading
 * the netstandard 2 or .NET Framework compatibility references throws NotSupportedException, while
 * both netstandard 1 compatibility lists are empty.
 */
using System;
using System.Collections.Generic;
using NiceIO;

namespace Unity.IL2CPP.Common.Profiles
{
    public abstract class NetStandard1xProfile : NetStandardProfile
    {
        protected NetStandard1xProfile()
        {
        }

        /// <summary>
        /// This getter is not an iterator, so the exception is raised as soon as the property is
        /// read, not later when the result is enumerated.
        /// </summary>
        public override IEnumerable<NPath> CompatibilityReferencesForNetStandard2
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public override IEnumerable<NPath> CompatibilityReferencesForNetStandard2TypesMissingFromRuntimeProfile
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public override IEnumerable<NPath> CompatibilityReferencesForNetStandard1
        {
            get
            {
                yield break;
            }
        }

        public override IEnumerable<NPath> CompatibilityReferencesForNetStandard1TypesMissingFromRuntimeProfile
        {
            get
            {
                yield break;
            }
        }

        public override IEnumerable<NPath> CompatibilityReferencesForNetFx
        {
            get
            {
                throw new NotSupportedException();
            }
        }
    }
}
