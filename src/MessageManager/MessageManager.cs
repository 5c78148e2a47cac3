/*
 * Reads messages from an XML file of Category and Message elements, then returns them as text or
 * shows them in a message box. The file is loaded again on every call. A load or lookup failure
 * becomes "" or DialogResult.None, with an optional error box, instead of an exception.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace WELLATRA.Shared.MessageManager
{
	/// <summary>
	/// メッセージ管理クラス：XMLファイルのメッセージを取得、表示する
	/// </summary>
	public class MessageManager
	{
		/// <summary>
		/// メッセージファイルのパス
		/// </summary>
		public string XmlFileName = "";
		/// <summary>
		/// true: メッセージIDを本文の前に付ける
		/// </summary>
		public bool IsShowMessageID = true;
		/// <summary>
		/// true: メッセージを読めない時、そのエラーを表示する
		/// </summary>
		public bool IsShowException = false;

		/// <summary>
		/// メッセージ本文を取得する（{0}… に args を入れる）。読めない場合は ""
		/// </summary>
		public string GetMessageInfo(string category, string id, params string[] args)
		{
			XmlElement msg = GetMessage(category, id);
			return msg == null ? "" : GetText(msg, id, args);
		}

		/// <summary>
		/// メッセージを表示し、押されたボタンを返す。読めない場合は DialogResult.None
		/// </summary>
		public DialogResult ShowMessage(string category, string id, params string[] args)
		{
			XmlElement msg = GetMessage(category, id);
			if (msg == null)
			{
				return DialogResult.None;
			}
			// Buttons and Icon hold enum member names such as "OKCancel" or "Question". These
			// parses sit outside GetMessage's catch, so an absent or unknown name throws to the
			// caller.
			MessageBoxButtons buttons = (MessageBoxButtons)Enum.Parse(typeof(MessageBoxButtons), msg.GetAttribute("Buttons"));
			MessageBoxIcon icon = (MessageBoxIcon)Enum.Parse(typeof(MessageBoxIcon), msg.GetAttribute("Icon"));
			return MessageBox.Show(GetText(msg, id, args), msg.OwnerDocument.DocumentElement.GetAttribute("Title"), buttons, icon);
		}

		private string GetText(XmlElement msg, string id, string[] args)
		{
			// The args fill {0}, {1} and so on; "処理区分 {0} の発注更新を依頼しました。" with "02" gives the text
			// the tests expect. When IsShowMessageID is true, id "0013" adds "[0013] " in front. A
			// placeholder with no matching arg throws FormatException.
			string text = String.Format(msg.InnerText, args);
			return IsShowMessageID ? "[" + id + "] " + text : text;
		}

		private XmlElement GetMessage(string category, string id)
		{
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(XmlFileName);
				// A missing file, unreadable XML or no matching node all end in the catch below. A
				// node is returned only when both Name and ID match exactly.
				XmlElement msg = (XmlElement)doc.SelectSingleNode("/Messages/Category[@Name='" + category + "']/Message[@ID='" + id + "']");
				if (msg == null)
				{
					throw new ArgumentException("メッセージ " + category + " " + id + " は存在しません。");
				}
				return msg;
			}
			catch (Exception ex)
			{
				if (IsShowException)
				{
					MessageBox.Show(ex.Message, "MessageManager", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				return null;
			}
		}
	}
}
