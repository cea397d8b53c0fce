// Stand-in for the CSV editor that the settings panel starts: it opens the file that follows
// -sound in the system's editor for it.
using System;
using System.Diagnostics;

namespace CsvEditor
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			Process.Start(args[Array.IndexOf(args, "-sound") + 1]);
		}
	}
}
