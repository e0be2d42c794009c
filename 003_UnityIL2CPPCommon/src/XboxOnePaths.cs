/*
 * Resolves the Xbox One IL2CPP plugin project path, depending on whether a Unity source tree was
 * found.
 */
using NiceIO;

namespace Unity.IL2CPP.Common
{
    public static class XboxOnePaths
    {
        public static NPath PluginProjectPath
        {
            get
            {
                // Without a source tree, the project is looked for beside the IL2CPP root, at
                // <root>/../il2cpp-xboxone/plugin.
                if (!UnitySourceCode.Available)
                    return CommonPaths.Il2CppRoot.Parent.Combine("il2cpp-xboxone/plugin/il2cpp-xboxone.csproj");
                return UnitySourceCode.Paths.UnityRoot.Combine("PlatformDependent/XboxOne/Tools/il2cpp/plugin/il2cpp-xboxone.csproj");
            }
        }
    }
}
