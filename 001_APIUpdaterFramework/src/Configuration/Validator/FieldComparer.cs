using System;
using Mono.Cecil;

namespace APIUpdater.Framework.Configuration.Validator
{
	/// <summary>
	/// Pairs fields by name and mapped field type.
	/// </summary>
	internal class FieldComparer : MemberDefinitionComparerBase<FieldDefinition>
	{
		public FieldComparer(Func<TypeReference, TypeReferenceSpec> replacementResolver) : base(replacementResolver)
		{
		}

		public override TypeReference ElementTypeOf(FieldDefinition member)
		{
			return member.FieldType;
		}
	}
}
