/*
 * Namespace and type name pair that converts implicitly from a dotted string and joins back with
 * FullName.
 */
namespace APIUpdater.Framework.Configuration
{
    public struct SimpleName
    {
        public string Namespace;
        public string Name;

        private SimpleName(string @namespace, string name)
        {
            Namespace = @namespace;
            Name = name;
        }

        public static implicit operator SimpleName(string fullName)
        {
            // Only the first two segments are kept: 'A.B.C' gives Namespace 'A' and Name 'B'.
            var parts = fullName.Split('.');
            return new SimpleName(parts[0], parts[1]);
        }

        public string FullName
        {
            get { return Namespace + "." + Name; }
        }
    }
}
