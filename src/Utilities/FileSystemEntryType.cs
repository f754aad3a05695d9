/*
 * Lists the two kinds of file system entry: file or directory.
 */
using System.IO;
using System.Net.Security;

namespace SelfUpdater.Utilities
{
	public enum FileSystemEntryType
	{
		File,
		Directory
	}	
}
