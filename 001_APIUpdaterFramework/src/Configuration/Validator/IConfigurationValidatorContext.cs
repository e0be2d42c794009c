using System.Collections.Generic;
using Mono.Cecil;

namespace APIUpdater.Framework.Configuration.Validator
{
	/// <summary>
	/// What the validators look types up in: the API assemblies and the rule set's type
	/// replacements.
	/// </summary>
	public interface IConfigurationValidatorContext
	{
		/// <summary>
		/// The type definition the spec names, or null.
		/// </summary>
		TypeDefinition ResolveTypeSpec(TypeReferenceSpec type);

		UpdateConfigurationExemption WhiteList { get; }

		/// <summary>
		/// The type as it reads once the type replacements are applied.
		/// </summary>
		TypeReference TypeFor(TypeReference type);

		/// <summary>
		/// The target of the type replacement whose source matches, or null.
		/// </summary>
		TypeReferenceSpec FindTypeReplacementFor(TypeReferenceSpec type);
	}

	/// <summary>
	/// Checks a rule set and gives one message per problem found.
	/// </summary>
	public interface IUpdateValidator
	{
		IEnumerable<string> Validate(IConfigurationProvider config);
	}
}
