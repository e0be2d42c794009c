// Test data: an API assembly whose types and members carry upgradable obsolete markers and
// moved-from markers, read with Mono.Cecil by the tests.
using System;

namespace UnityEngine.Scripting.APIUpdating
{
    /// <summary>
    /// Its constructors keep nothing; only the arguments written into metadata remain.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MovedFromAttribute : Attribute
    {
        public MovedFromAttribute(string sourceNamespace) { }
        public MovedFromAttribute(string sourceNamespace, bool isInDifferentAssembly) { }
    }
}

namespace Api
{
    using UnityEngine.Scripting.APIUpdating;

    /// <summary>
    /// In these markers, the text after "(UnityUpgradable) -&gt;" names the replacement.
    /// </summary>
    [Obsolete("Use NewWidget instead (UnityUpgradable) -> NewWidget")]
    public class OldWidget
    {
        public int Size;
        public void Spin(int times) { }
        public void Wobble() { }
        /// <summary>
        /// A private property that is not carried over to NewWidget.
        /// </summary>
        int Secret { get { return 0; } }
    }

    public class NewWidget
    {
        public int Size;
        public void Spin(int times) { }
    }

    /// <summary>
    /// An internal type with the same members as OldWidget.
    /// </summary>
    internal class HiddenWidget
    {
        public int Size;
        public void Spin(int times) { }
        public void Wobble() { }
    }

    public class Widget
    {
        [Obsolete("Use Size (UnityUpgradable) -> Size")]
        public int size;

        public int Size;

        public string Title { get; set; }

        internal int hidden;

        [Obsolete("Use Spin (UnityUpgradable) -> Spin(System.Int32)")]
        public void Rotate(int times) { }

        public void Spin(int times) { }

        public bool LoadImage(byte[] data) { return true; }

        [Obsolete("Use Make (UnityUpgradable) -> Make()")]
        public static Widget Create() { return null; }

        public static Widget Make() { return null; }

        /// <summary>
        /// Obsolete, but without the upgradable marker.
        /// </summary>
        [Obsolete("Not upgradable")]
        public void Shake() { }

        public class Part
        {
            /// <summary>
            /// This replacement is given as a dotted full path.
            /// </summary>
            [Obsolete("(UnityUpgradable) -> Api.Widget.Title")]
            public string Label { get; set; }
        }
    }

    public class Spinner : Widget
    {
        /// <summary>
        /// A "(*)" parameter list on a derived type, pointing at the inherited Spin.
        /// </summary>
        [Obsolete("(UnityUpgradable) -> Spin(*)")]
        public void Twirl(int times) { }
    }

    [MovedFrom("Api.Legacy")]
    public class Gadget { }

    /// <summary>
    /// An empty source namespace combined with the different-assembly flag.
    /// </summary>
    [MovedFrom("", true)]
    public class Gizmo { }
}
