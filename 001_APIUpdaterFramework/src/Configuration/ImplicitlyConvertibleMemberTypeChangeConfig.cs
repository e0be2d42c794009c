/*
 * Describes changing a member's declared type to a given runtime Type. At construction it checks
 * that the new type can be cast to the current one, and it builds the rewritten member reference
 * on demand.
 */
using System;
using APIUpdater.Framework.Util;

namespace APIUpdater.Framework.Configuration
{
	public class ImplicitlyConvertibleMemberTypeChangeConfig : UpdateStepConfig<MemberReferenceSpec>
	{
		readonly Type targetType;

		public ImplicitlyConvertibleMemberTypeChangeConfig(string source, Type targetType)
            : base(source)
		{
			this.targetType = targetType;
            // The current element type is looked up by name through Type.GetType, and construction
            // throws ArgumentException when the target type is not castable to it.
            var currentType = Type.GetType(Source.ElementType.FullyQualifiedName);
            if (!targetType.IsCastableTo(currentType))
                throw new ArgumentException(string.Format("Type '{0}' cannot be implicitly converted to '{1}'", targetType.FullName, Source.ElementType));
		}

		public Type TargetType { get { return targetType; } }

        public override string ToString()
		{
			return Source + " -> " + targetType;
		}

		public override T Accept<T> (IUpdateStepConfigVisitor<T> visitor)
		{
			return visitor.Visit (this);
		}

        public override IEntityReference Updated
        {
            get 
            { 
                // The result keeps the declaring type and member name, takes the target type's
                // full name as its element type, and is built as a non-method with no parameter
                // types.
                var updated = new MemberReferenceSpec(Source.DeclaringType, Source.MemberName, ReferenceParser.ParseType(TargetType.FullName), false);
                // Copies the generic arguments into a new list so the result does not share the
                // source's list.
                updated.GenericArguments = new System.Collections.Generic.List<string>(Source.GenericArguments);
                return updated;
            }
        }
	}
}
