/*
 * Loads the API assemblies from their paths with Mono.Cecil, runs three validators over the rule
 * set and gathers all their messages into one list. The type and member validators get this object
 * as their context. Through it they resolve type specs against the loaded assemblies and map types
 * through the rule set's type replacements. The transitive validator sees only the rule set.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using APIUpdater.Framework.Util;
using Mono.Cecil;

namespace APIUpdater.Framework.Configuration.Validator
{
	/// <summary>
	/// Validates a rule set against the API assemblies it updates to: type updates, member updates
	/// and chains of updates.
	/// </summary>
	public class ConfigurationValidator : IConfigurationValidatorContext
	{
		private readonly IConfigurationProvider _config;
		private readonly IList<AssemblyDefinition> _assemblies;

		public ConfigurationValidator(IConfigurationProvider config, IEnumerable<string> apiAssemblyPaths, IList<IEntityReference> exemptions = null)
		{
			_config = config;
			var paths = apiAssemblyPaths.ToArray();
			// One resolver serves every read and searches each distinct folder of the given
			// assemblies, so references between them can resolve.
			var resolver = new DefaultAssemblyResolver();
			foreach (var directory in paths.Select(Path.GetDirectoryName).Distinct())
				resolver.AddSearchDirectory(directory);
			_assemblies = paths.Select(p => AssemblyDefinition.ReadAssembly(p, new ReaderParameters { AssemblyResolver = resolver })).ToList();
			// Without exemptions, the white list starts empty.
			WhiteList = new UpdateConfigurationExemption(exemptions ?? new List<IEntityReference>());
		}

		public UpdateConfigurationExemption WhiteList { get; private set; }

		public IEnumerable<string> Validate()
		{
			var validators = new IUpdateValidator[] { new TypeUpdatesValidator(this), new MemberUpdatesValidator(this), new TransitiveUpdatesValidator() };
			// ToList runs every validator at once. Messages come in validator order: types, then
			// members, then chains.
			return validators.SelectMany(v => v.Validate(_config)).ToList();
		}

		/// <summary>
		/// A spec naming an assembly is looked up in that assembly only.
		/// </summary>
		public TypeDefinition ResolveTypeSpec(TypeReferenceSpec type)
		{
			// The first matching type of any module wins. A wildcard spec names no assembly, so it
			// yields the first type of the first loaded assembly.
			return _assemblies
				.Where(a => !type.HasDefiningAssembly || TypeReferenceSpec.IsWildcard(type.DefiningAssembly) || a.Name.Name == type.DefiningAssembly)
				.SelectMany(a => a.Modules)
				.SelectMany(m => m.GetTypes())
				.FirstOrDefault(t => t.AsReferenceSpec().Matches(type));
		}

		public TypeReferenceSpec FindTypeReplacementFor(TypeReferenceSpec type)
		{
			// Only the first replacement whose source matches counts.
			var replacement = _config.TypesToReplace.FirstOrDefault(t => t.Source.Matches(type));
			return replacement == null ? null : replacement.Target;
		}

		public TypeReference TypeFor(TypeReference type)
		{
			var replacement = FindTypeReplacementFor(type.AsReferenceSpec());
			// A type with no replacement comes back as it was.
			return replacement == null ? type : replacement.AsTypeReference(type.Module, type.Scope);
		}
	}
}
