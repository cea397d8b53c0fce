// Stand-in for the host program's plug-in API: only the members that the plug-in calls.
using System;
using System.Windows.Controls;

namespace Yukarinette
{
	public abstract class IYukarinetteFilterInterface
	{
		public abstract string Name { get; }

		public abstract UserControl GetSettingUserControl();

		public abstract YukarinetteFilterPluginResult Filtering(string text, YukarinetteWordDetailData[] words);
	}

	public class YukarinetteFilterPluginResult
	{
		public enum FilterResultType
		{
			Text
		}

		public FilterResultType Type { get; set; }
		public string Text { get; set; }
	}

	public class YukarinetteWordDetailData
	{
	}

	public class YukarinetteLogger
	{
		public static YukarinetteLogger Instance { get; } = new YukarinetteLogger();

		public void Info(string message)
		{
			Console.Error.WriteLine("[INFO] " + message);
		}

		public void Error(string message)
		{
			Console.Error.WriteLine("[ERROR] " + message);
		}
	}
}
