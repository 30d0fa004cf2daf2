using System.Diagnostics;

namespace Brarovo.Troubleshooter.Client.Helpers
{
	internal static class ExplorerHelper
	{
		/// <summary>
		/// Открывает Проводник Windows с выделенным файлом.
		/// </summary>
		public static void OpenFolderAndSelectFiles(string path)
		{
			Process.Start("explorer.exe", string.Format("/select,\"{0}\"", path));
		}
	}
}
