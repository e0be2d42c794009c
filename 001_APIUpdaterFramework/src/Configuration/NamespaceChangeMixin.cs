/*
 * Finds which dotted part of a possibly nested type name is covered by a namespace-move config,
 * and builds the moved name. The constructor runs the search once and stores the matched config
 * and part index, and Replacement rebuilds the name from them. Config is null when nothing
 * matches, so Replacement must not be read then.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace APIUpdater.Framework.Configuration
{
	public class NamespaceChangeMixin
	{
		public NamespaceChangeMixin (string typeName, IList<MoveToNamespaceConfig> configs)
		{
			matchedPartNameIndex = -1;
			Config = SearchConfigInAllTypeNameParts (typeName, configs);
		}

		public MoveToNamespaceConfig Config {get;private set;}

		public string Replacement { 
			get {
				// Example: "A.B.Outer.Inner" with a config for type Outer in namespace A.B
				// targeting X matches at index 2, so the result is "X.Outer.Inner". A match on the
				// last part yields just "X.Outer".
				string toppestOfRefactoredNamespace = Config.Target + "." + Config.Source.EntityName;
				if (!ConfigurationAppliesToOuterType)
					return toppestOfRefactoredNamespace;

				return toppestOfRefactoredNamespace + "." + NamePartsStartingAt (matchedPartNameIndex + 1);
			}
		}

		private MoveToNamespaceConfig SearchConfigInAllTypeNameParts (string typeName, IList<MoveToNamespaceConfig> configs)
		{
			MoveToNamespaceConfig config = null;
			int partialNamesLength = typeName.Length;
			nameParts = typeName.Split ('.');

			// Scans from the innermost part outward and stops at the first match.
			for (int i = nameParts.Length - 1; config == null && i >= 0; i--) {
				// This leaves the length of the prefix before part i. For "A.B.Outer.Inner" (15
				// characters) it is 9 at i=3 and 3 at i=2, giving the prefix "A.B". At i=0 it
				// reaches -1, but the i == 0 test short-circuits before Substring runs.
				partialNamesLength -= (nameParts [i].Length + 1);
				// The part at index 0 matches on name alone; other parts need the config's
				// namespace to equal the leading prefix.
				config = configs.FirstOrDefault (u => (u.Source.EntityName == nameParts [i]) && (i== 0 || (u.Source.Namespace ?? string.Empty) == typeName.Substring(0, partialNamesLength)));
				// Set on every pass, so it holds the matched index after a successful search and 0
				// after a failed one.
				matchedPartNameIndex = i;
			}

			return config;	
		}

		private string NamePartsStartingAt (int startIndex)
		{
			return string.Join (".", nameParts, startIndex, nameParts.Length - startIndex);
		}

		private string [] nameParts;
		int matchedPartNameIndex;
		private bool ConfigurationAppliesToOuterType {
			// True when the match is an enclosing type, in which case the nested parts after it
			// must be appended.
			get { return matchedPartNameIndex != (nameParts.Length - 1); }
		}
	}
}
