/*
 * Adds method-specific rules to the base comparer's name and return-type check. Both methods must
 * be generic or both not, and parameter counts must agree. Each source parameter type, mapped
 * through the replacement resolver, must match the target's unmapped type. A source default must
 * have a target default, and the method attribute flags must be identical.
 */
using System;
using Mono.Cecil;
using Mono.Cecil.Rocks;
using APIUpdater.Framework.Util;

namespace APIUpdater.Framework.Configuration.Validator
{
	internal class MethodComparer : MemberDefinitionComparerBase<MethodDefinition>
	{
		public MethodComparer(Func<TypeReference, TypeReferenceSpec> replacementResolver) : base(replacementResolver)
		{
		}


		public override TypeReference ElementTypeOf(MethodDefinition member)
		{
			return member.ReturnType;
		}


		protected override bool SpecificValidation(MethodDefinition target, MethodDefinition source)
		{
			if (source.HasGenericParameters != target.HasGenericParameters)
				return false;

			if (target.Parameters.Count != source.Parameters.Count)
				return false;

			for (var i = 0; i < source.Parameters.Count; i++)
			{
				var sourceType = this.ResolveMappedTypeName(source.Parameters[i].ParameterType);

				if (sourceType.Matches(target.Parameters[i].ParameterType.AsReferenceSpec()) == false)
					return false;

				if (source.Parameters[i].HasDefault && !target.Parameters[i].HasDefault)
					return false;
			}
			return target.Attributes == source.Attributes;
		}
	}
}
