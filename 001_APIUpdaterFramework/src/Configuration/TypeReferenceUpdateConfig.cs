/*
 * Describes a rule that swaps every reference to one type for another type. Both sides are type
 * specs. Updated returns the target, and Accept sends the rule to the visitor overload for type
 * replacements.
 */
namespace APIUpdater.Framework.Configuration
{
	/// <summary>
	/// Replaces references to one type with references to another.
	/// </summary>
	public class TypeReferenceUpdateConfig : AbstractTypeBasedUpdateConfig
	{
		public TypeReferenceUpdateConfig(string source, string target) : this(source, target, APIUpdaterType.All)
		{
		}

		public TypeReferenceUpdateConfig(string source, string target, APIUpdaterType updaterType) : base(source, updaterType)
		{
			// The base class parses the source string. The target is parsed here as a type spec.
			Target = ReferenceParser.ParseType(target);
		}

		public TypeReferenceUpdateConfig(TypeReferenceSpec source, TypeReferenceSpec target) : base(source)
		{
			Target = target;
		}

		public TypeReferenceSpec Target { get; private set; }

		public override IEntityReference Updated
		{
			get { return Target; }
		}

		public override V Accept<V>(IUpdateStepConfigVisitor<V> visitor)
		{
			return visitor.Visit(this);
		}
	}
}
