/*
 * A Windows Forms screen that checks for three XML files in the current directory when it loads.
 * It writes start and finish log entries, shows the user name, and fills a drop-down with rows
 * returned by a SQL script. Each row is also kept in arrLt as "code@name@third" so the run button
 * can map the chosen name back to its code. The run button asks for confirmation and then opens
 * AutoOrderRefreshfrm modally with "code@1@userID". Closing asks for confirmation, except after a
 * load failure, when the Closing handler is detached first.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using TRIAL.WELLATRA.ClassLibrary;
using WELLATRA.Shared.MessageManager;

namespace TRIAL.WELLATRA.OrderPurchase
{
	public class frmControlOrderRefresh : System.Windows.Forms.Form
	{
		#region  フォーム初期化

		/// <summary>
		/// メッセージ出力クラス
		/// </summary>
		/// <remarks>メッセージ管理機能を使え、メッセージを出力するため</remarks>
		private MessageManager logMsg = new MessageManager();
		private MessageManager message = new MessageManager();

		/// <summary>
		/// Holds one '@'-joined string per fetched row, in the same order as the combo box items.
		/// GetUpDivision splits each entry and reads fields 0 and 1.
		/// </summary>
		ArrayList arrLt = new ArrayList();

		/// <summary>
		/// Matches WriteLog's signature so that WriteLog can re-invoke itself on the form's thread.
		/// </summary>
		delegate void WriteLogHander(bool isErrLog, string simpleMsg, string DetialMsg);
		/// <summary>
		/// LogFile型変数
		/// </summary>
		/// <remarks>LogFileクラスの機能を使え、ログ関連のメッセージをログファイルに出力するのため</remarks>
		private LogFile logWriter;

		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.ComboBox ddlExecStatus;
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.Label lblUserName;
		private System.Windows.Forms.Label lblHeader;
		private System.Windows.Forms.Button btnAutoExec;

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Form初期化メソッド
		/// </summary>
		public frmControlOrderRefresh()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
		}

		private void frmControlOrderRefresh_Load(object sender, System.EventArgs e)
		{
			try
			{
				#region　初期化
				// The log folder is a sibling of the current directory: running from X\Bin writes
				// to X\Log.
				String exepath = Directory.GetCurrentDirectory();
				String logpath = Directory.GetParent(exepath).FullName + @"\Log";
				logWriter = new LogFile(logpath);
				String iniPath = Directory.GetCurrentDirectory() + @"\WELLATRA.Shared.Message.xml";

				//INIパスファイルは存在しない場合
				if (!File.Exists(iniPath))
				{
					//ログファイルは書き込み
					WriteLog(false, "自動発注更新_WELLATRA.Shared.Message.xmlファイルは存在しません、ご確認ください。", "");
					// After the warning, the Closing handler is detached before Close, so the form
					// exits without the close confirmation. The same pattern repeats for each
					// missing file and in the catch.
					System.Windows.Forms.MessageBox.Show(this, "WELLATRA.Shared.Message.xmlファイルは存在しません、ご確認ください。", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					//システム終了
					this.Closing -= new CancelEventHandler(frmControlOrderRefresh_Closing);
					this.Close();
					return;
				}

				//エラーメッセージ初期化
				message.IsShowException = true;
				message.IsShowMessageID = false;
				message.XmlFileName = iniPath;

				//ログファイルを設定
				String messageFilePath = System.IO.Directory.GetCurrentDirectory();
				messageFilePath = messageFilePath + @"\LogMessage.xml";
				if (!File.Exists(messageFilePath))
				{
					//ログファイルは書き込み
					WriteLog(false, "自動発注更新_LogMessage.xmlファイルは存在しません、ご確認ください。", "");
					System.Windows.Forms.MessageBox.Show(this, "LogMessage.xmlファイルは存在しません、ご確認ください。", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					//システム終了
					this.Closing -= new CancelEventHandler(frmControlOrderRefresh_Closing);
					this.Close();
					return;
				}
				logMsg.IsShowException = true;
				logMsg.XmlFileName = messageFilePath;

				//メール設定XMLパス
				String mailSettingPath = Directory.GetCurrentDirectory() + @"\MailSetting.xml";
				// MailSetting.xml is only checked for existence here. Nothing in this form reads
				// it.
				if (!File.Exists(mailSettingPath))
				{
					//ログファイルは書き込み
					WriteLog(false, "自動発注更新_MailSetting.xmlファイルは存在しません、ご確認ください。", "");
					System.Windows.Forms.MessageBox.Show(this, "MailSetting.xmlファイルは存在しません、ご確認ください。", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					//システム終了
					this.Closing -= new CancelEventHandler(frmControlOrderRefresh_Closing);
					this.Close();
					return;
				}

				WriteLog(false, logMsg.GetMessageInfo("PageIniLoadInfo", "frmControlIniLoad", "開始"), "");

				lblUserName.Text = PubSection.Instance.UserName;


				#endregion


				//処理区分一覧を読み込み、ddlExecStatusに設定する
				this.SetExecStatus();

				#region　終了
				WriteLog(false, logMsg.GetMessageInfo("PageIniLoadInfo", "frmControlIniLoad", "完了"), "");
				#endregion
			}
			catch (Exception ex)
			{
				MessageBox.Show("システム初期化する時、エラー発生しました。", "発注更新自動化", MessageBoxButtons.OK, MessageBoxIcon.Error);
				WriteLog(true, "自動発注更新_画面初期化時", ex.Message);
				//システム終了
				this.Closing -= new CancelEventHandler(frmControlOrderRefresh_Closing);
				this.Close();
				return;

			}

		}

		/// <summary>
		/// Runs once from Load: it reads the SQL text, runs it and fills both the combo box and
		/// arrLt from the result.
		/// </summary>
		private void SetExecStatus()
		{

			string strvalue = "";
			string iniPath = "";
			string strSqlPath = "";
			string strTMSql = "";
			string iniFileName = "";
			DataTable dtpMasterData = new DataTable();
			DBAccess oraDB = null;

			try
			{
				#region 処理区分一覧を取得

				// The SQL script is read from the Script folder under the parent directory.
				// Setting.ini is read from the current directory, and its "dbOrder_TM" entry
				// selects the connection.
				iniPath = System.IO.Directory.GetCurrentDirectory();

				//SQLパスを設定
				strSqlPath = Directory.GetParent(iniPath).FullName + @"\Script\AutoGetExecStatusList.sql";
				iniFileName = iniPath + @"\Setting.ini";

				//SQLファイルの内容を取得
				strTMSql = DBAccess.GetSQLString(strSqlPath);


				INIFile iniFile = new INIFile(iniFileName);
				oraDB = new DBAccess(iniFile, "dbOrder_TM");
				oraDB.Open();
				//SQLを実行
				dtpMasterData = oraDB.ExecuteForDataTable(CommandType.Text, strTMSql);
				// If the query throws, this Close is skipped; the catch blocks close the
				// connection when it is still open.
				oraDB.Close();

				#endregion
				#region　コンボボックスに処理区分名称を設定

				// On a null or empty result, the combo box and arrLt are left unchanged, so the
				// drop-down stays empty.
				if (dtpMasterData != null && dtpMasterData.Rows.Count > 0)
				{
					ddlExecStatus.Items.Clear();
					for (int i = 0; i < dtpMasterData.Rows.Count; i++)
					{
						// Column 1 is the display name and column 0 the code. Column 2 is stored
						// in arrLt but not read by GetUpDivision.
						ddlExecStatus.Items.Add(dtpMasterData.Rows[i][1].ToString());

						strvalue = dtpMasterData.Rows[i][0].ToString() + "@" + dtpMasterData.Rows[i][1].ToString() + "@" + dtpMasterData.Rows[i][2].ToString();
						arrLt.Add(strvalue);
					}
					// Setting Text to an existing item selects the first row's name by default.
					ddlExecStatus.Text = dtpMasterData.Rows[0][1].ToString();

				}

				#endregion
			}
			catch (SqlException sqlEx)
			{
				// A database error is logged and shown as message 0016, but the form stays open.
				WriteLog(true, sqlEx.Message, "");
				// The screen stays open here, so the connection is closed now.
				if (oraDB != null && oraDB.IsOpened)
				{
					oraDB.Close();
				}
				// IsShowException is turned off just for this message and then restored. The same
				// toggle wraps the other ShowMessage calls.
				message.IsShowException = false;
				message.ShowMessage("Common", "0016");
				message.IsShowException = true;
			}
			catch (Exception ex)
			{
				// Any other failure shows message 0010 and closes the form without the close
				// prompt.
				message.IsShowException = false;
				message.ShowMessage("Common", "0010");
				message.IsShowException = true;
				WriteLog(true, logMsg.GetMessageInfo("PageIniLoadInfo", "GetExecStatus"), ex.Message);
				if (oraDB != null && oraDB.IsOpened)
				{
					oraDB.Close();
				}
				//システム終了
				this.Closing -= new CancelEventHandler(frmControlOrderRefresh_Closing);
				this.Close();
			}

		}

		#endregion
		#region 	Dispose
		/// <summary>
		/// 使用されているリソースに、後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#endregion

		#region 　デザイナでサポートされているコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.btnClose = new System.Windows.Forms.Button();
			this.ddlExecStatus = new System.Windows.Forms.ComboBox();
			this.lblStatus = new System.Windows.Forms.Label();
			this.lblUserName = new System.Windows.Forms.Label();
			this.lblHeader = new System.Windows.Forms.Label();
			this.btnAutoExec = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// btnClose
			// 
			this.btnClose.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
			this.btnClose.Location = new System.Drawing.Point(344, 280);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(96, 32);
			this.btnClose.TabIndex = 15;
			this.btnClose.Text = "閉じる";
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// ddlExecStatus
			// 
			this.ddlExecStatus.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ddlExecStatus.DropDownWidth = 112;
			this.ddlExecStatus.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
			this.ddlExecStatus.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.ddlExecStatus.ItemHeight = 19;
			this.ddlExecStatus.Location = new System.Drawing.Point(272, 152);
			this.ddlExecStatus.Name = "ddlExecStatus";
			this.ddlExecStatus.Size = new System.Drawing.Size(184, 27);
			this.ddlExecStatus.TabIndex = 13;
			// 
			// lblStatus
			// 
			this.lblStatus.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
			this.lblStatus.Location = new System.Drawing.Point(128, 152);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(136, 23);
			this.lblStatus.TabIndex = 12;
			this.lblStatus.Text = "簡易処理選択：";
			// 
			// lblUserName
			// 
			this.lblUserName.BackColor = System.Drawing.Color.Navy;
			this.lblUserName.Font = new System.Drawing.Font("MS UI Gothic", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
			this.lblUserName.ForeColor = System.Drawing.Color.White;
			this.lblUserName.Location = new System.Drawing.Point(504, 24);
			this.lblUserName.Name = "lblUserName";
			this.lblUserName.Size = new System.Drawing.Size(100, 20);
			this.lblUserName.TabIndex = 11;
			this.lblUserName.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			// 
			// lblHeader
			// 
			this.lblHeader.BackColor = System.Drawing.Color.Navy;
			this.lblHeader.Font = new System.Drawing.Font("MS UI Gothic", 24F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
			this.lblHeader.ForeColor = System.Drawing.Color.White;
			this.lblHeader.Location = new System.Drawing.Point(0, 0);
			this.lblHeader.Name = "lblHeader";
			this.lblHeader.Size = new System.Drawing.Size(640, 50);
			this.lblHeader.TabIndex = 10;
			this.lblHeader.Text = "発注更新（手動）";
			this.lblHeader.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// btnAutoExec
			// 
			this.btnAutoExec.Font = new System.Drawing.Font("ＭＳ Ｐゴシック", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
			this.btnAutoExec.Location = new System.Drawing.Point(200, 280);
			this.btnAutoExec.Name = "btnAutoExec";
			this.btnAutoExec.Size = new System.Drawing.Size(96, 32);
			this.btnAutoExec.TabIndex = 14;
			this.btnAutoExec.Text = "実行";
			this.btnAutoExec.Click += new System.EventHandler(this.btnAutoExec_Click);
			// 
			// frmControlOrderRefresh
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.ClientSize = new System.Drawing.Size(624, 426);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.ddlExecStatus);
			this.Controls.Add(this.lblStatus);
			this.Controls.Add(this.lblUserName);
			this.Controls.Add(this.lblHeader);
			this.Controls.Add(this.btnAutoExec);
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(640, 464);
			this.MinimumSize = new System.Drawing.Size(640, 464);
			this.Name = "frmControlOrderRefresh";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "ミドリ発注業務システム";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmControlOrderRefresh_Closing);
			this.Load += new System.EventHandler(this.frmControlOrderRefresh_Load);
			this.ResumeLayout(false);
		}
		#endregion

		#region　プロジェクトのメイン エントリ ポイント

		/// <summary>
		/// アプリケーションのメイン エントリ ポイントです。
		/// </summary>
		[STAThread]
		static void Main()
		{
			// Entry point: runs this form as the application's main window.
			Application.Run(new frmControlOrderRefresh());

		}

		#endregion

		#region　一例の処理区分名称による処理区分コードを取得

		/// <summary>
		/// Searches linearly and returns the code of the first entry whose name matches exactly, or
		/// "" when none does. For example, entry "01@Name@x" with "Name" returns "01".
		/// </summary>
		private string GetUpDivision(string SetUpDivsionName)
		{
			String reStrng = "";
			for (int i = 0; i < arrLt.Count; i++)
			{
				string[] str = arrLt[i].ToString().Split('@');
				if (SetUpDivsionName == str[1])
				{
					reStrng = str[0];
					break;
				}
			}

			return reStrng;

		}

		#endregion

		private void WriteLog(bool isErrLog, string simpleMsg, string DetialMsg)
		{
			// When called from another thread, it re-runs itself synchronously on the UI thread
			// through Invoke.
			if (this.InvokeRequired)
			{
				WriteLogHander slh = new WriteLogHander(this.WriteLog);
				this.Invoke(slh, new object[] { isErrLog, simpleMsg, DetialMsg });
			}
			else
			{
				// The log file is opened and closed on every call. Error entries pass both
				// messages; other entries pass the flag and the short message.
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
		}

		#region 　実行ボタン処理

		private void btnAutoExec_Click(object sender, System.EventArgs e)
		{
			string UpDivision;
			//でたメッセージは選んでいる簡易処理を実行するかどうかを確認するのため
			try
			{
				// With nothing loaded, SelectedItem is null, so ToString throws and the catch
				// shows message 0016.
				DialogResult result = message.ShowMessage("Common", "0012", ddlExecStatus.SelectedItem.ToString());
				if (result == DialogResult.OK)
				{
					UpDivision = GetUpDivision(ddlExecStatus.SelectedItem.ToString());

					// 送信先データベースデータ
					UpDivision = UpDivision + "@1@" + PubSection.Instance.UserID;
					// The argument is the code, a literal 1 and the user ID joined by '@'. For
					// example, code 01 and user U1 give "01@1@U1"; an unmatched name yields
					// "@1@U1".
					AutoOrderRefreshfrm frmOrderRefreshfrm = new AutoOrderRefreshfrm(UpDivision.Trim());
					frmOrderRefreshfrm.ShowDialog(this);
				}
			}
			catch (Exception ex)
			{
				WriteLog(true, ex.Message, "");
				message.IsShowException = false;
				message.ShowMessage("Common", "0016");
				message.IsShowException = true;
			}
		}

		#endregion

		#region 　閉じるボタン処理

		private void btnClose_Click(object sender, System.EventArgs e)
		{
			//閉じる
			this.Close();
		}

		#endregion

		private void frmControlOrderRefresh_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			message.IsShowException = false;
			// Runs for the close button and for the window's own close. A Cancel answer keeps the
			// form open; any other answer lets it close.
			DialogResult result = message.ShowMessage("Common", "0011");
			message.IsShowException = true;
			if (result == DialogResult.Cancel)
			{
				e.Cancel = true;
			}
			else
			{
				e.Cancel = false;
			}

		}


	}

}
