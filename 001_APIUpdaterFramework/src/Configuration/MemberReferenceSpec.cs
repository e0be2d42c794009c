/*
 * Describes a member reference as a declaring type, member name, element type, parameter type
 * names and generic argument names, and decides whether two references match or are equal. Matches
 * is the lenient comparison: a "*" member name or parameter matches anything in that place, a
 * wildcard element type matches any element type, and generic-method type parameters are compared
 * by position rather than by name. Equals and GetHashCode are the strict pair used for hashing,
 * and both treat parameter types as a set. Two shared instances are special values: Null fails
 * every match made through IEntityReference, and Wildcard is recognized only by reference
 * identity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace APIUpdater.Framework.Configuration
{
	public class MemberReferenceSpec : IEntityReference
	{
		/// <summary>
		/// Shared null object, returned as the updated reference by MemberReferenceRemoverConfig.
		/// </summary>
		public static MemberReferenceSpec Null = new NullMemberReferenceSpec ();

		private class NullMemberReferenceSpec : MemberReferenceSpec, IEntityReference
		{
			/// <summary>
			/// The four arguments bind to the internal string-based constructor, giving an empty
			/// member name, no parameter types and a declaring type built from null parts.
			/// </summary>
			public NullMemberReferenceSpec() : base(null, null, null, "")
			{
			}

            /// <summary>
            /// Re-implements the interface method explicitly, so matching through IEntityReference
            /// always fails for Null, even against Null itself.
            /// </summary>
            bool IEntityReference.Matches(IEntityReference other)
			{
				return false;
			}
		}

		[Flags]
		public enum ReferenceSubcomponent
		{
			/// <summary>
			/// All combines the six flags. InternalToString reads every flag except TypeName, and
			/// IsWildcard(component) reads only MemberName.
			/// </summary>
			All = ElementType | Namespace | TypeName | MemberName | ParameterTypes | DefiningAssembly,
			ElementType = 1 << 0,
			Namespace = 1 << 1,
			TypeName = 1 << 2,
			MemberName = 1 << 3,
			ParameterTypes = 1 << 4,
			DefiningAssembly = 1 << 5
		}

		/// <summary>
		/// Built with an empty member name rather than "*"; IsWildcard() recognizes it only by
		/// identity, so an instance with the same parts is not a wildcard.
		/// </summary>
		public static readonly MemberReferenceSpec Wildcard = new MemberReferenceSpec(memberName: "");

        /// <summary>
        /// ToList gives the copy its own parameter and generic argument lists, while DeclaringType
        /// and ElementType point to the same objects as the original.
        /// </summary>
        internal MemberReferenceSpec(MemberReferenceSpec other)
        {
            MemberName = other.MemberName;
            IsMethod = other.IsMethod;
            ElementType = other.ElementType;
            ParameterTypes = other.ParameterTypes.ToList();
            DeclaringType = other.DeclaringType;
            GenericArguments = other.GenericArguments.ToList();
        }

		public MemberReferenceSpec(TypeReferenceSpec declaringType, string memberName, TypeReferenceSpec elementType, bool isMethod = false, params string[] paramTypes)
		{
            DeclaringType = declaringType;
            // A null member name becomes empty, so comparisons on MemberName never see null.
            MemberName = memberName ?? string.Empty;
            ElementType = elementType;
            // The params array is stored as given; calling without parameter types yields an empty
            // array.
            ParameterTypes = paramTypes;
			IsMethod = isMethod;
            GenericArguments = new List<string>();
        }

        internal MemberReferenceSpec(string assembly = null, string ns = null, string typename = null, string memberName = "", string elementTypeName = null, IEnumerable<string> paramTypes = null, bool isMethod = false)
        {
            DeclaringType = new TypeReferenceSpec(assembly, ns, typename);
            MemberName = memberName;
            ElementType = TypeReferenceSpec.TypeOrWildcard(elementTypeName);
            // Null or empty parameter lists become an empty array, so MatchParameters can
            // enumerate them without a null check.
            ParameterTypes = (paramTypes == null || !paramTypes.Any()) ? new string[0] : paramTypes;
			IsMethod = isMethod;
            GenericArguments = new List<string>();
        }

		public bool IsWildcard()
		{
			return ReferenceEquals(this, MemberReferenceSpec.Wildcard);
		}

		public bool IsWildcard(ReferenceSubcomponent component)
		{
            // Only the member name can be a wildcard component, and only when it is exactly "*".
            if(component == ReferenceSubcomponent.MemberName) return IsWildcard(MemberName);
            return false;
		}

        internal static bool IsWildcard(string value)
        {
            return value == "*";
        }

		public bool IsMethod { get; private set; }
        public string MemberName { get; private set; }
        public IList<string> GenericArguments { get; set; }
        public bool HasGenericArguments { get { return GenericArguments != null && GenericArguments.Count > 0; } }
        public TypeReferenceSpec ElementType { get; private set; }
        public TypeReferenceSpec DeclaringType { get; internal set; }
        public IEnumerable<string> ParameterTypes { get; set; }

        bool IEntityReference.Matches(IEntityReference other)
		{
			var asMemberReferenceSpec = other as MemberReferenceSpec;
			if (asMemberReferenceSpec == null)
				return false;

			return Matches(asMemberReferenceSpec);
		}

		public bool Matches(MemberReferenceSpec other)
		{
			// After the null and identity checks the runtime types must be identical, so a plain
			// spec never matches an instance of a subclass such as Null through this method.
			if (ReferenceEquals(null, other)) return false;
			if (ReferenceEquals(this, other)) return true;
			if (other.GetType() != GetType()) return false;

			if (!MatchParameters(this, other))
				return false;

            // All three parts must agree. The member name passes if the names are equal or either
            // side is "*", so A::* matches A::Foo when the parameters and element type also pass.
            return ElementTypeMatches(other) && DeclaringType.Matches(other.DeclaringType) && 
                ((string.Equals(MemberName, other.MemberName)) || this.IsWildcard(ReferenceSubcomponent.MemberName) || other.IsWildcard(ReferenceSubcomponent.MemberName));
		}

        private bool ElementTypeMatches(MemberReferenceSpec other)
        {
            // Reference equality also covers both element types being null, while a single null
            // fails.
            if (ReferenceEquals(ElementType, other.ElementType)) return true;
            if (ElementType == null || other.ElementType == null) return false;

            if (ElementType.IsWildcard() || other.ElementType.IsWildcard()) return true;

            // For two generic methods, an element type named after a generic parameter is compared
            // by its position in GenericArguments. Example: lhs args [T] returning T and rhs args
            // [U] returning U both give index 0 and match; if only one side returns a generic
            // parameter, the indexes differ (-1 vs 0) and matching fails.
            if(IsMethod && HasGenericArguments && other.IsMethod && other.HasGenericArguments)
            {
                var leftIndex = GenericArguments.IndexOf(ElementType.EntityName);
                var rightIndex = other.GenericArguments.IndexOf(other.ElementType.EntityName);
                if(leftIndex != -1 || rightIndex != -1) return leftIndex == rightIndex;
            }


            // Element types that are not generic parameters fall back to TypeReferenceSpec
            // matching.
            return ElementType.Matches(other.ElementType);
        }

		private bool MatchParameters(MemberReferenceSpec lhs, MemberReferenceSpec rhs)
		{
			var rightParameterTypes = rhs.ParameterTypes.GetEnumerator();
			var leftParameterTypes = lhs.ParameterTypes.GetEnumerator();
			var rightTypeOk = rightParameterTypes.MoveNext();
			var leftTypeOk = leftParameterTypes.MoveNext();

			while (leftTypeOk && rightTypeOk)
			{
				// A pair of parameters passes when either name is "*", the strings are equal, both
				// are generic parameters at the same position, or their parsed types match.
				if (!IsWildcard(leftParameterTypes.Current) && !IsWildcard(rightParameterTypes.Current) && leftParameterTypes.Current != rightParameterTypes.Current)
                    if(!MatchGenericType(lhs, leftParameterTypes.Current, rhs, rightParameterTypes.Current) && !MatchesTypes(leftParameterTypes.Current, rightParameterTypes.Current)) 
                        return false;

				rightTypeOk = rightParameterTypes.MoveNext();
				leftTypeOk = leftParameterTypes.MoveNext();
			}

			// Both enumerators must run out together, so lists of different length never match,
			// and "*" stands for exactly one parameter. Example: (int,*) matches (int,string), but
			// (int) does not match (int,string).
			return rightTypeOk == leftTypeOk;
		}

        private bool MatchesTypes(string left, string right)
        {
            // Parses both names into type references and defers to TypeReferenceSpec.Matches.
            return ReferenceParser.ParseType(left).Matches(ReferenceParser.ParseType(right));
        }

        private bool MatchGenericType(MemberReferenceSpec lhs, string left, MemberReferenceSpec rhs, string right)
        {
            if (!lhs.IsMethod || !rhs.IsMethod) return false;
            if (!lhs.HasGenericArguments || !rhs.HasGenericArguments) return false;

            // Both names must be generic parameters at the same index; names absent from the
            // generic arguments are left to the type comparison.
            var leftIndex = lhs.GenericArguments.IndexOf(left);
            return leftIndex != -1 && leftIndex == rhs.GenericArguments.IndexOf(right);
        }

		protected bool Equals(MemberReferenceSpec other)
		{
            // Parameter types are compared as sets through Except in both directions, so order and
            // duplicates are ignored and (int,string) equals (string,int,int). IsMethod and
            // GenericArguments take no part in equality.
            return DeclaringType.Equals(other.DeclaringType) && string.Equals(MemberName, other.MemberName) && Equals (ElementType, other.ElementType) &&
                !ParameterTypes.Except(other.ParameterTypes).Any() && !other.ParameterTypes.Except(ParameterTypes).Any();
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			// Runtime types must be identical, so Null never equals an ordinary spec with the same
			// parts.
			if (obj.GetType() != GetType()) return false;
			return Equals((MemberReferenceSpec) obj);
		}

		public override int GetHashCode()
		{
			// unchecked lets the multiply-and-xor chain wrap on overflow instead of throwing.
			unchecked
			{
        int hashCode = DeclaringType.GetHashCode();

				hashCode = (hashCode*397) ^ (MemberName == null ? 0 : MemberName.GetHashCode());
        hashCode = (hashCode * 397) ^ (ElementType == null ? 0 : ElementType.GetHashCode());
        // Hashes the parameter types as a set, as Equals compares them.
        hashCode = (hashCode * 397) ^ (ParameterTypes ==  null ? 0 : ParameterTypes.Distinct().Aggregate(0, (hash, type) => hash ^ (type == null ? 0 : type.GetHashCode())));

				return hashCode;
			}
		}


        public override string ToString()
        {
            return InternalToString(ReferenceSubcomponent.All);
        }
		

        private string InternalToString(ReferenceSubcomponent options)
        {
            // The shared Wildcard prints as "*" whatever its parts hold.
            if (this.IsWildcard())
                return "*";

            // Parts are appended as element type, [assembly], namespace with a trailing dot,
            // declaring type name, ::member and the parenthesized parameter list. For example, an
            // element type printing as R gives R [Asm] N.T::M(int,string).
            var builder = new StringBuilder();

            if (IsSubcomponentSpecified(options, ReferenceSubcomponent.ElementType))
                builder.AppendFormat("{0} ", ElementType);

            // The assembly, namespace and member name are skipped when null or whitespace; the
            // declaring type name is always written.
            if (IncludeInToString(ReferenceSubcomponent.DefiningAssembly, options, DeclaringType.DefiningAssembly))
                builder.AppendFormat("[{0}] ", DeclaringType.DefiningAssembly);

            if (IncludeInToString(ReferenceSubcomponent.Namespace, options, DeclaringType.Namespace))
                builder.AppendFormat("{0}.", DeclaringType.Namespace);

            builder.Append(DeclaringType.EntityName);

            if (IncludeInToString(ReferenceSubcomponent.MemberName, options, MemberName))
                builder.AppendFormat("::{0}", MemberName);


            // An empty parameter list prints no parentheses at all.
            if ((options & MemberReferenceSpec.ReferenceSubcomponent.ParameterTypes) != 0 && ParameterTypes.Any())
                builder.AppendFormat("({0})", string.Join(",", ParameterTypes.Select(t => t.ToString())));

            return builder.ToString();
        }

        static bool IncludeInToString(ReferenceSubcomponent options, ReferenceSubcomponent optionToCheck, string memberToAppend)
        {
            // The test is a bitwise AND, so it makes no difference which of the first two
            // arguments holds the option set.
            return IsSubcomponentSpecified(options, optionToCheck) && !String.IsNullOrWhiteSpace(memberToAppend); 
        }

        private static bool IsSubcomponentSpecified(MemberReferenceSpec.ReferenceSubcomponent options, MemberReferenceSpec.ReferenceSubcomponent optionToCheck)
        {
            return (options & optionToCheck) != 0;
        }

    }
}
