/*
 * Helper extensions over the update configuration specs: predicates that can be asked about a
 * replacement, and builders that derive new specs or Mono.Cecil TypeReferences from existing ones.
 * UpdatedSourceTypeReference links member replacements to type replacements, so a member's source
 * type is seen under its replaced name.
 */
using System;
using System.Linq;
using Mono.Cecil;

namespace APIUpdater.Framework.Configuration
{
    public static class ConfigExtensions
    {
        public static bool HasSameParameterListAsOriginal(this MemberReferenceSpec member)
        {
            if (!member.IsMethod)
                return false;
            // True only for a method spec whose parameter list is a single wildcard entry.
            return member.ParameterTypes.Count() == 1 && MemberReferenceSpec.IsWildcard(member.ParameterTypes.ElementAt(0));
        }

        public static bool IsNamespaceInScope(this MemberReferenceReplacementConfig replacement, System.Collections.Generic.ISet<string> importedNamespaces)
        {
            // A blank target namespace counts as in scope, as does one listed in
            // importedNamespaces.
            return String.IsNullOrWhiteSpace(replacement.Target.DeclaringType.Namespace) ||
                   importedNamespaces.Contains(replacement.Target.DeclaringType.Namespace);
        }

        public static bool IsSimpleNameReplacement(this MemberReferenceReplacementConfig replacement)
        {
            return String.IsNullOrWhiteSpace(replacement.Target.DeclaringType.EntityName);
        }

        public static string ResolveNamespace(this TypeReferenceSpec memberReference, string alternativeNamespace)
        {
            return memberReference.Namespace ?? alternativeNamespace;
        }

        public static TypeReferenceSpec UpdatedSourceTypeReference(this MemberReferenceReplacementConfig self, IConfigurationProvider config)
        {
            // SingleOrDefault throws if more than one type replacement matches the source
            // declaring type; with none, the source declaring type is returned unchanged.
            var typeRefToBeReplaced = config.TypesToReplace.SingleOrDefault(tr => tr.Source.Matches(self.Source.DeclaringType));
            return typeRefToBeReplaced != null ? typeRefToBeReplaced.Target : self.Source.DeclaringType;
        }

        public static TypeReference AsTypeReference(this TypeReferenceSpec typeSpec, ModuleDefinition module, IMetadataScope scope)
        {
            // Nested types get a null namespace and carry their enclosing type on the recursively
            // built declaring type instead.
            if (typeSpec.HasDeclaringType)
                return new TypeReference(null, typeSpec.EntityName, module, scope) { DeclaringType = typeSpec.DeclaringType.AsTypeReference(module, scope) };
            return new TypeReference(typeSpec.Namespace, typeSpec.EntityName, module, scope);
        }

        public static TypeReferenceSpec MakeArray(this TypeReferenceSpec self)
        {
            var arrType = new TypeReferenceSpec(self);
            arrType.IsArray = true;
            return arrType;
        }

        public static MemberReferenceSpec IgnoringQualification(this MemberReferenceSpec self)
        {
            var result = new MemberReferenceSpec(self);
            result.DeclaringType = TypeReferenceSpec.Wildcard;
            return result;
        }
    }
}
