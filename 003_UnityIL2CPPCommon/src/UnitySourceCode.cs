/*
 * Finds the root of a Unity source checkout once, in a static constructor, and reports whether one
 * was found.
 */
using NiceIO;
using System;

namespace Unity.IL2CPP.Common
{
	public static class UnitySourceCode
	{
		public static bool Available
		{
			// Checks only that the root is not null. A path taken from IL2CPP_UNITY_ROOT counts
			// even if that directory does not exist.
			get{ return UnitySourceCode.Paths.UnityRoot != null; }
		}
				
		public static class Paths
		{
			static readonly NPath _unityRoot;

			static Paths()
			{
				// If env var present and non-empty, use it. Otherwise fall back on efficacy of CommonPaths.Il2CppRoot.
				var unityRootFromEnvVar = Environment.GetEnvironmentVariable("IL2CPP_UNITY_ROOT");

			    if (!string.IsNullOrEmpty(unityRootFromEnvVar))
			    {
			        _unityRoot = unityRootFromEnvVar.ToNPath(); 
			    }
			    else
			    {     
			        // Without the environment variable, this searches upward from the parent of
			        // the IL2CPP root for a directory containing build.pl. If the IL2CPP root is
			        // null, UnityRoot stays null and Available is false.
			        _unityRoot = CommonPaths.Il2CppRoot == null ? null : CommonPaths.Il2CppRoot.Parent.ParentContaining("build.pl");
			    }
			}

			public static NPath UnityRoot { get { return _unityRoot; } }
		}
		
	}
}
