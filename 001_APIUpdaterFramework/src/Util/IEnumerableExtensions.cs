/*
 * Sequence helpers for configuration: filtering assembly paths by a name pattern, merging the
 * configurations read from several assemblies into one provider, and picking the first replacement
 * whose source spec matches a member.
 */
using System.Diagnostics;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using APIUpdater.Framework.Configuration;

using Mono.Cecil;

namespace APIUpdater.Framework.Util {
	public static class IEnumerableExtensions {
		/// <summary>
		/// The match is not anchored at the start, so the pattern's prefix may appear anywhere in
		/// the path; the '.dll' ending is case-sensitive.
		/// </summary>
		public static IEnumerable<string> GetUnityAssemblies (this IEnumerable<string> paths) {
			return paths.Where (path => Regex.IsMatch (path, @"Unity.*\.dll$"));
		}

		/// <summary>
		/// References default to the full path list, and assemblies without entries are skipped.
		/// With non-empty A, B and C and no provider passed in, the result is
		/// Aggregator(Aggregator(A, B), C), and every Target is A's; with no entries at all, the
		/// result is null.
		/// </summary>
		public static IConfigurationProvider ComputeConfigurationProvider (this IEnumerable<string> assemblyPaths, IConfigurationProvider provider = null, string[] references = null) {
			var paths = assemblyPaths.ToArray ();
			foreach (var assemblyPath in paths) {
				var configurationFactory = new ObsoleteAttributeBasedConfigurationFactory (assemblyPath, references ?? paths);

				if (!configurationFactory.Configuration.All.Any ())
					continue;

				provider = provider == null
					? configurationFactory.Configuration
					: new ConfigurationProviderAggregator (provider, configurationFactory.Configuration) { Target = provider.Target };
			}

			return provider;
		}

		/// <summary>
		/// The first candidate in sequence order whose Source matches wins; null if none does.
		/// </summary>
		public static MemberReferenceReplacementConfig FindMatch (this IEnumerable<MemberReferenceReplacementConfig> candidates, MemberReferenceSpec toBeFound) {
			var matchingCandidates = candidates.Where (candidate => candidate.Source.Matches (toBeFound));
			return matchingCandidates.FirstOrDefault ();
		}

		[Conditional ("DEBUG")]
		static void Validate (IEnumerable<MemberReferenceReplacementConfig> candidates, MemberReferenceSpec tbf) {
			var count = candidates.Count ();
			if (count <= 1) return;

			var matchesOnMemberName = candidates.Count (c => !c.Target.IsWildcard (MemberReferenceSpec.ReferenceSubcomponent.MemberName));
			if (count > 2 || matchesOnMemberName > 1)
				throw new System.Exception (string.Format ("Multiple configurations ({0}) matched {1}:\n{2}", count, tbf, candidates.Aggregate ("", (acc, curr) => acc + "\n" + curr)));

			if (candidates.First ().Target.IsWildcard (MemberReferenceSpec.ReferenceSubcomponent.MemberName))
				throw new System.Exception (string.Format ("Wildcard match found instead a more specific one while looking for {0}:\n{1}", tbf, candidates.Aggregate ("", (acc, curr) => acc + "\n" + curr)));
		}
	}
}
