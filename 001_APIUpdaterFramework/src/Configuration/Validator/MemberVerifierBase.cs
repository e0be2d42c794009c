/*
 * Compares the members of a source type with those of a target type. Verify finds source members
 * that have no equal target member under a comparer that maps types through configured
 * replacements, and it skips whitelisted ones. Each remaining member is sorted: one with a
 * same-named target member goes to Mismatching. Otherwise, a member with no configured replacement
 * goes to Missing unless it is obsolete, and one with a replacement is checked for an element-type
 * mismatch. Missing and Mismatching keep growing across Verify calls on the same instance.
 */
using System.Collections.Generic;
using System.Linq;
using APIUpdater.Framework.Util;
using Mono.Cecil;

namespace APIUpdater.Framework.Configuration.Validator
{
	internal abstract class MemberVerifierBase<T> where T : class, IMemberDefinition
	{
		#region Ctor
		private IConfigurationValidatorContext _context;

		protected MemberVerifierBase(IConfigurationValidatorContext context)
		{
			this.Missing = new List<T>();
			this.Mismatching = new List<System.Tuple<T, T>>();
			_context = context;
		}
		#endregion

		#region Properties and Members
		public IList<T> Missing { get; private set; }
		
		public IList<System.Tuple<T, T>> Mismatching { get; private set; }
		#endregion

		protected abstract MemberReferenceSpec ReferenceSpecFor(T element);

		public abstract IEnumerable<T> RelevantMembersFor(TypeDefinition type);

		public abstract TypeReference ElementTypeOf(T obj);

		protected abstract MemberDefinitionComparerBase<T> ComparerFor(System.Func<TypeReference, TypeReferenceSpec> replacementResolver);


		public void Verify(TypeDefinition source, TypeDefinition target, IConfigurationProvider config)
		{
			// Except yields the source members with no equal target member, and also collapses
			// duplicates under the comparer.
			var sourceMembers = RelevantMembersFor(source);
			var targetMembers = RelevantMembersFor(target);
			// The comparer maps each element type through CheckForUpdatedTypeAndQualifyName before
			// matching, so a member whose type was renamed by a type replacement can still count
			// as equal.
			var targetMemberComparer = this.ComparerFor(this.CheckForUpdatedTypeAndQualifyName);

			// Members of the source without a matching member in the target
			foreach (T memberWithIssues in sourceMembers.Except(targetMembers, targetMemberComparer))
			{
				// Verify whitelist here.
				if (_context.WhiteList.ShouldIgnore(this.ReferenceSpecFor(memberWithIssues)))
				{
					System.Console.WriteLine("[whitelist] Skiping member verification:  {0}'", memberWithIssues);
					continue;
				}
				VerifyMember(target, config, targetMembers, memberWithIssues, targetMemberComparer);
			}
		}

		private TypeReferenceSpec CheckForUpdatedTypeAndQualifyName(TypeReference t)
		{
			var possibleReplacementMatch = FixPossibleReplacementsInHierarchy(t);
			if (possibleReplacementMatch != null)
				return possibleReplacementMatch;
			
			return t.AsReferenceSpec();
		}

		/// <summary>
		/// Tries the type itself, then walks outward through declaring types. Example: for nested
		/// Outer.Inner where only Outer is mapped, to NewOuter, the result is a copy of the Inner
		/// spec whose DeclaringType is NewOuter. With no mapping anywhere it returns null.
		/// </summary>
		private TypeReferenceSpec FixPossibleReplacementsInHierarchy(TypeReference t)
		{
			var spec = t.AsReferenceSpec();
			var result = _context.FindTypeReplacementFor(spec);

			if (result != null)
				return result;

			if (t.DeclaringType != null)
			{
				result = FixPossibleReplacementsInHierarchy(t.DeclaringType);
				if (result != null)
				{
					// Return the syntactic tree but update the mapping on the DeclaringType
					var updatedSpec = new TypeReferenceSpec(spec);
					updatedSpec.DeclaringType = result;
					return updatedSpec;
				}
			}
			return null;
		}

		private void VerifyMember(TypeDefinition target, IConfigurationProvider config, IEnumerable<T> targetMembers, T memberWithIssues, MemberDefinitionComparerBase<T> comparer)
		{

			// A target member with the same name means the member exists but differs, so it is
			// recorded as a mismatch paired with the source member.
			T bestRoundMatch = FindBestReplacementCandidate(target, this.ReferenceSpecFor(memberWithIssues));
			
			if (bestRoundMatch == null)
			{
				ClassifyMemberNotFoundInTarget(target, config, memberWithIssues, comparer);
				return;
			}
			
			this.Mismatching.Add(new System.Tuple<T, T>(memberWithIssues, bestRoundMatch));
		}

		private void ClassifyMemberNotFoundInTarget(TypeDefinition target, IConfigurationProvider config, T memberWithIssues, MemberDefinitionComparerBase<T> comparer)
		{
			// Verify spelling errors in configuration
			var other = this.ReferenceSpecFor(memberWithIssues);
			// Looks for a configured replacement whose source is this member; SingleOrDefault
			// throws if more than one entry matches.
			var configuredReplacement = config.MemberReferencesToReplace.SingleOrDefault(m => m.Source.Matches(other));
			
			if (configuredReplacement == null) // No configured replacement, this is a missing member.
			{
				if(memberWithIssues.CustomAttribute<System.ObsoleteAttribute>() == null) // Do not consider obsolete members as missing (because they're not really)
					this.Missing.Add(memberWithIssues);
			}
			else // check type mismatch as change in namespaces does not properly fall in any type mapping
			{
				CheckElementType(target, config, memberWithIssues, comparer, configuredReplacement);
			}
		}

		private void CheckElementType(TypeDefinition target, IConfigurationProvider config, T memberWithIssues, MemberDefinitionComparerBase<T> comparer, MemberReferenceReplacementConfig configuredReplacement)
		{
			// Looks up the replacement's target name; if the target type lacks it, nothing is
			// recorded here.
			var bestRoundMatch = this.FindBestReplacementCandidate(target, configuredReplacement.Target);
			if (bestRoundMatch == null)
				return;

			var providerElementType = this.ElementTypeOf(memberWithIssues).AsReferenceSpec();
			// Check for class mapping so the member mismatch is not affected by a class mismatch.
			var targetElementType = this._context.FindTypeReplacementFor(providerElementType) ?? providerElementType;

			if (targetElementType.Matches(this.ElementTypeOf(bestRoundMatch).AsReferenceSpec()) == false)
				this.Mismatching.Add(new System.Tuple<T, T>(memberWithIssues, bestRoundMatch));
			return;
		}

		protected virtual T FindBestReplacementCandidate(TypeDefinition target, MemberReferenceSpec member)
		{
			// Name alone decides, so any overload with that name qualifies, and more than one
			// throws.
			return this.RelevantMembersFor(target).SingleOrDefault(m =>
			{
				var isNameMatch = m.Name == member.MemberName;
				return isNameMatch;
			});
		}


		public virtual string MismatchDescriptionFor(T expected, T actual)
		{
			// Prints the target member followed by the source member's element type as the
			// expected type.
			return string.Format("[TYPE MISMATCH] {0} (expected: {1})", actual, this.ElementTypeOf(expected).FullName);
		}


		public virtual string MissingDescriptionFor(TypeDefinition targetType, T sourceMember, TypeReference updatedElementType)
		{
			// The element type is passed in by the caller rather than taken from the member.
			var result = string.Format("[MISSING MEMBER] {0} {1}.{2}", updatedElementType.FullName, targetType.FullName, sourceMember.Name);

			return result;

		}
	}
}
