using SoundTrigger;
using System;
using System.Threading;
using System.Windows;
using Yukarinette;

namespace Example
{
	/// <summary>
	/// Does the host's part: creates the plug-in, shows its settings panel and passes each line of
	/// standard input to Filtering from a thread of its own.
	/// </summary>
	public static class Program
	{
		[STAThread]
		public static void Main()
		{
			var plugin = new FilterPluginSample();
			var window = new Window();
			window.Title = plugin.Name;
			window.Content = plugin.GetSettingUserControl();

			var recognition = new Thread(() =>
			{
				string line;
				while ((line = Console.ReadLine()) != null)
				{
					Console.WriteLine(plugin.Filtering(line, new YukarinetteWordDetailData[0]).Text);
				}
				window.Dispatcher.Invoke(() => { window.Close(); });
			});
			recognition.IsBackground = true;
			recognition.Start();

			new Application().Run(window);
		}
	}
}
