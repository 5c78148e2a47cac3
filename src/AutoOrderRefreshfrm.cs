/*
 * Runs one order-refresh request as soon as the dialog loads. The constructor stores an
 * "@"-separated string, and the Load handler turns it into SQL parameters, runs
 * Script\AutoOrderRefresh.sql against the dbOrder_TM connection, and shows the result in
 * lblResult. Paths come from the current directory: the Bin folder holds the XML and INI files,
 * and its parent holds Script and Log. Each log entry opens and closes the log file by itself. The
 * only thing the user can do is close the dialog.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Windows.Forms;
using TRIAL.WELLATRA.ClassLibrary;
using WELLATRA.Shared.MessageManager;

namespace TRIAL.WELLATRA.OrderPurchase
{
	/// <summary>
	/// 発注更新画面：選んだ処理区分の発注更新を送信先データベースに依頼する
	/// </summary>
	public class AutoOrderRefreshfrm : System.Windows.Forms.Form
	{
		private MessageManager logMsg = new MessageManager();
		private MessageManager message = new MessageManager();

		/// <summary>
		/// 送信先データベースデータ（処理区分コード@種別@ユーザーID）
		/// </summary>
		private string sendData;
		private LogFile logWriter;

		private System.Windows.Forms.Label lblHeader;
		private System.Windows.Forms.Label lblResult;
		private System.Windows.Forms.Button btnClose;

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public AutoOrderRefreshfrm(string sendData)
		{
			InitializeComponent();
			this.sendData = sendData;
		}

		private void AutoOrderRefreshfrm_Load(object sender, System.EventArgs e)
		{
			String exepath = Directory.GetCurrentDirectory();
			// With the current directory at root\Bin, log files go to root\Log, which is the
			// folder the tests read.
			logWriter = new LogFile(Directory.GetParent(exepath).FullName + @"\Log");
			// With this off, lblResult shows the message text with no "[id]" prefix.
			message.IsShowMessageID = false;
			message.XmlFileName = exepath + @"\WELLATRA.Shared.Message.xml";
			logMsg.XmlFileName = exepath + @"\LogMessage.xml";
			DBAccess oraDB = null;

			try
			{
				WriteLog(false, logMsg.GetMessageInfo("PageIniLoadInfo", "AutoOrderRefresh", "開始", sendData), "");

				// The string must be code@kind@userid. For example, "02@1@user" gives @code "02",
				// @kind "1" and @userid "user". With fewer than three parts, data[1] or data[2]
				// throws IndexOutOfRangeException, which lands in the catch and shows message
				// 0016.
				string[] data = sendData.Split('@');
				Hashtable param = new Hashtable();
				param["@code"] = data[0];
				param["@kind"] = data[1];
				param["@userid"] = data[2];

				//SQLを実行
				string strSql = DBAccess.GetSQLString(Directory.GetParent(exepath).FullName + @"\Script\AutoOrderRefresh.sql");
				// The connection is opened and closed around a single statement. If
				// ExecuteNonQuery throws, Close is skipped here and the catch closes it instead.
				oraDB = new DBAccess(new INIFile(exepath + @"\Setting.ini"), "dbOrder_TM");
				oraDB.Open();
				oraDB.ExecuteNonQuery(CommandType.Text, strSql, param);
				oraDB.Close();

				// Message Common/0013 receives the process code as {0}, for example "02".
				lblResult.Text = message.GetMessageInfo("Common", "0013", data[0]);
				WriteLog(false, logMsg.GetMessageInfo("PageIniLoadInfo", "AutoOrderRefresh", "完了", sendData), "");
			}
			catch (Exception ex)
			{
				WriteLog(true, "自動発注更新_発注更新時", ex.Message);
				if (oraDB != null && oraDB.IsOpened)
				{
					oraDB.Close();
				}
				// Both the label and a message box show 0016. This runs during Load, so the box
				// appears before the dialog itself is shown.
				lblResult.Text = message.GetMessageInfo("Common", "0016");
				message.ShowMessage("Common", "0016");
			}
		}

		/// <summary>
		/// Each call opens the writer, writes one line and closes it, so the date file is chosen
		/// per entry. When isErrLog is true it writes "[ERROR] simple detail". When false it writes
		/// "[INFO] simple" and ignores DetialMsg.
		/// </summary>
		private void WriteLog(bool isErrLog, string simpleMsg, string DetialMsg)
		{
			logWriter.Open();
			if (isErrLog)
			{
				logWriter.PutLog(simpleMsg, DetialMsg);
			}
			else
			{
				logWriter.PutLog(isErrLog, simpleMsg);
			}
			logWriter.Close();
		}

		private void btnClose_Click(object sender, System.EventArgs e)
		{
			//閉じる
			this.Close();
		}

		/// <summary>
		/// 使用されているリソースに、後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region 　デザイナでサポートされているコード
		private void InitializeComponent()
		{
			this.lblHeader = new System.Windows.Forms.Label();
			this.lblResult = new System.Windows.Forms.Label();
			this.btnClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblHeader
			// 
			this.lblHeader.BackColor = System.Drawing.Color.Navy;
			this.lblHeader.Font = new System.Drawing.Font("MS UI Gothic", 24F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
			this.lblHeader.ForeColor = System.Drawing.Color.White;
			this.lblHeader.Location = new System.Drawing.Point(0, 0);
			this.lblHeader.Name = "lblHeader";
			this.lblHeader.Size = new System.Drawing.Size(480, 50);
			this.lblHeader.TabIndex = 0;
			this.lblHeader.Text = "発注更新";
			this.lblHeader.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lblResult
			// 
			this.lblResult.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
			this.lblResult.Location = new System.Drawing.Point(24, 80);
			this.lblResult.Name = "lblResult";
			this.lblResult.Size = new System.Drawing.Size(432, 56);
			this.lblResult.TabIndex = 1;
			this.lblResult.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// btnClose
			// 
			this.btnClose.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
			this.btnClose.Location = new System.Drawing.Point(192, 160);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(96, 32);
			this.btnClose.TabIndex = 2;
			this.btnClose.Text = "閉じる";
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// AutoOrderRefreshfrm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(480, 216);
			this.Controls.Add(this.lblHeader);
			this.Controls.Add(this.lblResult);
			this.Controls.Add(this.btnClose);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AutoOrderRefreshfrm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "ミドリ発注業務システム";
			this.Load += new System.EventHandler(this.AutoOrderRefreshfrm_Load);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
