/*
 * Parses the text form of type and member references into TypeReferenceSpec and
 * MemberReferenceSpec values. Type text is matched by one regex that covers an optional bracketed
 * assembly, a namespace, a name, generic arguments and array and pointer suffixes, and
 * slash-separated nested types are chained through DeclaringType. Member text is first split into
 * a space-separated prefix and an optional parameter list. The last prefix part is then broken at
 * :: into the declaring type and the member name with its generic arguments. The regexes are
 * static and compiled, and no state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;

namespace APIUpdater.Framework.Configuration
{
	public class ReferenceParser
	{
		/// <summary>
		/// Captures everything between the first [ and the last ], for example UnityEngine from
		/// [UnityEngine].
		/// </summary>
		static Regex assemblyNameRegex = new Regex(@"\[(?<assembly_name>.+)\]", RegexOptions.Compiled | RegexOptions.ExplicitCapture);
		/// <summary>
		/// Splits at the first opening parenthesis: prefix is everything before it, and params is
		/// the parenthesized list when one is present.
		/// </summary>
		static Regex prefixAndParametersRegex = new Regex(@"(?<prefix>[^\(]+)(?<params>\([^\)]*\))?", RegexOptions.Compiled | RegexOptions.ExplicitCapture);
		/// <summary>
		/// A lone * matches as the wildcard. Otherwise, for example, [Asm] A.B.C&lt;int&gt;[] gives
		/// assembly Asm, namespace A.B, type C, generic arguments &lt;int&gt; and an array suffix.
		/// </summary>
		static Regex typeRefRegex = new Regex(@"(?<type>^\*$)|(?:\[(?<assembly>[^\]]+)\]\s)?((?<namespace>[^$\:\[\<]+)\.)?(?<type>[^\:<\[\s]+)(?<generic_type_arguments><[^>]+>)?(?<is_array>\s*\[[^\]]*\])?(?<is_pointer>\s*\*)?", RegexOptions.Compiled | RegexOptions.ExplicitCapture);
		/// <summary>
		/// For example, Get&lt;T,U&gt; gives name Get and two gen_arg captures, T and U.
		/// </summary>
		static Regex nameRegex = new Regex(@"(?<name>^[^\<]+)(?<is_generic>\<(?:(?<gen_arg>[^,>]+),{0,1})+>)?", RegexOptions.Compiled | RegexOptions.ExplicitCapture);
		/// <summary>
		/// Bracket spans, used to skip commas that sit inside array ranks such as [,].
		/// </summary>
		static Regex arraysDelimiters = new Regex(@"\[[^\[]*\]", RegexOptions.Compiled | RegexOptions.ExplicitCapture);
		
		/// <summary>
		/// Dispatches on T; any type other than the two spec classes throws ArgumentException.
		/// </summary>
		public static T Parse<T>(string str) where T : IEntityReference
		{
			IEntityReference ret;
			if (typeof(T) == typeof(MemberReferenceSpec)) {
				ret = ParseMember(str);
			}
			else if (typeof(T) == typeof(TypeReferenceSpec)) {
				ret = ParseType(str);
			}
			else {
				throw new System.ArgumentException();
			}
			return (T)ret;
		}

		public static TypeReferenceSpec ParseType(string type)
		{
			var matches = typeRefRegex.Match(type);
			if (!matches.Success)
				throw new Exception(String.Format("'{0}' doesn't looks like a type reference.", type));
			var typeName = SafeValueFor(matches, "type");
			// A wildcard type name yields the shared Wildcard spec only when no namespace was
			// matched.
			if (TypeReferenceSpec.IsWildcard(typeName) && String.IsNullOrWhiteSpace(SafeValueFor(matches, "namespace")))
				return TypeReferenceSpec.Wildcard;
			var typeReference = TypeReferenceSpecFrom(SafeValueFor(matches, "assembly"), SafeValueFor(matches, "namespace"), typeName);
			typeReference.IsArray = !String.IsNullOrWhiteSpace(matches.Groups["is_array"].Value);
			typeReference.IsPointer = !String.IsNullOrWhiteSpace(matches.Groups["is_pointer"].Value);
			if (matches.Groups["generic_type_arguments"].Success)
				typeReference.GenericArguments = ParseGenericParameters(type, matches.Groups["generic_type_arguments"]);
			return typeReference;
		}

		/// <summary>
		/// Splits the argument list at commas outside bracket spans. For Dictionary&lt;int[,],
		/// string&gt;, the inner text is int[,], string; the comma at 4 lies inside [,] and is
		/// skipped, and the comma at 6 splits the text into int[,] and string.
		/// </summary>
		private static IList<string> ParseGenericParameters(string type, Group genericArgsGroup)
		{
			var openingAngleBracket = type.IndexOf('<', genericArgsGroup.Index);
			// Uses the last > in the whole string, so nested generic arguments stay inside the
			// outer list.
			var closingAngleBracket = type.LastIndexOf('>');
			var typesAsString = type.Substring(openingAngleBracket + 1, closingAngleBracket - openingAngleBracket - 1);
			var nestedArraysIndexes = arraysDelimiters.Matches(typesAsString).Cast<Match>();
			int start = 0;
			int commaIndex = typesAsString.IndexOf(',');
			List<string> paramList = new List<string>();
			while (commaIndex != -1)
			{
				if (!nestedArraysIndexes.Any(m => commaIndex >= m.Index && commaIndex < m.Index + m.Length))
				{
					paramList.Add(typesAsString.Substring(start, commaIndex - start).Trim());
					start = commaIndex + 1;
				}
				commaIndex = typesAsString.IndexOf(',', commaIndex + 1);
			}
			paramList.Add(typesAsString.Substring(start).Trim());
			return paramList;
		}
		
		/// <summary>
		/// For example, void [Asm] NS.T::M(int) gives element type void, declaring assembly Asm,
		/// namespace NS, type T, member M and one int parameter.
		/// </summary>
		public static MemberReferenceSpec ParseMember(string fullName)
		{
			var assemblyName = string.Empty;
			var elementTypeName = string.Empty;
		    var hasParameters = SplitMemberParts(fullName, ref assemblyName, ref elementTypeName, out var parameterTypes, out var memberQualifiedName);

			// Each dotted segment before the type name is a separate namespace capture; A.B.T::M
			// gives captures A and B, type T and member M.
			var memberMatch = Regex.Match(memberQualifiedName, @"(?:(?<namespace>[^.]+)(?:\.))*(?:(?<typename>[^:\.]+))?::(?<membername>[^\(]+)");
			var nameMatch = nameRegex.Match(SafeValueFor(memberMatch, "membername"));

			var declaringType = TypeReferenceSpecFrom(assemblyName, memberMatch);
			var elementType = TypeReferenceSpec.TypeOrWildcard(elementTypeName);
			
			var ret = new MemberReferenceSpec(declaringType,
				SafeValueFor(nameMatch, "name"),
				elementType,
				hasParameters,
				parameterTypes
			);
			ret.GenericArguments = GenericArgumentsFrom(nameMatch);
			return ret;
		}

		/// <summary>
		/// Prefix shapes handled: [Asm] NS.T::M sets the declaring assembly; [Asm] Elem NS.T::M
		/// sets an element type with its assembly; [Asm] Elem [Asm2] NS.T::M sets both; Elem
		/// NS.T::M sets only the element type; Elem [Asm] NS.T::M sets the element type and the
		/// declaring assembly.
		/// </summary>
		private static bool SplitMemberParts(string memberDeclaration, ref string assemblyName, ref string elementTypeName, out string[] parameterTypes, out string memberQualifiedName)
		{
			var prefixParams = prefixAndParametersRegex.Match(memberDeclaration);

			// Parameters count as present whenever parentheses appear, even empty ones, which
			// yield no types.
			var hasParameters = prefixParams.Groups["params"].Success;
			parameterTypes = !hasParameters ? new string[0] : ParameterTypesFrom(prefixParams.Groups["params"].Value.Trim());
		    
			var prefixParts = prefixParams.Groups["prefix"].Value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			var assemblyMatch = assemblyNameRegex.Match(prefixParts[0]);


			// The last space-separated part is always the qualified name, whatever precedes it.
			memberQualifiedName = prefixParts[prefixParts.Length - 1];
			if (HasAssemblyForDeclaringTypeMissingElementType(assemblyMatch, prefixParts))
			{
				assemblyName = assemblyMatch.Groups["assembly_name"].Value.Trim();
			}
			else if (HasAssemblyForElementTypeButNotForDeclaringType(assemblyMatch, prefixParts))
			{
				elementTypeName = '[' + assemblyMatch.Groups["assembly_name"].Value.Trim() + "] " + prefixParts[1];
			}
			else if (IsFullMemberDeclaration(assemblyMatch, prefixParts))
			{
				elementTypeName = '[' + assemblyMatch.Groups["assembly_name"].Value.Trim() + "] " + prefixParts[1];
				assemblyName = assemblyNameRegex.Match(prefixParts[2]).Groups["assembly_name"].Value.Trim();
			}
			// This chain applies only when the first part has no bracketed assembly, and the
			// earlier chain only when it has one, so at most one of them takes effect.
			if (HasElementTypeButNoAssembly(assemblyMatch, prefixParts))
			{
				elementTypeName = prefixParts[0].Trim();
			}
			else if (HasElementTypeAndAssemblyInfoForDeclaringType(assemblyMatch, prefixParts))
			{
				elementTypeName = prefixParts[0].Trim();
				assemblyName = assemblyNameRegex.Match(prefixParts[1]).Groups["assembly_name"].Value.Trim();
			}

			return hasParameters;
		}

		private static bool HasElementTypeAndAssemblyInfoForDeclaringType(Match assemblyMatch, string[] parts)
		{
			return !assemblyMatch.Success && parts.Length == 3;
		}

		private static bool HasElementTypeButNoAssembly(Match assemblyMatch, string[] parts)
		{
			return !assemblyMatch.Success && parts.Length == 2;
		}

		private static bool IsFullMemberDeclaration(Match assemblyMatch, string[] parts)
		{
			return assemblyMatch.Success && parts.Length == 4;
		}

		private static bool HasAssemblyForElementTypeButNotForDeclaringType(Match assemblyMatch, string[] parts)
		{
			return assemblyMatch.Success && parts.Length == 3;
		}

		private static bool HasAssemblyForDeclaringTypeMissingElementType(Match assemblyMatch, string[] parts)
		{
			return assemblyMatch.Success && parts.Length == 2;
		}
		
		static TypeReferenceSpec TypeReferenceSpecFrom(string assemblyName, Match member)
		{
			var separator = ".";
			var namespaces = member.Groups["namespace"].Captures.OfType<Capture>();
			// The namespace regex captures each segment separately, so they are joined back with
			// dots.
			var @namespace = String.Join(separator, namespaces.Select(cp => cp.Value.Trim()));
			return TypeReferenceSpecFrom(assemblyName, @namespace, SafeValueFor(member, "typename"));
		}
		
		/// <summary>
		/// For example, (int, string) gives int and string; blank input gives an empty array.
		/// </summary>
		static string[] ParameterTypesFrom(string parameters)
		{
			if (String.IsNullOrWhiteSpace(parameters)) return new string[] {};
			var paramTypeMatch = Regex.Match(parameters, @"(?:\(\s*(?:\s*(?<param_type>[^,\)]+(?:[,|\.|0..9]*\])?)\s*,?)*\s*\))");
			var captures = paramTypeMatch.Groups["param_type"].Captures.OfType<Capture>();
			return captures.Select(cap => cap.Value.Trim()).ToArray();
		}

		private static TypeReferenceSpec TypeReferenceSpecFrom(string assembly, string @namespace, string typeName)
		{
			// Splits nested type paths at slashes outside generic angle brackets. Outer/Inner
			// returns Inner with DeclaringType Outer, and only Outer gets the assembly and
			// namespace.
			var pathToTypeDef = Regex.Split(typeName, "(?<!\\<[^\\>]*)/");
			var typeReferenceSpec = new TypeReferenceSpec(assembly, @namespace, pathToTypeDef[0]);
			for (var i = 1; i < pathToTypeDef.Length; i++)
			{
				var nestedType = pathToTypeDef[i];
				typeReferenceSpec = new TypeReferenceSpec(null, null, nestedType) {
					DeclaringType = typeReferenceSpec
				};
			}
			
			return typeReferenceSpec;
		}

		/// <summary>
		/// Returns an empty list, never null, when the name has no generic arguments.
		/// </summary>
		private static IList<string> GenericArgumentsFrom(Match memberMatch)
		{
			var genArgGroup = memberMatch.Groups["gen_arg"];
			if (!genArgGroup.Success || genArgGroup.Captures.Count == 0)
				return new List<string>();
			return genArgGroup.Captures.OfType<Capture>().Select(c => c.Value).ToList();
		}
		
		/// <summary>
		/// Group.Value is an empty string for a group that did not take part, so callers need no
		/// Success check.
		/// </summary>
		static string SafeValueFor(Match matches, string groupname)
		{
			return matches.Groups[groupname].Value;
		}
	}
}
