/*
 * Marks a member reference for removal; its updated reference is the shared
 * MemberReferenceSpec.Null.
 */
namespace APIUpdater.Framework.Configuration
{
	public class MemberReferenceRemoverConfig : UpdateStepConfig<MemberReferenceSpec>
	{
		public MemberReferenceRemoverConfig(string source) : base (source)
		{
		}

		public override T Accept<T> (IUpdateStepConfigVisitor<T> visitor)
		{
			return visitor.Visit (this);
		}

        public override IEntityReference Updated
        {
            // Null's IEntityReference.Matches returns false for any input, so this updated
            // reference matches nothing.
            get { return MemberReferenceSpec.Null; }
        }
	}
}
