/*
 * Picks an unused random file name under the IL2CPP temp root and never creates the file itself.
 * On Dispose it deletes that file, if it exists.
 */
using System.IO;
using NiceIO;

namespace Unity.IL2CPP.Common
{
	public sealed class TempFile : System.IDisposable
	{
	    public readonly NPath Path;
	    private TempFile(NPath path) => Path = path;
	    
	    public static TempFile CreateRandom()
	    {
	        var tempPath = TempDir.Il2CppTemporaryDirectoryRoot.Combine(System.IO.Path.GetRandomFileName());
	        // Keeps drawing new random names until one does not exist on disk at the time of the
	        // check.
	        while (tempPath.Exists())
	            tempPath = TempDir.Il2CppTemporaryDirectoryRoot.Combine(System.IO.Path.GetRandomFileName());
	        return new TempFile(tempPath);
	    }

	    public void Dispose()
	    {
	        if (Path.Exists())
	            Path.Delete();
	    }
	}
}
