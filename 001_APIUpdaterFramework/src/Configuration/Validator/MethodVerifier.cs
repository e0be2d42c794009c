/*
 * Supplies the method-specific pieces of member verification: which methods of a type are
 * compared, how each becomes a reference spec, which comparer judges a pair, and how a missing
 * method is described. Property getters and setters are left out, so only ordinary methods,
 * constructors included, are checked here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mono.Cecil;
using APIUpdater.Framework.Util;

namespace APIUpdater.Framework.Configuration.Validator
{
	internal class MethodVerifier : MemberVerifierBase<MethodDefinition>
	{
        public MethodVerifier(IConfigurationValidatorContext context) : base(context)
        {
        }

        public override TypeReference ElementTypeOf(MethodDefinition obj)
        {
            // The return type is what the caller maps through the context's type lookup before
            // passing it back as updatedElementType to describe a missing method.
            return obj.ReturnType;
        }

        public override IEnumerable<MethodDefinition> RelevantMembersFor(TypeDefinition type)
        {
            return
                from m in type.Methods
                where !m.IsGetter && !m.IsSetter
                select m;
        }

        protected override MemberReferenceSpec ReferenceSpecFor(MethodDefinition element)
        {
            return element.AsReferenceSpec();
        }

        protected override MemberDefinitionComparerBase<MethodDefinition> ComparerFor(
            Func<TypeReference, TypeReferenceSpec> replacementResolver)
        {
            return new MethodComparer(replacementResolver);
        }

        public override string MissingDescriptionFor(TypeDefinition targetType, MethodDefinition sourceMember,
            TypeReference updatedElementType)
        {
            // The clone, not sourceMember, gets targetType as its declaring type, and the clone's
            // parameters are what the printed list is built from.
            var sourceClone = sourceMember.Clone();
            sourceClone.DeclaringType = targetType;
            // Example: a generic method Foo<T>(string s, int n = 5) with an updated return type of
            // int reads '[MISSING MEMBER] System.Int32
            // Ns.Target::Foo<T>(System.String,System.Int32 = 5)'.
            var signature = updatedElementType.FullName + " " + targetType.FullName + "::" + sourceClone.Name +
                            GenericParameterListFor(sourceMember);
            return "[MISSING MEMBER] " + signature + ParameterListFor(sourceMember, sourceClone);
        }

        protected override MethodDefinition FindBestReplacementCandidate(TypeDefinition target,
            MemberReferenceSpec member)
        {
            // SingleOrDefault returns null when no target method matches and throws when more than
            // one does.
            return target.Methods.SingleOrDefault(m => m.AsReferenceSpec().Matches(member));
        }

        private static string ParameterListFor(MethodDefinition sourceMember, MethodReference targetMethod)
        {
            var paramString = "(";
            foreach (var param in targetMethod.Parameters)
            {
                paramString += param.ParameterType.FullName + (!param.HasDefault ? "" : " = " + param.Constant);
                // A comma follows each parameter except the one whose index is last in the
                // source's list, so one parameter prints '(T)' and none prints '()'.
                if (param.Index != sourceMember.Parameters.Count - 1)
                    paramString += ",";
            }

            return paramString + ")";
        }

        private string GenericParameterListFor(MethodDefinition method)
        {
            // Only generic parameter names are printed, e.g. '<TKey,TValue>'; constraints are not
            // shown.
            return !method.HasGenericParameters
                ? string.Empty
                : "<" + string.Join(",", method.GenericParameters.Select(gp => gp.Name)) + ">";
        }
    }
}
