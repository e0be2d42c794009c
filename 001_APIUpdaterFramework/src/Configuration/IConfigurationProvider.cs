using System.Collections.Generic;

namespace APIUpdater.Framework.Configuration
{
	/// <summary>
	/// A rule set, each kind of step in its own list; Target narrows the lists to one updater.
	/// </summary>
	public interface IConfigurationProvider
	{
		APIUpdaterType Target { get; set; }
		IEnumerable<PropertyGetReplacementConfig> PropertiesToReplace { get; }
		IEnumerable<StringBasedMethodReplacerConfig> StringBasedMethodsToReplace { get; }
		IEnumerable<TypeReferenceUpdateConfig> TypesToReplace { get; }
		IEnumerable<MemberReferenceReplacementConfig> MemberReferencesToReplace { get; }
		IEnumerable<MethodRetargetConfig> MethodRetargets { get; }
		IEnumerable<MemberReferenceRemoverConfig> MemberReferencesToRemove { get; }
		IEnumerable<ImplicitlyConvertibleMemberTypeChangeConfig> ImplicitlyConvertibleMemberTypesToChange { get; }
		IEnumerable<MethodSignatureChangeConfig> MethodSignatureChanges { get; }
		IEnumerable<MoveToNamespaceConfig> MoveToNamespace { get; }
		IEnumerable<IUpdateStepConfig> All { get; }
	}

	/// <summary>
	/// Builds a rule set.
	/// </summary>
	public interface IConfigurationFactory
	{
		IConfigurationProvider Configuration { get; }
	}
}
