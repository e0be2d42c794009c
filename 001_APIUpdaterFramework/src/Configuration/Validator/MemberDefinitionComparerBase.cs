using System;
using System.Collections.Generic;
using Mono.Cecil;

namespace APIUpdater.Framework.Configuration.Validator
{
	/// <summary>
	/// Equality used to pair members across two type versions. Members are equal when the names
	/// match, the element types match after the resolver maps them, and the subclass check passes.
	/// </summary>
	public abstract class MemberDefinitionComparerBase<T> : IEqualityComparer<T> where T : class, IMemberDefinition
	{
		private readonly Func<TypeReference, TypeReferenceSpec> replacementResolver;

		protected MemberDefinitionComparerBase(Func<TypeReference, TypeReferenceSpec> replacementResolver)
		{
			this.replacementResolver = replacementResolver;
		}

		protected TypeReferenceSpec ResolveMappedTypeName(TypeReference t)
		{
			return this.replacementResolver(t);
		}

		public abstract TypeReference ElementTypeOf(T member);

		#region Implementation of IEqualityComparer<T>

		bool IEqualityComparer<T>.Equals(T x, T y)
		{
			//If the two references are the same object, we can skip the rest.
			if (object.ReferenceEquals(x, y))
				return true;

			if (y == null || x == null)
				return false;

			if (x.Name != y.Name)
				return false;

			// Both sides go through the resolver, so a member whose type was replaced between
			// versions still equals its counterpart.
			var elementType = this.replacementResolver(this.ElementTypeOf(x));
			var otherElementType = this.replacementResolver(this.ElementTypeOf(y));

			//Element type doesn't match? We hit the road.
			if (elementType.Matches(otherElementType) == false)
				return false;

			return this.SpecificValidation(x, y);
		}

		/// <summary>
		/// Extension point for the comparer classes. We do not use a virtual equals as we want to perform
		/// generic validation and specific validation depending on implementing class.
		/// </summary>
		protected virtual bool SpecificValidation(T target, T source)
		{
			return true;
		}
		
		/// <summary>
		/// The hash uses only the name, which Equals also requires, so members that compare equal
		/// always share a hash.
		/// </summary>
		int IEqualityComparer<T>.GetHashCode(T obj)
		{
			return obj.Name.GetHashCode();
		}

		#endregion
	}
}
