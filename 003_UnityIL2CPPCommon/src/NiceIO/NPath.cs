using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace NiceIO
{
	/// <summary>
	/// A file system path; folders and files are looked up on disk only when asked.
	/// </summary>
	public class NPath
	{
		private readonly string _path;

		public NPath(string path)
		{
			_path = path;
		}

		/// <summary>
		/// A part may itself hold '/', as in "External/Mono/builds".
		/// </summary>
		public NPath Combine(params string[] parts)
		{
			return new NPath(Path.Combine(new[] { _path }.Concat(parts).ToArray()));
		}

		/// <summary>
		/// Null at the root of the file system.
		/// </summary>
		public NPath Parent
		{
			get
			{
				var parent = Path.GetDirectoryName(Path.TrimEndingDirectorySeparator(Path.GetFullPath(_path)));
				return parent == null ? null : new NPath(parent);
			}
		}

		/// <summary>
		/// The nearest folder above this path that holds an entry of that name, or null.
		/// </summary>
		public NPath ParentContaining(string name)
		{
			for (var folder = Parent; folder != null; folder = folder.Parent)
			{
				if (folder.Combine(name).Exists())
					return folder;
			}
			return null;
		}

		public string FileNameWithoutExtension
		{
			get { return Path.GetFileNameWithoutExtension(_path); }
		}

		public bool Exists()
		{
			return FileExists() || DirectoryExists();
		}

		public bool DirectoryExists()
		{
			return Directory.Exists(_path);
		}

		public bool FileExists()
		{
			return File.Exists(_path);
		}

		/// <summary>
		/// The files directly in this folder whose names fit the pattern.
		/// </summary>
		public IEnumerable<NPath> Files(string pattern)
		{
			return Directory.GetFiles(_path, pattern).Select(f => new NPath(f));
		}

		/// <summary>
		/// Deletes a file, or a folder with all it holds.
		/// </summary>
		public void Delete()
		{
			if (FileExists())
				File.Delete(_path);
			else
				Directory.Delete(_path, true);
		}

		public override string ToString()
		{
			return _path;
		}
	}

	public static class Extensions
	{
		public static NPath ToNPath(this string path)
		{
			return new NPath(path);
		}
	}
}
