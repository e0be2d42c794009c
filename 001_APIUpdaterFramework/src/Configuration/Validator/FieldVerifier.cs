/*
 * Plugs fields into the shared member verification: only public fields that are not
 * compiler-controlled or special-named take part, and a field's declared type is its element type
 * for type-mismatch checks. Equality between source and target fields goes to a FieldComparer
 * built over the base class's type-replacement resolver.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using APIUpdater.Framework.Util;
using Mono.Cecil;
using Mono.Cecil.Rocks;

namespace APIUpdater.Framework.Configuration.Validator
{
	/// <summary>
	/// Verifier used to check constraints in fields.
	/// </summary>
	internal class FieldVerifier : MemberVerifierBase<FieldDefinition>
	{
		internal FieldVerifier(IConfigurationValidatorContext context) : base(context)
		{
		}

		public override TypeReference ElementTypeOf(FieldDefinition obj)
		{
			return obj.FieldType;
		}

		public override IEnumerable<FieldDefinition> RelevantMembersFor(TypeDefinition type)
		{
			return type.Fields.Where(f => f.IsPublic && !f.IsCompilerControlled && !f.IsSpecialName && !f.IsRuntimeSpecialName);
		}

		protected override MemberReferenceSpec ReferenceSpecFor(FieldDefinition element)
		{
			return element.AsReferenceSpec();
		}

		protected override MemberDefinitionComparerBase<FieldDefinition> ComparerFor(Func<TypeReference, TypeReferenceSpec> replacementResolver)
		{
			return new FieldComparer(replacementResolver);
		}

	}
}
