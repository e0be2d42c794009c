/*
 * Sorts a flat list of update-step configs into one collection per config kind, and can later
 * narrow those collections to one updater target. The constructor places entries by exact runtime
 * type, so each entry lands in at most one typed collection, while All keeps every entry as given.
 * Assigning Target wraps the typed collections in a lazy filter that keeps only entries whose
 * UpdaterType shares a bit with the current target.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace APIUpdater.Framework.Configuration
{ 
	public class ConfigurationProvider : IConfigurationProvider
	{
		public ConfigurationProvider(params IUpdateStepConfig[] configEntries)
		{
			// Sorting by exact type matters for subclasses: a MethodRetargetConfig is a
			// MemberReferenceReplacementConfig, but it appears only in MethodRetargets and never
			// in MemberReferencesToReplace.
			PropertiesToReplace = configEntries.OfExactType<PropertyGetReplacementConfig>();
			StringBasedMethodsToReplace = configEntries.OfExactType<StringBasedMethodReplacerConfig>();
			TypesToReplace = configEntries.OfExactType<TypeReferenceUpdateConfig>();
			MemberReferencesToReplace = configEntries.OfExactType<MemberReferenceReplacementConfig>();
			MethodRetargets = configEntries.OfExactType<MethodRetargetConfig>();
			MemberReferencesToRemove = configEntries.OfExactType<MemberReferenceRemoverConfig>();
			ImplicitlyConvertibleMemberTypesToChange = configEntries.OfExactType<ImplicitlyConvertibleMemberTypeChangeConfig>();
			MethodSignatureChanges = configEntries.OfExactType<MethodSignatureChangeConfig>();
			MoveToNamespace = configEntries.OfExactType<MoveToNamespaceConfig>();

			// All is set once here and no Target assignment filters it.
			All = configEntries;
		}

		/// <summary>
		/// Starts as All and the constructor applies no filter, so a new provider exposes every
		/// entry, and assigning All first does nothing.
		/// </summary>
		APIUpdaterType target = APIUpdaterType.All;
		public APIUpdaterType Target
		{
			get { return target; }
			set {
				SetTarget (value);
			}
		}
		public IEnumerable<PropertyGetReplacementConfig> PropertiesToReplace { get; private set; }

		public IEnumerable<StringBasedMethodReplacerConfig> StringBasedMethodsToReplace { get; private set; }
		public IEnumerable<TypeReferenceUpdateConfig> TypesToReplace { get; private set; }
		public IEnumerable<MemberReferenceReplacementConfig> MemberReferencesToReplace { get; private set; }
		public IEnumerable<MethodRetargetConfig> MethodRetargets { get; private set; }
		public IEnumerable<MemberReferenceRemoverConfig> MemberReferencesToRemove { get; private set; }
		public IEnumerable<ImplicitlyConvertibleMemberTypeChangeConfig> ImplicitlyConvertibleMemberTypesToChange { get; private set; }
		public IEnumerable<MethodSignatureChangeConfig> MethodSignatureChanges { get; private set; }
		public IEnumerable<MoveToNamespaceConfig> MoveToNamespace {get;private set;}
		public IEnumerable<IUpdateStepConfig> All { get; private set; }

		private void SetTarget(APIUpdaterType target)
		{
			// Assigning the current target again skips adding another filter layer.
			if (target == Target)
				return;

			this.target = target;

			// Each assignment stacks another lazy Where on the existing sequence; nothing is
			// materialized here.
			PropertiesToReplace = this.FilterByTarget<PropertyGetReplacementConfig>(PropertiesToReplace);
			StringBasedMethodsToReplace = this.FilterByTarget<StringBasedMethodReplacerConfig> (StringBasedMethodsToReplace);
			TypesToReplace = this.FilterByTarget<TypeReferenceUpdateConfig> (TypesToReplace);
			MemberReferencesToReplace = this.FilterByTarget<MemberReferenceReplacementConfig> (MemberReferencesToReplace);
			MemberReferencesToRemove = this.FilterByTarget<MemberReferenceRemoverConfig> (MemberReferencesToRemove);
			MethodRetargets = this.FilterByTarget<MethodRetargetConfig> (MethodRetargets);
			ImplicitlyConvertibleMemberTypesToChange = this.FilterByTarget<ImplicitlyConvertibleMemberTypeChangeConfig> (ImplicitlyConvertibleMemberTypesToChange);
			MethodSignatureChanges = this.FilterByTarget<MethodSignatureChangeConfig> (MethodSignatureChanges);
		}

		IEnumerable<T> FilterByTarget<T>(IEnumerable<T> configs) where T : IUpdateStepConfig
		{
			// The lambda reads the target field when the sequence is enumerated, not when the
			// filter is built, so every stacked filter tests against the latest target. An entry
			// is kept when its UpdaterType and the target have at least one bit in common.
			return configs.Where( c=> ( c.UpdaterType & target ) != 0  );
		}
	}

	static class EnumerableExtensions
	{
		internal static IList<T> OfExactType<T>(this IEnumerable self)
		{
			// OfType drops nulls and items that are not T, and the GetType check then drops
			// subclasses of T. ToList builds the result once, so later enumeration does not rescan
			// the input.
			return (from item in self.OfType<T>() where item.GetType () == typeof(T) select item).ToList ();
		}
	}
}
