using System;
using Mono.Cecil;

namespace APIUpdater.Framework.Configuration.Validator
{
    /// <summary>
    /// A <see cref="IMemberDefinition"/> <see cref="IEqualityComparer"/> for <see cref="PropertyDefinition"/>s.
    /// </summary>
    /// <seealso cref="MemberDefinitionComparerBase{T}"/>
    public class PropertyComparer : MemberDefinitionComparerBase<PropertyDefinition>
    {
        /// <summary>
        /// Initializes and configures a new instance of <see cref="PropertyComparer"/>.
        /// </summary>
        /// <param name="replacementResolver">Replacement resolver.</param>
        public PropertyComparer(Func<TypeReference, TypeReferenceSpec> replacementResolver)
            : base(replacementResolver)
        {
        }

        /// <summary>
        /// Gets the <see cref="TypeReference"/> of the specified member.
        /// </summary>
        /// <returns>The <see cref="TypeReference"/> of the specified member.</returns>
        /// <param name="member">Member.</param>
        public override TypeReference ElementTypeOf(PropertyDefinition member)
        {
            return member.PropertyType;
        }

        /// <summary>
        /// Performs a specific member validation between two members of type <see cref="PropertyDefinition"/>.
        /// </summary>
        /// <returns><c>true</c>, if validation was successful, <c>false</c> otherwise.</returns>
        /// <param name="target">Target.</param>
        /// <param name="source">Expected.</param>
        protected override bool SpecificValidation(PropertyDefinition target, PropertyDefinition source)
        {
            // A source getter requires a target getter. When the source has no getter, any target
            // is accepted.
            var isValid = source.GetMethod == null || target.GetMethod != null;
            if (isValid && source.SetMethod != null)
                isValid = target.SetMethod != null;
            // The target accessor is known to be non-null here, because the first checks already
            // returned false when it was missing.
            if (isValid && source.GetMethod != null)
                isValid = target.GetMethod.Attributes == source.GetMethod.Attributes;
            if (isValid && source.SetMethod != null)
                isValid = target.SetMethod.Attributes == source.SetMethod.Attributes;

            return isValid;
        }
    }
}
