using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace APIUpdater.Framework.Configuration
{
	/// <summary>
	/// A type reference such as "[asm] Ns.Outer/Inner&lt;T&gt;[]": a nested type holds no namespace
	/// or assembly of its own and names its declaring type.
	/// </summary>
	public class TypeReferenceSpec : IEntityReference
	{
		/// <summary>
		/// "*": matches any type.
		/// </summary>
		public static readonly TypeReferenceSpec Wildcard = new TypeReferenceSpec(null, null, "*");

		public TypeReferenceSpec(string assemblyName, string @namespace, string className)
		{
			DefiningAssembly = assemblyName;
			Namespace = @namespace;
			EntityName = className;
		}

		public TypeReferenceSpec(TypeReferenceSpec other) : this(other.DefiningAssembly, other.Namespace, other.EntityName)
		{
			DeclaringType = other.DeclaringType;
			IsArray = other.IsArray;
			IsPointer = other.IsPointer;
			GenericArguments = other.GenericArguments == null ? null : other.GenericArguments.ToList();
		}

		public static bool IsWildcard(string value)
		{
			return value == "*";
		}

		public bool IsWildcard()
		{
			return IsWildcard(EntityName) && !HasNamespace && !HasDeclaringType;
		}

		/// <summary>
		/// An empty name or "*" gives the wildcard; anything else is parsed.
		/// </summary>
		public static TypeReferenceSpec TypeOrWildcard(string typeName)
		{
			if (string.IsNullOrWhiteSpace(typeName) || IsWildcard(typeName.Trim()))
				return Wildcard;
			return ReferenceParser.ParseType(typeName);
		}

		public string DefiningAssembly { get; private set; }
		public string Namespace { get; set; }
		public string EntityName { get; private set; }
		public TypeReferenceSpec DeclaringType { get; set; }
		public bool IsArray { get; set; }
		public bool IsPointer { get; set; }
		public IList<string> GenericArguments { get; set; }

		public bool HasDefiningAssembly { get { return !string.IsNullOrWhiteSpace(DefiningAssembly); } }
		public bool HasNamespace { get { return !string.IsNullOrWhiteSpace(Namespace); } }
		public bool HasDeclaringType { get { return DeclaringType != null; } }

		/// <summary>
		/// The name that reflection knows the type by, e.g. "System.Single" or "Ns.Outer+Inner".
		/// </summary>
		public string FullyQualifiedName
		{
			get { return (HasDeclaringType ? DeclaringType.FullyQualifiedName + "+" : HasNamespace ? Namespace + "." : "") + EntityName; }
		}

		public TypeReferenceSpec CloneWithNamespace(string @namespace)
		{
			return new TypeReferenceSpec(this) { Namespace = @namespace };
		}

		/// <summary>
		/// A wildcard matches any type, and an assembly that is absent or "*" on either side does
		/// not constrain. Namespace, name, array-ness and declaring types must agree.
		/// </summary>
		public bool Matches(TypeReferenceSpec other)
		{
			if (ReferenceEquals(other, null))
				return false;
			if (IsWildcard() || other.IsWildcard())
				return true;
			if (HasDefiningAssembly && other.HasDefiningAssembly && !IsWildcard(DefiningAssembly) && !IsWildcard(other.DefiningAssembly) && DefiningAssembly != other.DefiningAssembly)
				return false;

			return (Namespace ?? string.Empty) == (other.Namespace ?? string.Empty)
				&& EntityName == other.EntityName
				&& IsArray == other.IsArray
				&& HasDeclaringType == other.HasDeclaringType
				&& (!HasDeclaringType || DeclaringType.Matches(other.DeclaringType));
		}

		public bool Matches(IEntityReference other)
		{
			return Matches(other as TypeReferenceSpec);
		}

		public override bool Equals(object obj)
		{
			return obj is TypeReferenceSpec other && ToString() == other.ToString();
		}

		public override int GetHashCode()
		{
			return ToString().GetHashCode();
		}

		/// <summary>
		/// Written in the syntax that ReferenceParser reads back.
		/// </summary>
		public override string ToString()
		{
			var builder = new StringBuilder();
			if (HasDefiningAssembly)
				builder.AppendFormat("[{0}] ", DefiningAssembly);
			if (HasDeclaringType)
				builder.Append(DeclaringType).Append('/');
			else if (HasNamespace)
				builder.Append(Namespace).Append('.');
			builder.Append(EntityName);
			if (GenericArguments != null && GenericArguments.Count > 0)
				builder.AppendFormat("<{0}>", string.Join(",", GenericArguments));
			if (IsArray)
				builder.Append("[]");
			if (IsPointer)
				builder.Append('*');
			return builder.ToString();
		}
	}
}
