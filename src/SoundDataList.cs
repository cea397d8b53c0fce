/*
 * Holds one parsed CSV row: match mode, keyword, sound file, delay and text replacement.
 */
namespace SoundTrigger
{
	public class SoundDataList
	{
		public int RunMode { get; set; }
		public string Keyword { get; set; }
		public string Filename { get; set; }
		public int Latency;
		public int ReplaceMode { get; set; }
		public string ReplaceKeyword { get; set; }
	}
}
