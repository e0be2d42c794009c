/*
 * Defines the concrete architectures, each fixing only its pointer width in bits and its display
 * name. Because Architecture compares by runtime type, any two instances of the same class are
 * equal.
 */
namespace Unity.IL2CPP.Common
{
    public class x86Architecture : Architecture
    {
        public override int Bits { get { return 32; } }
        public override string Name { get { return "x86"; } }
    }

    public class x64Architecture : Architecture
    {
        public override int Bits { get { return 64; } }
        public override string Name { get { return "x64"; } }
    }

    public class ARMv7Architecture : Architecture
    {
        public override int Bits { get { return 32; } }
        public override string Name { get { return "ARMv7"; } }
    }

    public class ARM64Architecture : Architecture
    {
        public override int Bits { get { return 64; } }
        public override string Name { get { return "ARM64"; } }
    }

    /// <summary>
    /// It is a 32-bit target like x86 and ARMv7, but it is a distinct type and so never equals
    /// either.
    /// </summary>
    public class EmscriptenJavaScriptArchitecture : Architecture
    {
        public override int Bits { get { return 32; } }
        public override string Name { get { return "EmscriptenJavaScript"; } }
    }
}
