/*
 * Describes moving a type to another namespace and optionally to another assembly, with the
 * updated reference keeping the type's name.
 */
namespace APIUpdater.Framework.Configuration
{
	public class MoveToNamespaceConfig : AbstractTypeBasedUpdateConfig
	{
		public MoveToNamespaceConfig(string sourceTypeFQN, string targetnamespace, string newAssemblyName = null) : base(sourceTypeFQN)
		{
			Target = targetnamespace;
			ForceUpdateRound = true;
			NewAssemblyName = newAssemblyName;
		}

		/// <summary>
		/// when provided, the whole new type is placed in the new assembly 
		/// </summary>
		public string NewAssemblyName {get; internal set;}

		public bool IsInDifferentAssembly
		{
			// Only null counts as the same assembly, so an empty string counts as a different one.
			get {return NewAssemblyName != null;}
		}

		public string Target {get;private set;}

		public override IEntityReference Updated 
		{ 
			// Only the namespace changes here: the defining assembly and type name come from the
			// source, and NewAssemblyName is not applied.
			get { return new TypeReferenceSpec(Source.DefiningAssembly, Target, Source.EntityName); } 
		}

		public override V Accept<V>(IUpdateStepConfigVisitor<V> visitor)
		{
			return visitor.Visit(this);
		}

		public override string ToString()
		{
			return Source + " -> " + Target;
		}
	}
}
