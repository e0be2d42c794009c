using System.Diagnostics;

namespace APIUpdater.Framework.Configuration
{
	public class PropertyGetReplacementConfig : UpdateStepConfig<MemberReferenceSpec>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		string propertyType;
		
		public PropertyGetReplacementConfig(string source, string propertyType) : base(source) => PropertyType = propertyType;
		
		public string PropertyType { get => propertyType; private set => propertyType = value; }
		
		/// <summary>
		/// The replacement is a generic GetComponent call with the property type as its argument on
		/// the same declaring type, typed as the source element type and taking no parameters.
		/// </summary>
		public override IEntityReference Updated { get {
			var replace = new MemberReferenceSpec(Source.DeclaringType, "GetComponent", Source.ElementType, false, new string[0]);
			replace.GenericArguments = new [] { PropertyType };
			return replace;
		} }
		
		public override string ToString()
		{
			return Source + " -> " + Updated;
		}
		
		public override T Accept<T>(IUpdateStepConfigVisitor<T> visitor) {
			return visitor.Visit(this);
		}
	}
}
