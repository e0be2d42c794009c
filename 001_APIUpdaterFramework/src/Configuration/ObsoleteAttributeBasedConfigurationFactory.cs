/*
 * Builds an update configuration by reading an assembly with Mono.Cecil and turning attributes on
 * its types, fields, properties and methods into update steps. The factory either loads the
 * assembly from a path, with a resolver that searches the directories of that assembly and of its
 * references, or takes an AssemblyDefinition that is already loaded. Both paths pass the assembly
 * to ConfigurationCollector, a visitor that appends one step per qualifying member to a list,
 * which then becomes a ConfigurationProvider. The provider and the last loaded path live in static
 * fields, so every instance exposes the most recently built configuration and a repeat load of the
 * same path is skipped.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using APIUpdater.Framework.Util;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Cecil.Mdb;
using Mono.Cecil.Pdb;
using Unity.Cecil.Visitor;

namespace APIUpdater.Framework.Configuration
{
	public class ObsoleteAttributeBasedConfigurationFactory : IConfigurationFactory
	{
		/// <summary>
		/// Shared by all instances: the Configuration property reads and writes this field, so
		/// building a second factory changes what earlier instances return.
		/// </summary>
		static IConfigurationProvider provider;
		/// <summary>
		/// Path of the assembly the static provider was last read from; set to null by the
		/// AssemblyDefinition constructor.
		/// </summary>
		static String containerAssemblyPath;
		
		public ObsoleteAttributeBasedConfigurationFactory(string pathToAssemblyWithAttr, params string[] references)
		{
			// For the same path as the last read, the existing static provider is kept and nothing
			// is loaded, even if the file has changed on disk since.
			if (containerAssemblyPath == pathToAssemblyWithAttr) return;
			
			using var resolver = new DefaultAssemblyResolver();
			// Dependencies are looked up next to the assembly itself and next to each reference
			// file, so the references are used only for their directories.
			resolver.AddSearchDirectory(Path.GetDirectoryName(pathToAssemblyWithAttr));
			foreach (var reference in references)
			{
				resolver.AddSearchDirectory(Path.GetDirectoryName(reference));
			}
			
			ReaderParameters parameters = new ReaderParameters() { AssemblyResolver = resolver };
			// The resolver and the assembly are both disposed when the constructor ends, so
			// collection has to finish before then.
			using var assembly = AssemblyDefinition.ReadAssembly(pathToAssemblyWithAttr, parameters);
			CollectConfigurationFrom(assembly);
			// Recorded only after collection returns, so a read that throws leaves the cache
			// pointing at the previous path.
			containerAssemblyPath = pathToAssemblyWithAttr;
		}
		
		/// <summary>
		/// This constructor clears the cached path, so a later path-based constructor always reads
		/// again.
		/// </summary>
		public ObsoleteAttributeBasedConfigurationFactory(AssemblyDefinition assembly)
		{
			containerAssemblyPath = null;
			CollectConfigurationFrom(assembly);
		}
		
		/// <summary>
		/// Without DEBUG defined, calls to this method are removed at compile time. It picks a PDB
		/// symbol reader when a .pdb sits beside the assembly, otherwise an MDB reader for the
		/// assembly path plus .mdb.
		/// </summary>
		[Conditional("DEBUG")]
		void ReportSourcePathsInDebugMode(ReaderParameters parameters, string assemblyPath)
		{
			var pdbFullPath = Path.ChangeExtension(assemblyPath, ".pdb");
			if (File.Exists(pdbFullPath))
			{
				parameters.SymbolReaderProvider = new PdbReaderProvider();
			}
			else if (File.Exists(assemblyPath + ".mdb"))
				parameters.SymbolReaderProvider = new MdbReaderProvider();
		}
		
		public IConfigurationProvider Configuration { get { return provider; } private set { provider = value; } }
		
		/// <summary>
		/// Runs the collector over the whole assembly, then copies the gathered steps into an array
		/// for a new provider.
		/// </summary>
		void CollectConfigurationFrom(AssemblyDefinition assembly)
		{
			var updateSteps = new List<IUpdateStepConfig>();
			assembly.Accept(new ConfigurationCollector(updateSteps));
			Configuration = new ConfigurationProvider(updateSteps.ToArray());
		}
	}
	
	/// <summary>
	/// Visitor that turns types, fields, properties and methods carrying the updater's obsolete
	/// attribute, and types carrying a moved-from attribute, into update steps added to the
	/// caller's list.
	/// </summary>
	class ConfigurationCollector : Visitor
	{
		readonly IList<IUpdateStepConfig> collectTo;
		
		public ConfigurationCollector(IList<IUpdateStepConfig> collectTo) => this.collectTo = collectTo;
		
		protected override void Visit(TypeDefinition typeDefinition, Context context)
		{
			base.Visit(typeDefinition, context);
			CollectTypeIfAppropriated(typeDefinition,
				(source, target) => new TypeReferenceUpdateConfig(source.AsReferenceSpec(), target)
			);
		}
		
		protected override void Visit(FieldDefinition fieldDefinition, Context context)
		{
			base.Visit(fieldDefinition, context);
			CollectMemberIfAppropriated(fieldDefinition,
				(source, target) => new MemberReferenceReplacementConfig(source.AsReferenceSpec(), target, APIUpdaterType.All)
			);
		}
		
		protected override void Visit(PropertyDefinition propertyDefinition, Context context)
		{
			base.Visit(propertyDefinition, context);
			CollectMemberIfAppropriated(propertyDefinition,
				(source, target) => new MemberReferenceReplacementConfig(source.AsReferenceSpec(), target, APIUpdaterType.All)
			);
		}
		
		protected override void Visit(MethodDefinition methodDefinition, Context context)
		{
			base.Visit(methodDefinition, context);
			// Methods are described with ReferenceParserOptions.None, while fields and properties
			// use the default AsReferenceSpec overload.
			CollectMemberIfAppropriated(methodDefinition, 
				(source, target) => new MemberReferenceReplacementConfig(source.AsReferenceSpec(ReferenceParserOptions.None), target, APIUpdaterType.All)
			);
		}
		
		/// <summary>
		/// A type's obsolete target wins; the moved-from attribute is consulted only when that
		/// target is missing or blank, and without either attribute nothing is added.
		/// </summary>
		void CollectTypeIfAppropriated<T>(T entity, Func<T, TypeReferenceSpec, IUpdateStepConfig> instantiator) where T : IMemberDefinition
		{
			var target = UpdateTargetAsStringFromObsoleteAttribute(entity);
			if (String.IsNullOrWhiteSpace(target))
			{
				var movedFromAttribute = entity.GetMovedFromAttribute();
				if (movedFromAttribute == null)
					return;
				// The first constructor argument is the old namespace. For example, Old.Ns with
				// type Foo gives Old.Ns.Foo, and an empty namespace leaves just Foo.
				var oldNamespace = movedFromAttribute.ConstructorArguments[0].Value.ToString().Trim();
				var oldName = !String.IsNullOrEmpty(oldNamespace) ? oldNamespace + "." + entity.Name : entity.Name;
				// The double cast relies on the type Visit being the only caller, so the entity
				// here is always a TypeDefinition.
				var definingType = (TypeDefinition) (object) entity;
				var newAssembly = NewAssemblyNameFrom(movedFromAttribute, definingType.Module.Assembly);
				var step = new MoveToNamespaceConfig(oldName, definingType.Namespace, newAssembly);
				collectTo.Add(step);
			}
			else
			{
				var targetType = ParseTargetType(entity, target);
				var result = instantiator(entity, targetType);
				collectTo.Add(result);
			}
		}

		/// <summary>
		/// The optional second constructor argument, read as a Boolean from its string form,
		/// decides whether the step records the defining assembly's simple name; with one argument
		/// or false, the result is null.
		/// </summary>
		static String NewAssemblyNameFrom(CustomAttribute movedFromAttribute, AssemblyDefinition definingAssembly)
		{
			if (movedFromAttribute.ConstructorArguments.Count < 2) return null;
			return Boolean.Parse(movedFromAttribute.ConstructorArguments[1].Value.ToString())
				? definingAssembly.Name.Name : null;
		}

		[Conditional("DEBUG")]
		void AddDebugInformation(IUpdateStepConfig updateStepConfig, IMemberDefinition entity)
		{
			IUpdateStepConfigDebug debuggableStep = (IUpdateStepConfigDebug)updateStepConfig;
			debuggableStep.DebugInformation = TryFindingSourcePath(entity);
		}
		
		/// <summary>
		/// Scans method bodies that have debug information for sequence points and formats a
		/// document path as a space plus the path in parentheses; returns null for members that are
		/// not types.
		/// </summary>
		string TryFindingSourcePath(IMemberDefinition entity)
		{
			var typeDefinition = entity as TypeDefinition;
			if (typeDefinition == null) return null;
			SequencePoint firstSeqPoint = null;
			foreach (var method in typeDefinition.Methods)
			{
				if (method.HasBody && method.DebugInformation != null)
				{
					foreach (var instruction in method.Body.Instructions)
					{
						firstSeqPoint = method.DebugInformation.GetSequencePoint(instruction);
						if (firstSeqPoint != null) break;
					}
				}
				else continue;
			}
			if (firstSeqPoint == null) return null;
			return String.Format(" ({0})", firstSeqPoint.Document.Url);
		}

		/// <summary>
		/// Members produce a step only from the obsolete target; unlike types, they have no
		/// moved-from fallback.
		/// </summary>
		void CollectMemberIfAppropriated<T>(T entity, Func<T, MemberReferenceSpec, IUpdateStepConfig> instantiator) where T : IMemberDefinition
		{
			var target = UpdateTargetAsStringFromObsoleteAttribute(entity);
			if (String.IsNullOrWhiteSpace(target)) return;
			var source = MapILMemberSyntaxToCSharp(entity, target);
			collectTo.Add(instantiator(entity, source));
		}
		
		private static String UpdateTargetAsStringFromObsoleteAttribute(IMemberDefinition entity)
		{
			var updateAttribute = entity.APIUpdaterObsoleteAttribute();
			if (updateAttribute == null) return null;
			// The attribute's first constructor argument is cast to string and passed through
			// UpgradableAttributeTarget; callers then test the result for blank.
			return ((string)updateAttribute.ConstructorArguments[0].Value).UpgradableAttributeTarget();
		}

		/// <summary>
		/// A bare target is placed in the namespace of the type returned by NamespaceProviderFor.
		/// For a type in A.B with target Foo, the result parses A.B.Foo. The target is kept as
		/// written when it names an assembly or a namespace, or when that namespace is blank; an
		/// entity that is not a TypeReference yields null.
		/// </summary>
		TypeReferenceSpec ParseTargetType(IMemberDefinition entity, string targetAsString)
		{
			var typeReference = entity as TypeReference;
			if (typeReference == null) return null;
			typeReference = typeReference.NamespaceProviderFor();
			var target = targetAsString.ParseType();
			if (String.IsNullOrWhiteSpace(typeReference.Namespace)) return target;
			if (target.HasDefiningAssembly) return target;
			if (target.HasNamespace) return target;
			return ReferenceParser.ParseType(typeReference.Namespace + "." + targetAsString);
		}

		/// <summary>
		/// Turns the target text into a member spec and settles which type declares it. Static
		/// members keep the parsed declaring type and borrow the original namespace when the target
		/// has none. Instance members are searched on the target type and its bases; if the member
		/// is found on a type with a different name, the spec is rebuilt on that type with a
		/// wildcard element type and no parameter list.
		/// </summary>
		MemberReferenceSpec MapILMemberSyntaxToCSharp(IMemberDefinition originalMember, string targetMemberName)
		{
			var mapMethodNameSyntax = MapMethodInCSharpSyntaxToILSyntax(originalMember, targetMemberName);
			var targetMember = mapMethodNameSyntax.Parse();
			if (originalMember.IsStatic())
			{
				if (targetMember.DeclaringType.HasNamespace
						|| String.IsNullOrWhiteSpace(originalMember.DeclaringType.Namespace))
					return targetMember;
				return new MemberReferenceSpec(targetMember)
				{
					DeclaringType = targetMember.DeclaringType.CloneWithNamespace(originalMember.DeclaringType.Namespace)
				};
			}
			var declaringType = FindDeclaringType(targetMember, originalMember.DeclaringType);
			if (declaringType is null)
			{
				if (targetMember.DeclaringType.HasNamespace
						|| String.IsNullOrWhiteSpace(originalMember.DeclaringType.Namespace))
					return targetMember;

				return new MemberReferenceSpec(targetMember) {
					DeclaringType = new TypeReferenceSpec(targetMember.DeclaringType) {
						Namespace = originalMember.DeclaringType.Namespace
					}
				};
			}
			
			// Found on the type named in the target, so the parsed spec is kept with its element
			// type and parameters.
			if (declaringType.Name == targetMember.DeclaringType.EntityName)
				return targetMember;

			return new MemberReferenceSpec(
				ReferenceParser.ParseType(declaringType.FullName), 
				targetMember.MemberName,
				TypeReferenceSpec.Wildcard,
				false,
				new string[0]
			);
		}

		/// <summary>
		/// Starts from the original declaring type when its spec matches the target's declaring
		/// type; otherwise it resolves the target's declaring type in the original module and
		/// returns null if that fails. It then walks BaseType upward, checking methods (only for
		/// method targets), then properties, then fields, and returns the type that defines the
		/// first match. SingleOrDefault throws if one type has more than one matching member.
		/// </summary>
		TypeReference FindDeclaringType(MemberReferenceSpec member, TypeReference declaringType)
		{
			var declaringTypeRef = declaringType;
			if (!declaringType.AsReferenceSpec().Matches(member.DeclaringType))
			{
				declaringTypeRef = member.DeclaringType.AsTypeReference(declaringType.Module, declaringType.Scope).Resolve();
				if (declaringTypeRef is null)
				{
					return null;
				}
			}

			var toBeFound = member.IgnoringQualification();
			while (declaringTypeRef != null)
			{
				var type = declaringTypeRef.Resolve();
				if (toBeFound.IsMethod)
				{
					var method = type.Methods.SingleOrDefault(m => m.AsReferenceSpec(ReferenceParserOptions.None).Matches(toBeFound));
					if (method != null)
						return method.DeclaringType;
				}
				var property = type.Properties.SingleOrDefault(m => m.AsReferenceSpec().Matches(toBeFound));
				if (property != null)
					return property.DeclaringType;
				var field = type.Fields.SingleOrDefault(m => m.AsReferenceSpec().Matches(toBeFound));
				if (field != null)
					return field.DeclaringType;
				declaringTypeRef = type.BaseType;
			}
			return null;
		}

		/// <summary>
		/// Finds the member-name token and turns the last dot before its end into ::. For
		/// Foo.Bar(int), the token Foo.Bar ends at 7 and the dot at 3 becomes ::, giving
		/// Foo::Bar(int). With no dot, as in Bar, the original declaring type's full name is
		/// prefixed, giving NS.T::Bar.
		/// </summary>
		private static string MapMethodInCSharpSyntaxToILSyntax(IMemberDefinition member, string targetMemberName)
		{
			var memberDeclaration = System.Text.RegularExpressions.Regex.Match(targetMemberName, @"(^|\s+)(?=\w)(?<MEMBERNAME>[^\(\s]+)(?=\s?\(|$)")
			                        			.Groups["MEMBERNAME"];
			
			if (!memberDeclaration.Success)
			{
				throw new Exception("THIS CODE PATH NEVER EXECUTES");
			}

			// Math.Min keeps the search start below the string length, as LastIndexOf requires;
			// for Bar, the end 3 is clamped to 2.
			return ReplaceMemberSeparator(targetMemberName, member.DeclaringType.FullName,
				Math.Min(memberDeclaration.Index + memberDeclaration.Length, targetMemberName.Length - 1));
		}
		
		private static string ReplaceMemberSeparator(string memberName, string typeName, int start)
		{
			var methodSeparator = memberName.LastIndexOf('.', start);
			return methodSeparator != -1
				? memberName.Remove(methodSeparator, 1).Insert(methodSeparator, "::")
				: typeName + "::" + memberName;
		}
	}
}
