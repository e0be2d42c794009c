/*
 * Looks for chained updates, where one configured entry's result is itself the source of another
 * entry, and collects one readable message per chain found. Two type-based entries, or two entries
 * that are not type-based, are compared updated-against-source. A mixed pair instead checks
 * whether the member entry's declaring type is what the type entry produces. An entry with
 * ForceUpdateRound set is never reported as the first link.
 */
using System.Collections.Generic;
using System.Linq;
using Mono.Cecil;

namespace APIUpdater.Framework.Configuration.Validator
{
    /// <summary>
    /// Specialized <see cref="IUpdateValidator"/> that handles transitives type/member updates when using the default replacement provider.
    /// </summary>
	class TransitiveUpdatesValidator : IUpdateValidator
	{
		IList<string> _invalidEntries = new List<string>();

        public IEnumerable<string> Validate(IConfigurationProvider config)
        {
            EnsureNoTransitiveUpdatesFound(config);
            return _invalidEntries;
        }

        private void EnsureNoTransitiveUpdatesFound(IConfigurationProvider config)
        {
            var all = config.All.ToArray();
            // Each unordered pair is visited once, and entries of the same kind are checked in
            // both directions.
            for (var i = 0; i < all.Length; i++)
                for (var j = i + 1; j < all.Length; j++)
                {
                    var t1 = all[i] as AbstractTypeBasedUpdateConfig;
					var t2 = all[j] as AbstractTypeBasedUpdateConfig;
					// True when both entries are type-based or neither is; the else branch
					// therefore gets exactly one type-based entry.
					if (!(t1 != null ^ t2 != null))
					{
						// Example: A -> B at i and B -> C at j; B matches B, so 'A -> B -> C' is
						// reported with the i entry as the first link.
						if (!all[i].ForceUpdateRound && all[i].Updated.Matches(all[j].UntypedSource))
							ReportTransitiveUpdateDetected(all[i], all[j]);
						if (!all[j].ForceUpdateRound && all[j].Updated.Matches(all[i].UntypedSource))
							ReportTransitiveUpdateDetected(all[j], all[i]);
					}
					else
					{
						if (t1 != null)
							CheckDeclaringTypeOfMemberReferenceReplacement(t1, all[j]);
						else
							CheckDeclaringTypeOfMemberReferenceReplacement(t2, all[i]);
					}
            }
        }

		private void CheckDeclaringTypeOfMemberReferenceReplacement(AbstractTypeBasedUpdateConfig first, IUpdateStepConfig second)
		{
			// The cast requires every entry that is not type-based to carry a MemberReferenceSpec
			// source; any other kind throws here.
			var mrr = (MemberReferenceSpec) second.UntypedSource;
			var declaringType = mrr.DeclaringType;
			// Example: a type entry X -> Y and a member entry whose member is declared on Y; Y
			// matches, so the pair is reported.
			if (first.ForceUpdateRound || !declaringType.Matches(first.Updated))
				return;
			ReportTransitiveUpdateDetected(first, second);
		}

		private void ReportTransitiveUpdateDetected(IUpdateStepConfig first, IUpdateStepConfig second)
		{
			// Both entries must implement IUpdateStepConfigDebug, or a cast throws before anything
			// is recorded.
			var firstDebug = (IUpdateStepConfigDebug)first;
			var secondDebug = (IUpdateStepConfigDebug)second;
			_invalidEntries.Add(string.Format(
				"Transitive configuration found:\n{0} -> {1} -> {2} ({3}, {4})\n\tConfig 1: {5}{6}\n\tConfig 2: {7}{8}",
				first.UntypedSource, first.Updated, second.Updated, first.GetType().Name, second.GetType().Name,
				first, firstDebug.DebugInformation, second, secondDebug.DebugInformation));
		}
	}
}
