/*
 * Appends timestamped lines to a per-day file named yyyyMMdd.log in a given folder. Open must come
 * before PutLog and Close after, because the writer only exists between them.
 */
using System;
using System.IO;
using System.Text;

namespace TRIAL.WELLATRA.ClassLibrary
{
	/// <summary>
	/// ログファイルクラス：指定フォルダの日付別ファイルにログを追記する
	/// </summary>
	public class LogFile
	{
		private string folder;
		private StreamWriter writer;

		public LogFile(string folder)
		{
			this.folder = folder;
		}

		public void Open()
		{
			Directory.CreateDirectory(folder);
			// The true argument appends instead of overwriting. The folder is created first, which
			// does nothing if it already exists.
			writer = new StreamWriter(Path.Combine(folder, DateTime.Now.ToString("yyyyMMdd") + ".log"), true, Encoding.UTF8);
		}

		public void PutLog(bool isErr, string msg)
		{
			writer.WriteLine(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + (isErr ? " [ERROR] " : " [INFO] ") + msg);
		}

		/// <summary>
		/// エラーログ（概要と詳細）
		/// </summary>
		public void PutLog(string simpleMsg, string detailMsg)
		{
			// This form always logs as an error, joining the two parts with one space.
			PutLog(true, simpleMsg + " " + detailMsg);
		}

		public void Close()
		{
			writer.Close();
		}
	}
}
