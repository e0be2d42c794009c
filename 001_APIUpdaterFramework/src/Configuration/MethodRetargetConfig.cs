/*
 * Describes turning a call on one type into a call on the type of its first parameter, with the
 * original declaring type becoming the only parameter. An argument index can be added through a
 * chained call.
 */
using System.Linq;
using System.Collections.Generic;

namespace APIUpdater.Framework.Configuration
{
	public class MethodRetargetConfig : MemberReferenceReplacementConfig
	{
		public MethodRetargetConfig(string source, string target, APIUpdaterType updaterType) : base(source, target, updaterType)
		{
		}

		public MethodRetargetConfig(string source, string target) : this(source, target, APIUpdaterType.All)
		{
		}

		public override T Accept<T> (IUpdateStepConfigVisitor<T> visitor)
		{
			return visitor.Visit (this);
		}

        public MethodRetargetConfig ExchangingCallTargetWithArgument(short argumentIndex)
        {
            // Sets the index and returns this so the call can be chained onto construction;
            // without it ArgumentToReplace stays 0.
            this.ArgumentToReplace = argumentIndex;
            return this;
        }

        public override IEntityReference Updated
        {
            get
            {
                // Swaps roles: the first source parameter type becomes the declaring type, and the
                // source declaring type becomes the only parameter, so any other parameters are
                // dropped. Example: a method on A taking (B, C) becomes a method on B taking (A).
                // First() throws InvalidOperationException when the source has no parameters.
                var updated = new MemberReferenceSpec(ReferenceParser.ParseType(Source.ParameterTypes.First()), Source.MemberName, Source.ElementType, true, Source.DeclaringType.ToString());
                // Generic argument names are copied into a new list.
                updated.GenericArguments = new List<string>(Source.GenericArguments);
                return updated;
            }
        }

		public short ArgumentToReplace { get; private set; }
	}
}
