/*
 * Points IL2CPP_ROOT at the given folder, then prints labelled values from the library's path,
 * Mono install, profile and architecture lookups. Each value comes from a delegate run inside
 * Show. A lookup that throws prints its exception type and message instead of ending the run.
 * Sequences other than strings print as bracketed lists.
 */
using System;
using System.IO;
using System.Linq;
using Unity.IL2CPP.Common;
using Unity.IL2CPP.Common.Profiles;

// Prints what the library finds under an IL2CPP root folder (the folder holding LinkerDescriptors).
if (args.Length != 1)
{
    Console.WriteLine("usage: Il2CppCommonExample <il2cpp root folder>");
    return 1;
}
// Set before any lookup, because CommonPaths.Il2CppRoot reads this variable on each access and
// prefers it over searching above the program for a LinkerDescriptors folder.
Environment.SetEnvironmentVariable("IL2CPP_ROOT", Path.GetFullPath(args[0]));

void Show(string label, Func<object> value)
{
    string text;
    try
    {
        var result = value();
        // Strings are excluded because they enumerate as chars. A null result prints as an empty
        // string through Convert.ToString.
        text = result is System.Collections.IEnumerable list && !(result is string)
            ? "[" + string.Join(", ", list.Cast<object>()) + "]"
            : Convert.ToString(result);
    }
    catch (Exception e)
    {
        text = e.GetType().Name + ": " + e.Message;
    }
    Console.WriteLine(label + ": " + text);
}

Show("IL2CPP root", () => CommonPaths.Il2CppRoot);
Show("source tree", () => UnitySourceCode.Paths.UnityRoot);
// When the dependencies folder is missing, nothing is printed after the label instead of a path.
Show("dependencies", () => Il2CppDependencies.Available ? Il2CppDependencies.Root : null);

// Both installs are shown side by side, so each lookup can be compared between the two.
foreach (var install in new MonoInstallationBase[] { new MonoInstallationNew(), new MonoInstallationOld() })
{
    var name = install.GetType().Name;
    Show(name + " root", () => install.Root);
    Show(name + " cli", () => install.Cli);
    Show(name + " profiles", () => install.RootProfileDirectory);
    Show(name + " executable", () => install.ExecutableForArch(true));
    Show(name + " embedded runtimes", () => install.EmbedRuntimesDirectoryFor(PlatformUtils.Architecture.x64));
}

foreach (var name in new[] { "UnityAot", "Net45", "LegacyUnity" })
{
    var profile = Profile.GetRuntimeProfile(name);
    Show(name + " available", () => profile.Available);
    Show(name + " managed defines", () => profile.AdditionalManagedDefines);
    Show(name + " C++ defines", () => profile.AdditionalCppDefines);
    Show(name + " linker API level", () => profile.LinkerApiLevel);
    Show(name + " linker descriptors", () => profile.AdditionalLinkerDescriptorFiles);
    Show(name + " references", () => profile.AllReferences);
    Show(name + " MONO_PATH", () => profile.GenerateMonoPathValue());
}

var netStandard = Profile.GetCompileTimeProfile("netstandard2.0");
Show("netstandard2.0 available", () => netStandard.Available);
Show("netstandard2.0 references", () => netStandard.DefaultReferences);
Show("netstandard2.0 netfx shims", () => netStandard.CompatibilityReferencesForNetFx);
Show("netstandard1.6 netfx shims", () => Profile.GetCompileTimeProfile("netstandard1.6").CompatibilityReferencesForNetFx);
Show("unknown profile", () => Profile.GetRuntimeProfile("Net99"));

Show("UnitTest++", () => UnitTestPlusPlusInstall.Current.Path);
Show("Xbox One plugin", () => XboxOnePaths.PluginProjectPath);
Show("architecture", () => Architecture.OfCurrentProcess.Name);
Show("best architecture", () => Architecture.BestThisMachineCanRun.Name);

// The temporary file is written and shown inside the using block, before it is disposed.
using (var temp = TempFile.CreateRandom())
{
    File.WriteAllText(temp.Path.ToString(), "scratch");
    Show("temp file", () => temp.Path);
}
return 0;
