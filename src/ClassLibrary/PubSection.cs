/*
 * Holds one shared instance whose UserID and UserName are both the operating-system login name,
 * read when the instance is created.
 */
using System;

namespace TRIAL.WELLATRA.ClassLibrary
{
	/// <summary>
	/// セッション情報。ログイン画面がないため、ユーザーはOSのログイン名
	/// </summary>
	public class PubSection
	{
		public static readonly PubSection Instance = new PubSection();

		public string UserID = Environment.UserName;
		public string UserName = Environment.UserName;

		private PubSection()
		{
		}
	}
}
