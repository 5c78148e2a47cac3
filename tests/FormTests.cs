/*
 * Drives the whole program end to end. Each test calls the entry point by reflection on the UI
 * thread, while a Windows Forms timer on the same message loop watches which form is on top. As
 * each new screen appears, the timer records it and hands it the next scripted step. Afterwards
 * the tests compare the screens seen, the log text and the request rows in the database. Parallel
 * runs are disabled because every test changes the process's current directory and shares one
 * database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TRIAL.WELLATRA.ClassLibrary;
using TRIAL.WELLATRA.OrderPurchase;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the program as Main does, in a temporary copy of the Bin/Script layout, against the
// order_tm database that test.sh loads.
public class FormTests : IDisposable
{
	/// <summary>
	/// A fresh random folder per test, so copied files and logs never mix between tests.
	/// </summary>
	readonly string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
	// Each screen as it comes to the top: a MessageBox by its text, a form by its Name.
	readonly List<string> seen = new List<string>();

	public FormTests()
	{
		// The repository root is taken as four levels above the test binaries; its Bin and Script
		// files are copied so tests can edit or delete them freely.
		string repo = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
		foreach (string dir in new[] { "Bin", "Script" })
		{
			Directory.CreateDirectory(Path.Combine(root, dir));
			foreach (string pattern in new[] { "*.xml", "*.ini", "*.sql" })
			{
				foreach (string f in Directory.GetFiles(Path.Combine(repo, dir), pattern))
				{
					File.Copy(f, Path.Combine(root, dir, Path.GetFileName(f)));
				}
			}
		}
		// Making root\Bin the current directory gives the program root as its parent, so it finds
		// Script and writes Log inside the temporary copy.
		Directory.SetCurrentDirectory(Path.Combine(root, "Bin"));
	}

	public void Dispose()
	{
		// The test leaves the folder before deleting it, because Windows will not delete a
		// process's current directory.
		Directory.SetCurrentDirectory(Path.GetTempPath());
		Directory.Delete(root, true);
	}

	// Each time another form comes to the top, hands it to the next step.
	void RunMain(params Action<Form>[] steps)
	{
		int next = 0, ticks = 0;
		Form last = null;
		// At 100 ms per tick, the 300-tick limit is about 30 seconds.
		Timer timer = new Timer { Interval = 100 };
		timer.Tick += (s, e) =>
		{
			List<Form> open = new List<Form>();
			foreach (Form f in Application.OpenForms)
			{
				open.Add(f);
			}
			// The last entry in OpenForms is taken as the form on top.
			Form top = open.Count > 0 ? open[open.Count - 1] : null;
			// After the limit, every tick answers OK and closes the top form until Main returns,
			// so the test fails instead of hanging.
			if (++ticks > 300 && top != null)
			{
				// Timed out: answer or close whatever is left.
				top.DialogResult = DialogResult.OK;
				top.Close();
			}
			else if (top != null && top != last)
			{
				last = top;
				// A form with a private msgbox_text field is treated as a message box and recorded
				// by its text; any other form is recorded by Name.
				FieldInfo text = top.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
				seen.Add(text == null ? top.Name : (string)text.GetValue(top));
				if (next < steps.Length)
				{
					// BeginInvoke runs the step after this tick handler returns, so a step that
					// opens a modal box does not block the timer.
					top.BeginInvoke(steps[next++], top);
				}
			}
		};
		timer.Start();
		typeof(frmControlOrderRefresh).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
		timer.Dispose();
		Assert.True(ticks <= 300, "timed out: " + string.Join(" / ", seen));
		// This check fails if any scripted step was never used.
		Assert.Equal(steps.Length, next);
	}

	static Action<Form> Answer(DialogResult result)
	{
		return f => f.DialogResult = result;
	}

	static Action<Form> Click(string button)
	{
		return f => ((Button)f.Controls[button]).PerformClick();
	}

	static Action<Form> Exec(int index)
	{
		// An index of 1 selects the second entry, "特売発注", which in ExecOkSendsTheUpdate becomes
		// exec_code "02" and kind "1".
		return f =>
		{
			((ComboBox)f.Controls["ddlExecStatus"]).SelectedIndex = index;
			Click("btnAutoExec")(f);
		};
	}

	string Log()
	{
		return File.ReadAllText(Directory.GetFiles(Path.Combine(root, "Log"))[0]);
	}

	static DataTable Requests()
	{
		// The relative "Setting.ini" resolves against root\Bin, the current directory.
		DBAccess db = new DBAccess(new INIFile("Setting.ini"), "dbOrder_TM");
		db.Open();
		DataTable dt = db.ExecuteForDataTable(CommandType.Text, "SELECT exec_code, kind, user_id FROM order_refresh_request ORDER BY requested_at");
		db.Close();
		return dt;
	}

	const string Close = "画面を閉じますか？";
	const string Error = "エラーが発生しました。ログを確認してください。";

	[Fact]
	public void StartListsTypesInOrderAndLogs()
	{
		ComboBox list = null;
		string user = null;
		RunMain(f => { list = (ComboBox)f.Controls["ddlExecStatus"]; user = f.Controls["lblUserName"].Text; Click("btnClose")(f); }, Answer(DialogResult.OK));
		Assert.Equal(new[] { "定番発注", "特売発注", "夜間発注" }, list.Items.Cast<string>());
		Assert.Equal("定番発注", list.SelectedItem);
		Assert.Equal(Environment.UserName, user);
		Assert.Matches("初期化開始(.|\n)*初期化完了", Log());
		Assert.Equal(new[] { "frmControlOrderRefresh", Close }, seen);
	}

	[Theory]
	[InlineData("WELLATRA.Shared.Message.xml")]
	[InlineData("LogMessage.xml")]
	[InlineData("MailSetting.xml")]
	public void MissingFileWarnsLogsAndCloses(string file)
	{
		File.Delete(file);
		RunMain(Answer(DialogResult.OK));
		Assert.Equal(new[] { file + "ファイルは存在しません、ご確認ください。" }, seen);
		Assert.Contains("自動発注更新_" + file, Log());
	}

	[Fact]
	public void DatabaseUnreachableShows0010AndCloses()
	{
		File.WriteAllText("Setting.ini", File.ReadAllText("Setting.ini").Replace("Port=5432", "Port=1"));
		RunMain(Answer(DialogResult.OK));
		Assert.Equal(new[] { "処理区分一覧を取得できません。画面を終了します。" }, seen);
		Assert.Contains("[ERROR] [GetExecStatus]", Log());
	}

	[Fact]
	public void CloseAsksAndCancelKeepsTheScreen()
	{
		RunMain(Click("btnClose"), Answer(DialogResult.Cancel), f => f.Close(), Answer(DialogResult.OK));
		Assert.Equal(new[] { "frmControlOrderRefresh", Close, "frmControlOrderRefresh", Close }, seen);
	}

	[Fact]
	public void ExecOkSendsTheUpdate()
	{
		// Counting first lets the new request be found at index before, since rows are ordered by
		// requested_at.
		int before = Requests().Rows.Count;
		string result = null;
		RunMain(Exec(1), Answer(DialogResult.OK), f => { result = f.Controls["lblResult"].Text; Click("btnClose")(f); }, Click("btnClose"), Answer(DialogResult.OK));
		Assert.Equal(new[] { "frmControlOrderRefresh", "「特売発注」を実行しますか？", "AutoOrderRefreshfrm", "frmControlOrderRefresh", Close }, seen);
		Assert.Equal("処理区分 02 の発注更新を依頼しました。", result);
		DataTable rows = Requests();
		Assert.Equal(before + 1, rows.Rows.Count);
		Assert.Equal(new object[] { "02", "1", Environment.UserName }, rows.Rows[before].ItemArray);
	}

	[Fact]
	public void ExecCancelSendsNothing()
	{
		int before = Requests().Rows.Count;
		RunMain(Exec(1), Answer(DialogResult.Cancel), Click("btnClose"), Answer(DialogResult.OK));
		Assert.Equal(new[] { "frmControlOrderRefresh", "「特売発注」を実行しますか？", "frmControlOrderRefresh", Close }, seen);
		Assert.Equal(before, Requests().Rows.Count);
	}

	[Fact]
	public void ExecWithNothingToChooseShows0016()
	{
		// A query that returns no rows leaves the combo box empty, so pressing execute has nothing
		// to send and shows the error.
		File.WriteAllText(Path.Combine(root, "Script", "AutoGetExecStatusList.sql"), "SELECT exec_code, exec_name, sort_no FROM exec_status WHERE 1 = 0");
		RunMain(Click("btnAutoExec"), Answer(DialogResult.OK), Click("btnClose"), Answer(DialogResult.OK));
		Assert.Equal(new[] { "frmControlOrderRefresh", Error, "frmControlOrderRefresh", Close }, seen);
		Assert.Contains("[ERROR]", Log());
	}

	[Fact]
	public void UpdateErrorShows0016AndStaysClosable()
	{
		int before = Requests().Rows.Count;
		// Inserting into a table that does not exist makes ExecuteNonQuery throw. The error box is
		// raised during Load, so it is seen before AutoOrderRefreshfrm.
		File.WriteAllText(Path.Combine(root, "Script", "AutoOrderRefresh.sql"), "INSERT INTO no_such_table VALUES (@code, @kind, @userid)");
		string result = null;
		RunMain(Exec(1), Answer(DialogResult.OK), Answer(DialogResult.OK), f => { result = f.Controls["lblResult"].Text; Click("btnClose")(f); }, Click("btnClose"), Answer(DialogResult.OK));
		Assert.Equal(new[] { "frmControlOrderRefresh", "「特売発注」を実行しますか？", Error, "AutoOrderRefreshfrm", "frmControlOrderRefresh", Close }, seen);
		Assert.Equal(Error, result);
		Assert.Contains("[ERROR] 自動発注更新_発注更新時", Log());
		Assert.Equal(before, Requests().Rows.Count);
	}
}
