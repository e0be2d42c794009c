/*
 * Checks each configured member replacement against the type definitions the context resolves, and
 * collects one message per problem in invalidEntries, which Validate returns. Each entry goes
 * through three checks in order. First, the source member must not be virtual or abstract. Second,
 * the target must exist and be at least as accessible as the source; it is tried as a field, then
 * a property, then a method. Third, a method with parameters must not be replaced by a property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using APIUpdater.Framework.Util;
using Mono.Cecil;

namespace APIUpdater.Framework.Configuration.Validator
{
	internal class MemberUpdatesValidator : IUpdateValidator
	{
		private IConfigurationValidatorContext _context;

		/// <summary>
		/// Shared by every check and never cleared, so repeated Validate calls on one instance add
		/// to and return the same list.
		/// </summary>
		private IList<string> invalidEntries = new List<string>();

		public MemberUpdatesValidator(IConfigurationValidatorContext context)
		{
			_context = context;
		}

		private TypeDefinition ResolveType(TypeReferenceSpec type)
		{
			return _context.ResolveTypeSpec(type);
		}

		public IEnumerable<string> Validate(IConfigurationProvider config)
		{
			CheckMemberUpdates(config);
			return invalidEntries;
		}


		private void CheckMemberUpdates(IConfigurationProvider config)
		{
			foreach (MemberReferenceReplacementConfig member in config.MemberReferencesToReplace)
			{
				CheckIfMemberIsVirtualOrAbstract(member);
				CheckIfTargetOfMemberUpdateIsDefinedAndAccessible(member);
				CheckMethodReplacementsWithProperties(member);
			}
		}


		private void CheckIfMemberIsVirtualOrAbstract(MemberReferenceReplacementConfig config)
		{
			// Tried as a method first; a property is looked up only when no method on the source's
			// declaring type matches the full source spec.
			var method = this.ResolveSourceMember<MethodDefinition>(config);

			if (method != null)
			{
				if (method.IsVirtual || method.IsAbstract)
					invalidEntries.Add(string.Format("Virtual/Abstract methods are not supported by the APIUpdater ({0})", config));
			}
			else
			{
				var property = this.ResolveSourceMember<PropertyDefinition>(config);

				if (property == null)
					return;

				// A property's virtual or abstract status is read from its getter, or from its
				// setter when it has no getter.
				if ((property.GetMethod ?? property.SetMethod).IsVirtual == false && (property.GetMethod ?? property.SetMethod).IsAbstract == false)
					return;

				invalidEntries.Add(string.Format("Virtual/Abstract properties are not supported by the APIUpdater ({0})", config));
			}
		}

		private void CheckMethodReplacementsWithProperties(MemberReferenceReplacementConfig config)
		{
			var method = this.ResolveSourceMember<MethodDefinition>(config);

			if (method == null)
				return;

			// The target is looked up by name alone. A source method with zero parameters may
			// become a property; one with any parameters may not.
			var targetAsProperty = this.ResolveTargetMember<PropertyDefinition>(config);

			if (targetAsProperty != null && method.Parameters.Count > 0)
			{
				invalidEntries.Add(string.Format("Method with parameters cannot be replaced with properties ({0}",config));
			}
		}

		private void CheckIfTargetOfMemberUpdateIsDefinedAndAccessible(MemberReferenceReplacementConfig config)
		{
			// Check that the target is defined for each defined replacement.
			var targetAsField = this.ResolveTargetMember<FieldDefinition>(config);

			if (targetAsField != null)
			{
				// A short-syntax entry whose field was found on a type other than the update
				// target gets its own message, and the accessibility check is skipped.
				if (ContainsAssemblyUpdaterMishandledShortcutSyntaxToBaseMember(config, targetAsField)) 
					return;

				var memberAsField = this.ResolveMember<FieldDefinition>(config.Source);

				if (memberAsField != null && memberAsField.IsPublic && !targetAsField.IsPublic)
					invalidEntries.Add(
						string.Format("Target of update (field {0}) is less accessible than original ({1}).",
						              FullTargetMemberNameFor(config), memberAsField.FullName.Replace("::", ".")));
			}
			else
			{
				var targetAsProperty = this.ResolveTargetMember<PropertyDefinition>(config);

				if (targetAsProperty != null)
				{
					if (ContainsAssemblyUpdaterMishandledShortcutSyntaxToBaseMember(config, targetAsProperty))
						return;

					var memberAsProperty = this.ResolveMember<PropertyDefinition>(config.Source);
					// For a source property, its getter stands in for accessibility. Otherwise a
					// method of that name is used, and when there is neither, nothing is reported.
					var memberAsMethod = memberAsProperty == null ? this.ResolveMember<MethodDefinition>(config.Source) : memberAsProperty.GetMethod;

					if (memberAsMethod == null)
						return;

					// modifier diff
					if (memberAsMethod.IsPublic && !targetAsProperty.GetMethod.IsPublic)
						invalidEntries.Add(
							string.Format("Target of update (property {0}) is less accessible than original ({1}).",
							              FullTargetMemberNameFor(config), memberAsProperty ?? (object)memberAsMethod));
				}
				else
				{
					// HasValue is true both when the method verified and when it failed with a
					// message already added. Only null, meaning no target or no source was
					// resolved, falls through to the not-found message.
					if (this.TryVerifyMethod(config).HasValue)
					{
						// Method found; any configuration errors have already been reported.
						return;
					}

					invalidEntries.Add(string.Format("Target of update not found: {0} (config: {1})", FullTargetMemberNameFor(config), config));
				}
			}
		}

		private bool ContainsAssemblyUpdaterMishandledShortcutSyntaxToBaseMember(MemberReferenceReplacementConfig config, IMemberDefinition targetMember)
		{
			// When the member found does not belong to the update target type itself, the entry
			// gets a message. True tells the caller to stop checking it.
			var updateTarget = this.TargetUpdateFor(config);
			var memberHandledByShortAPIUpdaterSyntax = config.IsSimpleNameReplacement() && updateTarget.Matches(targetMember.DeclaringType.AsReferenceSpec()) == false;
			if (memberHandledByShortAPIUpdaterSyntax)
				invalidEntries.Add(string.Format("Update configuration ({0}) uses short syntax but member '{1}' is defined in base type. Use full syntax ({2}::{1}) instead.", config, targetMember.Name, targetMember.DeclaringType.FullName));
			return memberHandledByShortAPIUpdaterSyntax;
		}

		/// <summary>
		/// Returns true when whitelisted, verified, or already rejected for short syntax. Returns
		/// false after adding an accessibility or signature message, and null when the target
		/// method or the source member cannot be resolved.
		/// </summary>
		private bool? TryVerifyMethod(MemberReferenceReplacementConfig config)
		{
			if (_context.WhiteList.ShouldIgnore(config.Source))
			{
				// Hide warnings from whitelisted APIs.
				return true;
			}

			var candidateMethod = ResolveTargetMethod(config);

			if (candidateMethod == null)
				return null;

			if (this.ContainsAssemblyUpdaterMishandledShortcutSyntaxToBaseMember(config, candidateMethod))
				return true;

			var providerPropertyHasGetMethodOnly = false;
			// Source methods are matched by exact parameter types; a property source falls back to
			// its getter.
			var providerMethod = ResolveMethod(config.Source);

			if (providerMethod == null)
			{
				// Property has getter only
				var providerAsProperty = this.ResolveMember<PropertyDefinition>(config.Source);

				if (providerAsProperty == null)
					return null;

				providerMethod = providerAsProperty.GetMethod;
				providerPropertyHasGetMethodOnly = true;
			}

			if (providerMethod.IsPublic && !candidateMethod.IsPublic)
			{
				invalidEntries.Add(
					string.Format("Target of update (method {0}) is less accessible than original ({1}).",
					              FullTargetMemberNameFor(config), providerMethod));

				// Make the result known, later failures are not relevant as the method verification fails.
				return false;
			}

			if (providerPropertyHasGetMethodOnly) // There's no signature to check
				return true;

			for (var i = 0; i < providerMethod.Parameters.Count; i++)
			{
				// Each source parameter type is mapped to its updated type before its full name is
				// compared with the target parameter at the same index; a target with fewer
				// parameters differs.
				var updatedProviderType =
					_context.TypeFor(providerMethod.Parameters[i].ParameterType);

				// The loop runs over the source's parameters only, so a target with extra trailing
				// parameters passes when the leading ones match.
				if (i >= candidateMethod.Parameters.Count || updatedProviderType.FullName != candidateMethod.Parameters[i].ParameterType.FullName)
				{
					invalidEntries.Add(
						string.Format("Signature of target method ({0}) differs from original method signature ({1}).",
						              candidateMethod, providerMethod));

					// Make the result known, later failures are not relevant as the method verification fails.
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Expects the target's own parameter list when the entry spells out a different one, else
		/// the source's. Each type string is parsed and passed through UpdatedType, so with a type
		/// replacement from A to B, a source parameter A requires the target method to take B.
		/// </summary>
		private bool ParametersMatch(MethodDefinition tbc, MemberReferenceReplacementConfig member)
		{
			// verify overload for methods.
			if (!member.Target.IsMethod)
				return false;

			var paramsList =
				!member.Target.HasSameParameterListAsOriginal()
					? member.Target.ParameterTypes
					: member.Source.ParameterTypes;

			string[] types = paramsList.ToArray();

			// Same amount of parameters.
			if (types.Length != tbc.Parameters.Count)
				return false;

			// Each parameter type should be the same.
			for (int i = 0; i < tbc.Parameters.Count; i++)
				if (!tbc.Parameters[i].ParameterType.
							AsReferenceSpec().
							Matches(UpdatedType(StringExtensions.ParseType(types[i]))))
					return false;

			return true;
		}


		// Uses the filter properly in the search
		private T ResolveTargetMember<T>(MemberReferenceReplacementConfig member, Func<T, MemberReferenceSpec, bool> extraValidation = null) where T : IMemberDefinition
		{
			var declaringType = TargetUpdateFor(member);
			return ResolveMember<T>(ResolveType(declaringType), member.Target, member.Target.MemberName, extraValidation);
		}

		private MethodDefinition ResolveMethod(TypeReferenceSpec type, MemberReferenceReplacementConfig config, string memberName)
		{
			var target = ResolveType(type);
			// SingleOrDefault yields null when no method fits, and throws when more than one has
			// this name and matching parameters.
			return target.AllMembers().OfType<MethodDefinition>().SingleOrDefault(
					m => m.Name == memberName && ParametersMatch(m, config));
		}

		private T ResolveSourceMember<T>(MemberReferenceReplacementConfig mrr) where T : IMemberDefinition
		{
			var declaringType = ResolveType(mrr.Source.DeclaringType);
			// Matches the whole source spec, so for methods the parameter list counts as well as
			// the name.
			return declaringType.AllMembers().OfType<T>().SingleOrDefault(m => mrr.Source.Matches(m.AsMemberReferenceSpec()));
		}

		private TypeReferenceSpec TargetUpdateFor(MemberReferenceReplacementConfig member)
		{
			// Example: a simple entry from A.Foo to Bar targets A, and a full entry to C.Bar
			// targets C. If a type replacement A to D is configured, both target D instead.
			var typeForUpdate = member.IsSimpleNameReplacement() ? member.Source.DeclaringType : member.Target.DeclaringType;
			var possibleReplacements = _context.FindTypeReplacementFor(member.Source.DeclaringType);
			return possibleReplacements ?? typeForUpdate;
		}

		private T ResolveMember<T>(MemberReferenceSpec member, string name, Func<T, MemberReferenceSpec, bool> extraValidation) where T : IMemberDefinition
		{
			// A null name falls back to the spec's own member name, so
			// ResolveMember(config.Source) finds the source member by its name.
			return ResolveMember<T>(ResolveType(member.DeclaringType), member, name ?? member.MemberName, extraValidation);
		}

		private static T ResolveMember<T>(TypeDefinition scope, MemberReferenceSpec member, string name, Func<T, MemberReferenceSpec, bool> extraValidation) where T : IMemberDefinition
		{
			extraValidation = extraValidation ?? ((a, c) => true);

			// Matches by name plus the optional predicate; SingleOrDefault throws if more than one
			// member matches.
			return scope.AllMembers().OfType<T>().SingleOrDefault(m => m.Name == name && extraValidation(m, member));
		}

		private T ResolveMember<T>(MemberReferenceSpec member, string name = null) where T : IMemberDefinition
		{
			return this.ResolveMember<T>(member, name, (a, c) => true);
		}

		private MethodDefinition ResolveTargetMethod(MemberReferenceReplacementConfig config)
		{
			return ResolveMethod(TargetUpdateFor(config), config, config.Target.MemberName);
		}

		private MethodDefinition ResolveMethod(MemberReferenceSpec memberReference)
		{
			if (!memberReference.IsMethod)
				return null;
			var updatedType = ResolveType(memberReference.DeclaringType);
			// Parameter types are compared as written, without type replacement.
			return
				updatedType.AllMembers().OfType<MethodDefinition>().SingleOrDefault(
					m => m.Name == memberReference.MemberName && MethodValidator(m, memberReference));
		}

		private string FullTargetMemberNameFor(MemberReferenceReplacementConfig mrr)
		{
			var declaringType = TargetUpdateFor(mrr);
			// Example: update type A.B and member Foo give A.B.Foo, using the spec's EntityName.
			return declaringType.EntityName + "." + mrr.Target.MemberName;
		}

		private TypeReferenceSpec UpdatedType(TypeReferenceSpec type)
		{
			return _context.FindTypeReplacementFor(type) ?? type;
		}

		private static bool MethodValidator(MethodDefinition tbc, MemberReferenceSpec lhs)
		{
			if (!lhs.IsMethod)
				return false;

			return ValidateParameters(tbc, lhs.ParameterTypes.ToArray());
		}

		/// <summary>
		/// Counts must be equal, then each parameter's type must match the parsed string at the
		/// same position.
		/// </summary>
		private static bool ValidateParameters(MethodDefinition tbc, string[] typeParameters)
		{
			if (typeParameters.Length != tbc.Parameters.Count)
				return false;

			for (var i = 0; i < tbc.Parameters.Count; i++)
				if (!(tbc.Parameters[i].ParameterType.AsReferenceSpec().Matches(typeParameters[i].ParseType())))
					return false;

			return true;
		}
	}
}
