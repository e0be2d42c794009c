/*
 * Checks each configured type replacement against the loaded assemblies and adds a text message
 * for every problem it finds. For each entry the target is resolved first, then the source. A
 * resolved pair is checked for accessibility, generic parameter count, fields, properties and
 * methods, and nested types, the last recursively. Validate stores the configuration in a field
 * the other methods read, so it must run before them, and the returned list is the one they append
 * to.
 */
using System.Collections.Generic;
using System.Linq;
using Mono.Cecil;
using APIUpdater.Framework.Util;
using System;

namespace APIUpdater.Framework.Configuration.Validator
{
	/// <summary>
	/// Specialized <see cref="IUpdateValidator" /> that validates the types inside a given configuration.
	/// </summary>
	class TypeUpdatesValidator : IUpdateValidator
	{
		private IConfigurationProvider _config;
        IConfigurationValidatorContext _context;
        /// <summary>
        /// Used in place of a null generic-parameter collection so the count comparison sees zero.
        /// </summary>
        private static readonly Mono.Collections.Generic.Collection<GenericParameter> EmptyCollection = new Mono.Collections.Generic.Collection<GenericParameter>();
		IList<string> _invalidEntries = new List<string>();

		public TypeUpdatesValidator(IConfigurationValidatorContext context)
		{
            _context = context;
		}

		public IEnumerable<string> Validate(IConfigurationProvider config)
		{
			_config = config;
			CheckTypeUpdates();
			return _invalidEntries;
		}

		private void CheckTypeUpdates()
		{
			foreach (var trr in _config.TypesToReplace)
			{
				// An unresolved target is reported and the entry skipped; DebugInformation falls
				// back to a fixed text when null.
				var target = _context.ResolveTypeSpec(trr.Target);
				if (target == null)
				{
					IUpdateStepConfigDebug debug = trr;
					_invalidEntries.Add(string.Format("Type {0} not found (Configuration = {1} -> {0}) ({2}).",
                        trr.Target, trr.Source, debug.DebugInformation ?? "no source information available"));
					continue;
				}
				// A null source is passed on and reported in VerifyType after the whitelist check,
				// so a whitelisted source yields no message even when it cannot be resolved.
				var source = _context.ResolveTypeSpec(trr.Source);
				VerifyType(source, target, trr);
			}
		}

		private void VerifyType(TypeDefinition sourceType, TypeDefinition targetType,
			TypeReferenceUpdateConfig trr)
		{
            // Nested types recurse with the outer entry, so this check repeats against that
            // entry's source, not the nested type's.
            if (_context.WhiteList.ShouldIgnore(trr.Source))
            {
                Console.WriteLine("[whitelist] Skiping type verification: '{0}'", trr.Source);
                return;
            }

            if (sourceType == null)
			{
				_invalidEntries.Add(string.Format("Source type {0} not found (Configuration = {1} -> {2}).",
					trr.Source, trr.Source, trr.Target));
				return;
			}

			// The four checks run in this order and each appends its own messages; none stops the
			// later ones.
			VerifyTypeAccessibility(sourceType, targetType, trr);
			VerifyTypeGenericness(sourceType, targetType, trr);
			VerifyTypeMembers(sourceType, targetType, trr);
			VerifyInnerTypes(sourceType, targetType, trr);
		}

		private void VerifyTypeAccessibility(TypeDefinition source, TypeDefinition target, TypeReferenceUpdateConfig trr)
		{
			// Only a public source paired with a non-public target is flagged; a non-public source
			// passes whatever the target's accessibility.
			if (source.IsPublic || source.IsNestedPublic)
				if (!target.IsPublic && !target.IsNestedPublic)
					_invalidEntries.Add(string.Format("[TYPE MISMATCH] Target type ({0}) is less accessibly than source ({1}) | Configuration = {2}",
						target.HumanReadable(), source.HumanReadable(), trr));
		}

        private void VerifyTypeGenericness(TypeDefinition source, TypeDefinition target,
			TypeReferenceUpdateConfig trr)
		{
			var sgp = source.GenericParameters ?? EmptyCollection;
			var tgp = target.GenericParameters ?? EmptyCollection;
			// Only counts are compared, e.g. 1 against 2 for List<T> -> Dictionary<K,V>; names and
			// constraints are not.
			if (sgp.Count != tgp.Count)
				_invalidEntries.Add(string.Format("[TYPE MISMATCH] Source ({0}) and target ({1}) types have different generic parameters | Configuration = {2}",
				   source.HumanReadable(), target.HumanReadable(),  trr.ToString()));
        }

        private void VerifyInnerTypes(TypeDefinition sourceType, TypeDefinition targetType, TypeReferenceUpdateConfig trr)
		{
			foreach (var inner in sourceType.NestedTypes)
			{
				// A nested type is matched by simple name in the target first; otherwise the
				// configured replacement whose source matches it is resolved. SingleOrDefault
				// throws if either lookup finds more than one candidate.
				var target =
					targetType.NestedTypes.SingleOrDefault(i => i.Name == inner.Name)
					?? _config.TypesToReplace.Where(t => t.Source.Matches(inner.AsReferenceSpec()))
						.Select(t => _context.ResolveTypeSpec(t.Target)).SingleOrDefault();
				if (target == null)
				{
					_invalidEntries.Add(string.Format("[MISSING TYPE] Inner type {0}.{1} does not exist | Configuration = {2}",
						targetType.FullName, inner.Name, trr.ToString()));
					continue;
				}

				// Recursion reuses the outer configuration entry, so messages about nested types
				// cite that entry.
				VerifyType(inner, target, trr);
			}
		}

        private void VerifyTypeMembers(TypeDefinition source, TypeDefinition target,
			TypeReferenceUpdateConfig trr)
		{
			// A fresh verifier per member kind keeps the Missing and Mismatching results of
			// fields, properties and methods apart.
			VerifyMembers(source, target, trr, new FieldVerifier(_context));
            VerifyMembers(source, target, trr, new PropertyVerifier(_context));
            VerifyMembers(source, target, trr, new MethodVerifier(_context));
        }

        private void VerifyMembers<T>(TypeDefinition source, TypeDefinition target,
			TypeReferenceUpdateConfig trr, MemberVerifierBase<T> v) where T : class, IMemberDefinition
		{
			// Verify fills Missing and Mismatching, read right after; each non-empty group becomes
			// one newline-joined entry ending in a newline.
			v.Verify(source, target, _config);
			if (v.Missing.Any())
			{
				var missingIssues = string.Join("\n",
					v.Missing.Select(curr => string.Format("{0} | Configuration = {1}",
						v.MissingDescriptionFor(target, curr, _context.TypeFor(v.ElementTypeOf(curr))), trr)));
				_invalidEntries.Add(missingIssues + "\n");
			}
			if (v.Mismatching.Any())
			{
				var mismatchIssues = string.Join("\n",
					v.Mismatching.Select(
						curr => string.Format("{0} | Configuration = {1}", v.MismatchDescriptionFor(curr.Item1, curr.Item2),
							trr)));
				_invalidEntries.Add(mismatchIssues + "\n");
			}
		}
	}
}
