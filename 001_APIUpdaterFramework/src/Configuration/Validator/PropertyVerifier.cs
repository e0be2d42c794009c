/*
 * Supplies the property-specific pieces of member verification. A property counts when an accessor
 * is public, and pairs are judged by PropertyComparer. A mismatch is explained by checking the
 * getter first, then the setter, before falling back to the base description. Only accessors the
 * expected property has are checked, so an extra accessor on the actual property yields no
 * message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mono.Cecil;
using APIUpdater.Framework.Util;

namespace APIUpdater.Framework.Configuration.Validator
{
	class PropertyVerifier : MemberVerifierBase<PropertyDefinition>
	{
        internal PropertyVerifier(IConfigurationValidatorContext context) : base(context)
        {
        }

        protected override MemberDefinitionComparerBase<PropertyDefinition> ComparerFor(Func<TypeReference, TypeReferenceSpec> replacementResolver)
        {
            return new PropertyComparer(replacementResolver);
        }

        public override string MismatchDescriptionFor(PropertyDefinition expected, PropertyDefinition actual)
        {
            // The ?? chain stops at the first non-null reason: a getter problem hides any setter
            // problem, and the base text is used only when both accessors agree.
            var mismatchReason = VerifyAccessor(expected, actual, p => p.GetMethod) ??
                                 VerifyAccessor(expected, actual, p => p.SetMethod) ??
                                 base.MismatchDescriptionFor(expected, actual);
            return mismatchReason;
        }

        public override TypeReference ElementTypeOf(PropertyDefinition obj)
        {
            return obj.PropertyType;
        }

        public override IEnumerable<PropertyDefinition> RelevantMembersFor(TypeDefinition type)
        {
            // A property is relevant when at least one of its accessors is public. Special-name
            // properties are skipped.
            return type.Properties.Where(p => (IsPublic(p.GetMethod) || IsPublic(p.SetMethod)) &&
                                              !p.IsSpecialName && !p.IsRuntimeSpecialName);
        }

        protected override MemberReferenceSpec ReferenceSpecFor(PropertyDefinition element)
        {
            return element.AsReferenceSpec();
        }

        private bool IsPublic(MethodDefinition method)
        {
            // A null accessor counts as not public, so a property with a private getter and no
            // setter is skipped.
            return method != null && method.IsPublic;
        }

        private string VerifyAccessor(
            PropertyDefinition expected, PropertyDefinition actual,
            Func<PropertyDefinition, MethodDefinition> accessorResolver)
        {
            var expectedAccessor = accessorResolver(expected);
            var actualAccessor = accessorResolver(actual);

            // With no expected accessor there is nothing to require; a getter-only source never
            // demands a setter.
            if (expectedAccessor == null)
                return null;
            if (actualAccessor == null)
                return string.Format("[PROPERTY ACCESSOR MISMATCH] {0}.{1} (missing {2})", actual.DeclaringType.FullName,
                    actual.Name, (expectedAccessor.IsGetter ? "GETTER" : "SETTER"));
            // Attributes are compared as a whole flag set, so any differing method flag, not just
            // access, is reported with both flag sets printed.
            if (expectedAccessor.Attributes != actualAccessor.Attributes)
            {
                return string.Format("[PROPERTY ATTRIBUTES MISMATCH] {0} (expected '{1}', got '{2}')",
                    actual.ToString(),
                    expectedAccessor.Attributes,
                    actualAccessor.Attributes);
            }

            return null;
        }
    }
}
