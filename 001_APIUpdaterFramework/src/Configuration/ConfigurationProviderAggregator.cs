/*
 * Presents two configuration providers as one: each list property yields every item of the first
 * provider followed by those of the second. Concat is lazy, so each read reflects the providers'
 * current contents rather than a snapshot taken at construction. Target is read from the first
 * provider but written to both, keeping them in step.
 */
using System.Collections.Generic;
using System.Linq;

namespace APIUpdater.Framework.Configuration
{
    public class ConfigurationProviderAggregator : IConfigurationProvider
    {
        private readonly IConfigurationProvider first;
        private readonly IConfigurationProvider second;

        public ConfigurationProviderAggregator(IConfigurationProvider first, IConfigurationProvider second)
        {
            this.first = first;
            this.second = second;
        }

        /// <summary>
        /// Wraps the extra step configs in their own ConfigurationProvider so they act as the
        /// second provider.
        /// </summary>
        public ConfigurationProviderAggregator(IConfigurationProvider first, params IUpdateStepConfig[] extraConfigs)
        {
            this.first = first;
            this.second = new ConfigurationProvider(extraConfigs);
        }

        public IEnumerable<PropertyGetReplacementConfig> PropertiesToReplace
        {
            get { return first.PropertiesToReplace.Concat(second.PropertiesToReplace); }
        }

        public IEnumerable<StringBasedMethodReplacerConfig> StringBasedMethodsToReplace
        {
            get { return first.StringBasedMethodsToReplace.Concat(second.StringBasedMethodsToReplace);}
        }

        public IEnumerable<TypeReferenceUpdateConfig> TypesToReplace
        {
            // Type replacements from both providers end up in one sequence, so a source matched in
            // each makes the SingleOrDefault in UpdatedSourceTypeReference throw.
            get { return first.TypesToReplace.Concat(second.TypesToReplace); }
        }

        public IEnumerable<MemberReferenceReplacementConfig> MemberReferencesToReplace
        {
            get { return first.MemberReferencesToReplace.Concat(second.MemberReferencesToReplace); }
        }

        public IEnumerable<MethodRetargetConfig> MethodRetargets
        {
            get { return first.MethodRetargets.Concat(second.MethodRetargets); }
        }

        public IEnumerable<MemberReferenceRemoverConfig> MemberReferencesToRemove
        {
            get { return first.MemberReferencesToRemove.Concat(second.MemberReferencesToRemove); }
        }

        public IEnumerable<ImplicitlyConvertibleMemberTypeChangeConfig> ImplicitlyConvertibleMemberTypesToChange
        {
            get { return first.ImplicitlyConvertibleMemberTypesToChange.Concat(second.ImplicitlyConvertibleMemberTypesToChange); }
        }

        public IEnumerable<MethodSignatureChangeConfig> MethodSignatureChanges
        {
            get { return first.MethodSignatureChanges.Concat(second.MethodSignatureChanges); }
        }

        public IEnumerable<MoveToNamespaceConfig> MoveToNamespace
        {
            get { return first.MoveToNamespace.Concat(second.MoveToNamespace); }
        }

        public IEnumerable<IUpdateStepConfig> All
        {
            get { return first.All.Concat(second.All); }
        }

        public APIUpdaterType Target
        {
            // Only first is consulted; the setter below keeps second matching, but a Target set on
            // either provider directly is not mirrored.
            get { return first.Target; }
            set { first.Target = value; second.Target = value; }
        }
    }
}
