/*
 * Plays a sound file and optionally rewrites or silences recognized text when it matches a keyword
 * row from a Shift_JIS CSV. Each Filtering call first reloads the CSV into a static list when
 * CSVLoaded is false or the file's timestamp has changed. It then scans the rows in order and acts
 * on the first match. Playback runs on a background task through NAudio DirectSoundOut, using the
 * device GUID from settings. Status and errors go to the SettingPanel's LogText, and SettingPanel
 * clears CSVLoaded when the file name changes, which forces a reload.
 */
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using Yukarinette;

namespace SoundTrigger
{
	public class FilterPluginSample : IYukarinetteFilterInterface
	{
		private SettingPanel _SettingPanel;

		#region スレッド間でデータを受け渡すためのメンバー
		/// <summary>
		/// Shared by every instance; it is rebuilt from the CSV inside Filtering and read under a
		/// lock during matching.
		/// </summary>
		private static List<SoundDataList> soundDataList = new List<SoundDataList>();

		/// <summary>
		/// Timestamp of the CSV seen at the last check, compared by file time to detect edits.
		/// </summary>
		private DateTime dtUpdate = new DateTime(0);
		#endregion


		public FilterPluginSample()
		{
			this._SettingPanel = new SettingPanel();
			// Clearing CSVLoaded forces the first Filtering call to read the CSV.
			Properties.Settings.Default.CSVLoaded = false;
			Properties.Settings.Default.Save();
		}

		public override string Name
		{
			get
			{
				return "音源連携プラグイン";
			}
		}

		public override UserControl GetSettingUserControl()
		{
			return this._SettingPanel;
		}

		public override YukarinetteFilterPluginResult Filtering(string text, YukarinetteWordDetailData[] words)
		{
			YukarinetteFilterPluginResult result = new YukarinetteFilterPluginResult();

			#region CSVファイルを読み込む
			var oldUpdate = this.dtUpdate;

			try
			{
				// An empty or invalid path throws here; the outer catch logs it and the previously
				// loaded rows stay in use.
				FileInfo fi = new FileInfo(Properties.Settings.Default.CSVFileName);

				// Falls back to the creation time if the last write time cannot be read.
				try { this.dtUpdate = fi.LastWriteTime; } catch (Exception) { this.dtUpdate = fi.CreationTime; }

				if (!Properties.Settings.Default.CSVLoaded || oldUpdate.ToFileTime() != dtUpdate.ToFileTime())
				{
					//リストを全削除
					soundDataList.Clear();

					StreamReader reader = null;
					try
					{
						this.dtUpdate = oldUpdate;

						//CSVファイルを開く
						reader = new StreamReader(Properties.Settings.Default.CSVFileName, Encoding.GetEncoding("Shift_JIS"));

						//1行ずつ読み込む
						while (!reader.EndOfStream)
						{
							// Quotes are stripped rather than parsed, so every comma splits a
							// field. Example: 完全,こんにちは,hello.wav,500,1,やあ gives exact mode,
							// keyword こんにちは, file hello.wav, latency 500 ms, replace mode 1 and
							// replacement やあ.
							var line = reader.ReadLine().Replace("\"", "");
							var Splits = line.Split(',').ToList();

							//null対策
							while (Splits.Count < 6) { Splits.Add(""); }

							SoundDataList tmpData = new SoundDataList();

							// Rows with an empty keyword are skipped; a mode other than 完全 or 一部
							// keeps RunMode 0, so the row is stored but never matches.
							if (Splits[1] != "")
							{
								tmpData.RunMode = 0;    //0:理由不明なんか発動してない　1:完全一致で発動 2:部分一致で発動
								if (Splits[0].Trim() == "完全") { tmpData.RunMode = 1; }
								if (Splits[0].Trim() == "一部") { tmpData.RunMode = 2; }

								// Spaces are removed here as they are from the recognized text, so
								// both sides compare without ASCII spaces.
								Splits[1] = Splits[1].Replace(" ", "");
								tmpData.Keyword = Splits[1];
								tmpData.Filename = Splits[2];
								// A non-numeric delay parses to 0.
								int.TryParse(Splits[3], out tmpData.Latency);

								tmpData.ReplaceMode = 0;
								int val = 0;
								int.TryParse(Splits[4].Trim(), out val);
								tmpData.ReplaceMode = val;  // 0:話される　1:置換して話される　2:話されない

								tmpData.ReplaceKeyword = Splits[5];

								//データを登録
								soundDataList.Add(tmpData);
							}
						}

						// Log updates go through the panel's Dispatcher so they run on its UI
						// thread.
						this._SettingPanel.Dispatcher.Invoke(() => { this._SettingPanel.LogText.Text = "[INFO] ファイルを読み込みました"; });
					}
					catch (Exception e)
					{
						this._SettingPanel.Dispatcher.Invoke(() => { this._SettingPanel.LogText.Text = "[ERROR] ファイル読み込み失敗　" + e.Message; });
					}
					finally
					{
						if (reader != null) { reader.Close(); }
					}

					// Set even after a failed read.
					Properties.Settings.Default.CSVLoaded = true;

				}
			}
			catch (Exception e)
			{
				this._SettingPanel.Dispatcher.Invoke(() => { this._SettingPanel.LogText.Text = "[ERROR] CSV更新確認or読込失敗:" + e.Message; });
			}
			#endregion


			// 返却する結果を設定
			result.Type = YukarinetteFilterPluginResult.FilterResultType.Text;

			// Assignment rather than append starts the log fresh for each sentence; later messages
			// append.
			this._SettingPanel.Dispatcher.Invoke(() => { this._SettingPanel.LogText.Text = "[INFO] 文受け取り：" + text + "\n"; });


			// フィルタ条件の判定
			string resText = text;
			resText = resText?.Replace(" ", "");
			int dataIndex = 0;

			try
			{
				lock (soundDataList)
				{
					foreach (SoundDataList tmpData in soundDataList)
					{
						// Counts list entries from 1 for the logs, which differs from the CSV line
						// number when rows were skipped.
						dataIndex++;

						if (tmpData.RunMode != 0)
						{
							// Mode 1 needs the whole space-stripped text to equal the keyword;
							// mode 2 needs the text to contain it, e.g. 今日は いい天気 becomes 今日はいい天気
							// and matches 天気. A null text makes IndexOf throw, which the outer
							// catch handles.
							if (tmpData.RunMode == 1 && resText == tmpData.Keyword.TrimStart().TrimEnd()
								|| tmpData.RunMode == 2 && resText.IndexOf(tmpData.Keyword) >= 0)
							{
								#region 音声が再生する箇所

								try
								{
									// Playback runs in the background, so errors inside it are
									// logged there; the catch below only sees an exception from
									// starting the task.
									Task.Run(() =>
									{
										BlockAlignReductionStream stream = null;
										WaveStream pcm = null;

										try
										{
											if (!File.Exists(tmpData.Filename))
											{
												throw new FileNotFoundException("ファイルがないか、アクセスできない ->" + tmpData.Filename);
											}
											//指定ディレイ 待ち合わせ　時間かかる処理とかしてる間に開始していることになる
											if (tmpData.Latency < 0)
											{
												// A negative latency delays playback on this task
												// without holding back the text, e.g. -300 starts
												// the sound 300 ms after the match.
												Task.Delay(-tmpData.Latency).Wait();
											}

											// Only .mp3 and .wav files produce a stream; WAV data
											// is converted to 16-bit PCM before it is wrapped for
											// playback.
											if (Path.GetExtension(tmpData.Filename).ToLower() == ".mp3")
											{
												stream = new BlockAlignReductionStream(WaveFormatConversionStream.CreatePcmStream(new Mp3FileReader(tmpData.Filename)));
											}

											if (Path.GetExtension(tmpData.Filename).ToLower() == ".wav")
											{
												pcm = new WaveFileReader(tmpData.Filename);

												if (pcm.WaveFormat.Encoding != WaveFormatEncoding.Pcm)
												{
													pcm = WaveFormatConversionStream.CreatePcmStream(pcm);
													pcm = new BlockAlignReductionStream(pcm);
												}

												if (pcm.WaveFormat.BitsPerSample != 16)
												{
													var format = new WaveFormat(pcm.WaveFormat.SampleRate,
														16, pcm.WaveFormat.Channels);
													pcm = new WaveFormatConversionStream(format, pcm);
												}

												stream = new BlockAlignReductionStream(new WaveChannel32(pcm) { PadWithZeroes = false });
											}

											DirectSoundOut player = null;

											// An empty setting plays on the default device;
											// otherwise the setting must be a GUID string, and a
											// malformed one throws and is logged below.
											if (Properties.Settings.Default.SoundCard == "")
											{
												player = new DirectSoundOut();
											}
											else
											{
												player = new DirectSoundOut(new Guid(Properties.Settings.Default.SoundCard));
											}

											using (player)
											using (var waitSignal = new ManualResetEvent(false))
											{
												player.Init(new WaveChannel32(stream) { PadWithZeroes = false });

												player.PlaybackStopped += (sender, args) =>
												{
													waitSignal.Set();
												};
												player.Play();
												waitSignal.WaitOne();
											}
										}
										catch (Exception e)
										{
											this._SettingPanel.Dispatcher.Invoke(() => { this._SettingPanel.LogText.Text += "[ERROR] 再生失敗：" + e.Message + "\n"; });
										}
										finally
										{
											// Disposes the outermost wrapper that was built,
											// falling back to the raw WAV reader.
											if (stream != null)
											{
												stream.Dispose();
											}
											else if (pcm != null)
											{
												pcm.Dispose();
											}
										}
									});

									// Logged when playback is queued, not when it succeeds.
									this._SettingPanel.Dispatcher.Invoke(() => { this._SettingPanel.LogText.Text += "[INFO] 再生：" + tmpData.Filename + "\n"; });
								}
								catch (Exception e)
								{
									this._SettingPanel.Dispatcher.Invoke(() => { this._SettingPanel.LogText.Text += "[ERROR] 再生失敗：" + e.Message + "\n"; });
									break;
								}
								#endregion


								//指定ディレイ　処理が終わった後
								if (tmpData.Latency > 0)
								{
									// A positive latency blocks Filtering itself, so the filtered
									// text is returned that many milliseconds after the sound
									// starts.
									Thread.Sleep(tmpData.Latency);
								}

								// Restores the original text with its spaces, since resText was
								// stripped for matching.
								resText = text;

								//指定時間後に置換　0:話される　1:置換して話される　2:話されない
								if (tmpData.ReplaceMode > 0)
								{
									//置換して話される
									if (tmpData.ReplaceMode == 1)
									{
										resText = tmpData.ReplaceKeyword;
									}
									//話されない
									if (tmpData.ReplaceMode == 2)
									{
										resText = "";
									}
								}

								this._SettingPanel.Dispatcher.Invoke(() => { this._SettingPanel.LogText.Text += "[INFO] 最終判断(" + dataIndex + "行): 認識文字＝" + text + "、フィルタ後＝" + resText + "\n"; });

								//最初に当たったものだけを使う
								break;
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				this._SettingPanel.Dispatcher.BeginInvoke(new System.Action(() => { this._SettingPanel.LogText.Text += "[ERROR] 条件判断失敗(" + dataIndex + "行):" + e.Message; }));
				// On a matching failure the unmodified text is returned.
				resText = text;
			}
			#region 返却オブジェクトへ出力


			result.Text = resText;
			#endregion

			return result;
		}
	}
}
