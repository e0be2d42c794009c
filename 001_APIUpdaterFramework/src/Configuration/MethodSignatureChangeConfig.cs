/*
 * Describes removing a method's parameters by zero-based index, where the indexes come from a
 * comma-separated updates string, and builds the reference with those parameters dropped.
 */
using System.Linq;
using System.Collections.Generic;

namespace APIUpdater.Framework.Configuration
{
	public class MethodSignatureChangeConfig : UpdateStepConfig<MemberReferenceSpec>
	{
        public MethodSignatureChangeConfig(string source, string updates) : base (source)
		{
			// Entries starting with "!" give a zero-based parameter index to remove, and other
			// entries are ignored. Example: "!0,!2" applied to (int,string,float) leaves (string).
			string[] changes = updates.Split (',');

            // The query is lazy: int.Parse runs each time Removals is enumerated, so a malformed
            // index throws then rather than in the constructor.
            Removals = changes.Where(update => update.StartsWith("!"))
                 .Select(removal => int.Parse(removal.Substring(1)));
        }

        public override IEntityReference Updated
        {
            get
            {
                // The remaining parameters keep their original order, and the declaring type,
                // name, element type and method flag are carried over.
                var updated = new MemberReferenceSpec(Source.DeclaringType, Source.MemberName, Source.ElementType, Source.IsMethod, Source.ParameterTypes.Where((p, i) => !Removals.Contains(i)).ToArray());
                updated.GenericArguments = new List<string>(Source.GenericArguments);
                return updated;
            }
        }

        public IEnumerable<int> Removals { get; private set; }

		public override string ToString()
		{
            return Source + " removed parameters: " + string.Join(",", Removals);
		}

		public override T Accept<T> (IUpdateStepConfigVisitor<T> visitor)
		{
			return visitor.Visit (this);
		}
	}
}
