/*
 * Settings UI for the plugin: it shows the CSV path and a list of DirectSound output devices, and
 * saves both into Properties.Settings whenever either changes. NowLoading stays true during
 * construction so that filling the controls does not trigger saves. Changing the path also clears
 * CSVLoaded so the next Filtering call rereads the CSV. A button launches csveditor.exe from the
 * host's directory with the CSV path.
 */
using Microsoft.Win32;
using NAudio.Wave;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Yukarinette;
using System.Diagnostics;

namespace SoundTrigger
{
	/// <summary>
	/// SettingPanel.xaml の相互作用ロジック
	/// </summary>
	public partial class SettingPanel : UserControl
	{
		/// <summary>
		/// True until the constructor finishes, so event handlers fired while the controls are
		/// filled do not save settings.
		/// </summary>
		bool NowLoading = true;

		#region public SettingPanel()
		public SettingPanel()
		{
			InitializeComponent();

			YukarinetteLogger.Instance.Info("start. pluginName=SoundPlugin, id=" + Properties.Settings.Default.SoundCard);

			this.CSVFileName.Text = Properties.Settings.Default.CSVFileName;
			// Cleared so the next Filtering call rereads the CSV.
			Properties.Settings.Default.CSVLoaded = false;

			this.SoundCard.Items.Clear();
			this.SoundCard.ItemsSource = DirectSoundOut.Devices;
			this.SoundCard.DisplayMemberPath = "Description";
			this.SoundCard.SelectedValuePath = "Guid";
			try
			{
				// Selects the first device, then the saved GUID if it is listed; an unlisted saved
				// device leaves the setting unchanged until the user picks one.
				if (this.SoundCard.Items.Count > 0)
				{
					this.SoundCard.SelectedIndex = 0;
				}
				for (int i = 0; i < this.SoundCard.Items.Count; i++)
				{
					if (((DirectSoundDeviceInfo)this.SoundCard.Items[i]).Guid.ToString() == Properties.Settings.Default.SoundCard)
					{
						this.SoundCard.SelectedIndex = i;
						break;
					}
				}
			}
			catch (Exception e)
			{
				YukarinetteLogger.Instance.Error(e.Message);
				// Clearing the device makes playback use the default device.
				Properties.Settings.Default.SoundCard = "";
			}

			NowLoading = false;
		}
		#endregion

		private void SelectFile_Click(object sender, RoutedEventArgs e)
		{
			var dialog = new OpenFileDialog();
			dialog.Filter = "CSVファイル (*.csv)|*.csv";

			if (dialog.ShowDialog() == true)
			{
				this.CSVFileName.Text = dialog.FileName;

			}
		}


		#region SoundCard_SelectionChanged ドロップダウン変更時の処理
		private void SoundCard_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (NowLoading)
			{
				return;
			}

			if (this.SoundCard.SelectedItem == null)
			{
				return;
			}

			Properties.Settings.Default.SoundCard = ((DirectSoundDeviceInfo)this.SoundCard.SelectedItem).Guid.ToString();
			// Also saves the current path text.
			Properties.Settings.Default.CSVFileName = this.CSVFileName.Text;
			Properties.Settings.Default.Save();
		}
		#endregion

		private void RunEditor_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				var p = new ProcessStartInfo();
				// The editor is expected beside the host executable, whose path is the first
				// command-line argument.
				p.FileName = Path.GetDirectoryName(Environment.GetCommandLineArgs()[0]) + "\\csveditor.exe";
				p.WorkingDirectory = Path.GetDirectoryName(Environment.GetCommandLineArgs()[0]);
				// Quotes are removed from the path and it is rewrapped in quotes so a path with
				// spaces stays one argument.
				p.Arguments = "-sound \"" + this.CSVFileName.Text.Replace("\"", "") + "\"";

				Process.Start(p);
			}
			catch (Exception ex)
			{
				this.LogText.Text += "[ERROR] CSV編集起動失敗：" + ex.Message + "\n";
			}

		}

		private void CSVFileName_TextChanged(object sender, TextChangedEventArgs e)
		{
			if (NowLoading)
			{
				return;
			}

			// With no device selected, the saved device is kept.
			if (this.SoundCard.SelectedItem != null)
			{
				Properties.Settings.Default.SoundCard = ((DirectSoundDeviceInfo)this.SoundCard.SelectedItem).Guid.ToString();
			}
			Properties.Settings.Default.CSVFileName = this.CSVFileName.Text;
			// Forces the CSV to be reread on the next Filtering call.
			Properties.Settings.Default.CSVLoaded = false;
			Properties.Settings.Default.Save();
			YukarinetteLogger.Instance.Info("save. pluginName=SoundPlugin");
		}
		/// <summary>
		/// Runs on the finalizer thread when the panel is collected, saving any unsaved settings.
		/// </summary>
		~SettingPanel()
		{
			YukarinetteLogger.Instance.Info("end. pluginName=SoundPlugin");
			Properties.Settings.Default.Save();
		}
	}
}
