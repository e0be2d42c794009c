/*
 * Represents a target CPU architecture as a subclass whose identity is its runtime type. Getters
 * create a new instance on each access, so equality, inequality and hashing compare types, not
 * references.
 */
using System;

namespace Unity.IL2CPP.Common
{
    public abstract class Architecture
    {
        public static Architecture OfCurrentProcess
        {
            get
            {
                // IntPtr.Size is 4 in a 32-bit process and 8 in a 64-bit one, so any size other
                // than 4 yields x64.
                if (IntPtr.Size == 4)
                    return new x86Architecture();
                else
                    return new x64Architecture();
            }
        }

        public static Architecture BestThisMachineCanRun
        {
            get { return new x64Architecture(); }
        }

        /// <summary>
        /// The type must be a concrete Architecture subclass with a public parameterless
        /// constructor, otherwise Activator or the cast throws.
        /// </summary>
        public static Architecture Create(Type architectureType)
        {
            return (Architecture)Activator.CreateInstance(architectureType);
        }

        public abstract int Bits { get; }
        public abstract string Name { get; }

        public static bool operator ==(Architecture left, Architecture right)
        {
            // Two nulls are equal, and a single null never equals an instance.
            if (ReferenceEquals(left, null) || ReferenceEquals(right, null))
                return ReferenceEquals(left, right);
            return left.GetType() == right.GetType();
        }

        public static bool operator !=(Architecture left, Architecture right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            return GetType() == obj.GetType();
        }

        public override int GetHashCode()
        {
            return GetType().GetHashCode();
        }
    }
}
