/*
 * Describes a replacement that keeps the source member's declaring type, name and element type but
 * turns it into a generic call with the single type argument T.
 */
using System.Diagnostics;

namespace APIUpdater.Framework.Configuration
{
	public class StringBasedMethodReplacerConfig : UpdateStepConfig<MemberReferenceSpec>
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		string targetNamespace;
		
		public StringBasedMethodReplacerConfig(string source, string targetNamespace = "") : base(source) => TargetNamespace = targetNamespace;
		
		public override T Accept<T>(IUpdateStepConfigVisitor<T> visitor) {
			return visitor.Visit(this);
		}
		
		public string TargetNamespace { get => targetNamespace; private set => targetNamespace = value; }
		
		public override IEntityReference Updated {
			get {
				// Marked as having parameters, with an empty list.
				var updatedMethodSpec  = new MemberReferenceSpec(Source.DeclaringType, Source.MemberName, Source.ElementType, true, new string[0]);
				updatedMethodSpec.GenericArguments = new [] { "T" };
				return updatedMethodSpec;
			}
		}
	}
}
