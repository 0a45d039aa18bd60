/*
 * Drives the spider from a Windows form. Saved tasks are .ini files in a tasks folder: picking one
 * loads its fields, and Save hands the fields to TaskManager.SaveTaskInfo, then relists the
 * folder. Start builds a new WebSpider from what the form shows and hooks every worker's state
 * changes to the log; Pause and Stop act on that spider. Picking a scheduled task or pressing
 * Schedule opens the Schedule window.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;

namespace Spider
{
	/// <summary>
	/// The spider's main window: a task's fields, the saved tasks, the scheduled tasks, the crawl's
	/// buttons and its log.
	/// </summary>
	public class SpiderForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Set while the Schedule dialog is open, so that a second one is not opened.
		/// </summary>
		public static bool ScheduleState;

		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label1;
		public System.Windows.Forms.TextBox txtTaskName;
		private System.Windows.Forms.Label label2;
		public System.Windows.Forms.TextBox txtStartUrls;
		private System.Windows.Forms.Label label3;
		public System.Windows.Forms.NumericUpDown nudThreadNum;
		private System.Windows.Forms.Label label4;
		public System.Windows.Forms.ComboBox cbSearchType;
		private System.Windows.Forms.Label label5;
		public System.Windows.Forms.TextBox txtSavePos;
		private System.Windows.Forms.Label label6;
		public System.Windows.Forms.TextBox txtDbInfo;
		public System.Windows.Forms.Button btnSave;
		private System.Windows.Forms.GroupBox groupBox2;
		public System.Windows.Forms.ListBox lbProfiles;
		private System.Windows.Forms.GroupBox groupBox3;
		public System.Windows.Forms.ListBox lbTasks;
		public System.Windows.Forms.Button btnStart;
		public System.Windows.Forms.Button btnPause;
		public System.Windows.Forms.Button btnStop;
		public System.Windows.Forms.Button btnSchedule;
		private System.Windows.Forms.GroupBox groupBox4;
		public System.Windows.Forms.TextBox txtLog;
		private System.ComponentModel.Container components = null;

		private string tasksFolder;
		/// <summary>
		/// Null until the first Start; each Start replaces it, so Pause and Stop reach only the
		/// latest crawl.
		/// </summary>
		private WebSpider spider;

		public SpiderForm()
		{
			InitializeComponent();

			TaskManager.GetDefaultPath();
			TaskManager.sendWrongMsg = new WrongMsgHandler(ShowWrongMsg);
			// Relative to the process's working directory, not to the program's own folder.
			tasksFolder = Path.Combine(Environment.CurrentDirectory, "tasks");
			// Creates the folder when it is missing and does nothing when it exists, so
			// FillProfiles can list it.
			Directory.CreateDirectory(tasksFolder);
			FillProfiles();

			TaskScheduler.ScheduledTasks pTaskScheduler = new TaskScheduler.ScheduledTasks();
			foreach (string sTask in pTaskScheduler.GetTaskNames())
			{
				lbTasks.Items.Add(sTask);
			}
			pTaskScheduler.Dispose();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Besides the layout, this fills cbSearchType with WorkerType names, which btnStart_Click
		/// turns back with Enum.Parse. It also limits nudThreadNum to 1 to 100, the range that
		/// LoadTask clamps to.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.txtTaskName = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.txtStartUrls = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.nudThreadNum = new System.Windows.Forms.NumericUpDown();
			this.label4 = new System.Windows.Forms.Label();
			this.cbSearchType = new System.Windows.Forms.ComboBox();
			this.label5 = new System.Windows.Forms.Label();
			this.txtSavePos = new System.Windows.Forms.TextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.txtDbInfo = new System.Windows.Forms.TextBox();
			this.btnSave = new System.Windows.Forms.Button();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.lbProfiles = new System.Windows.Forms.ListBox();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.lbTasks = new System.Windows.Forms.ListBox();
			this.btnStart = new System.Windows.Forms.Button();
			this.btnPause = new System.Windows.Forms.Button();
			this.btnStop = new System.Windows.Forms.Button();
			this.btnSchedule = new System.Windows.Forms.Button();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.txtLog = new System.Windows.Forms.TextBox();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudThreadNum)).BeginInit();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.txtTaskName);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.txtStartUrls);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.nudThreadNum);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.cbSearchType);
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Controls.Add(this.txtSavePos);
			this.groupBox1.Controls.Add(this.label6);
			this.groupBox1.Controls.Add(this.txtDbInfo);
			this.groupBox1.Controls.Add(this.btnSave);
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(400, 280);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Task";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 20);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(96, 16);
			this.label1.Text = "Name";
			// 
			// txtTaskName
			// 
			this.txtTaskName.Location = new System.Drawing.Point(112, 18);
			this.txtTaskName.Name = "txtTaskName";
			this.txtTaskName.Size = new System.Drawing.Size(280, 20);
			this.txtTaskName.TabIndex = 0;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 46);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(96, 32);
			this.label2.Text = "Start URLs (one a line)";
			// 
			// txtStartUrls
			// 
			this.txtStartUrls.Location = new System.Drawing.Point(112, 44);
			this.txtStartUrls.Multiline = true;
			this.txtStartUrls.Name = "txtStartUrls";
			this.txtStartUrls.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtStartUrls.Size = new System.Drawing.Size(280, 80);
			this.txtStartUrls.TabIndex = 1;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 134);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(96, 16);
			this.label3.Text = "Threads";
			// 
			// nudThreadNum
			// 
			this.nudThreadNum.Location = new System.Drawing.Point(112, 132);
			this.nudThreadNum.Minimum = new decimal(1);
			this.nudThreadNum.Maximum = new decimal(100);
			this.nudThreadNum.Name = "nudThreadNum";
			this.nudThreadNum.Size = new System.Drawing.Size(64, 20);
			this.nudThreadNum.TabIndex = 2;
			this.nudThreadNum.Value = new decimal(1);
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 162);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(96, 16);
			this.label4.Text = "Search type";
			// 
			// cbSearchType
			// 
			this.cbSearchType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbSearchType.Items.AddRange(new object[] { WorkerType.customize.ToString(), WorkerType.global.ToString() });
			this.cbSearchType.Location = new System.Drawing.Point(112, 160);
			this.cbSearchType.Name = "cbSearchType";
			this.cbSearchType.Size = new System.Drawing.Size(120, 21);
			this.cbSearchType.TabIndex = 3;
			this.cbSearchType.SelectedIndex = 0;
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(8, 190);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(96, 16);
			this.label5.Text = "Save folder";
			// 
			// txtSavePos
			// 
			this.txtSavePos.Location = new System.Drawing.Point(112, 188);
			this.txtSavePos.Name = "txtSavePos";
			this.txtSavePos.Size = new System.Drawing.Size(280, 20);
			this.txtSavePos.TabIndex = 4;
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(8, 218);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(96, 16);
			this.label6.Text = "Database";
			// 
			// txtDbInfo
			// 
			this.txtDbInfo.Location = new System.Drawing.Point(112, 216);
			this.txtDbInfo.Name = "txtDbInfo";
			this.txtDbInfo.Size = new System.Drawing.Size(280, 20);
			this.txtDbInfo.TabIndex = 5;
			// 
			// btnSave
			// 
			this.btnSave.Location = new System.Drawing.Point(312, 246);
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(80, 23);
			this.btnSave.TabIndex = 6;
			this.btnSave.Text = "Save";
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.lbProfiles);
			this.groupBox2.Location = new System.Drawing.Point(416, 8);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(216, 136);
			this.groupBox2.TabIndex = 1;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Saved tasks";
			// 
			// lbProfiles
			// 
			this.lbProfiles.Location = new System.Drawing.Point(8, 16);
			this.lbProfiles.Name = "lbProfiles";
			this.lbProfiles.Size = new System.Drawing.Size(200, 108);
			this.lbProfiles.TabIndex = 0;
			this.lbProfiles.SelectedIndexChanged += new System.EventHandler(this.lbProfiles_SelectedIndexChanged);
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.lbTasks);
			this.groupBox3.Location = new System.Drawing.Point(416, 152);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(216, 136);
			this.groupBox3.TabIndex = 2;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Scheduled tasks";
			// 
			// lbTasks
			// 
			this.lbTasks.Location = new System.Drawing.Point(8, 16);
			this.lbTasks.Name = "lbTasks";
			this.lbTasks.Size = new System.Drawing.Size(200, 108);
			this.lbTasks.TabIndex = 0;
			this.lbTasks.SelectedIndexChanged += new System.EventHandler(this.lbTasks_SelectedIndexChanged);
			// 
			// btnStart
			// 
			this.btnStart.Location = new System.Drawing.Point(8, 296);
			this.btnStart.Name = "btnStart";
			this.btnStart.Size = new System.Drawing.Size(80, 23);
			this.btnStart.TabIndex = 3;
			this.btnStart.Text = "Start";
			this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
			// 
			// btnPause
			// 
			this.btnPause.Location = new System.Drawing.Point(96, 296);
			this.btnPause.Name = "btnPause";
			this.btnPause.Size = new System.Drawing.Size(80, 23);
			this.btnPause.TabIndex = 4;
			this.btnPause.Text = "Pause";
			this.btnPause.Click += new System.EventHandler(this.btnPause_Click);
			// 
			// btnStop
			// 
			this.btnStop.Location = new System.Drawing.Point(184, 296);
			this.btnStop.Name = "btnStop";
			this.btnStop.Size = new System.Drawing.Size(80, 23);
			this.btnStop.TabIndex = 5;
			this.btnStop.Text = "Stop";
			this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
			// 
			// btnSchedule
			// 
			this.btnSchedule.Location = new System.Drawing.Point(552, 296);
			this.btnSchedule.Name = "btnSchedule";
			this.btnSchedule.Size = new System.Drawing.Size(80, 23);
			this.btnSchedule.TabIndex = 6;
			this.btnSchedule.Text = "Schedule";
			this.btnSchedule.Click += new System.EventHandler(this.btnSchedule_Click);
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.Add(this.txtLog);
			this.groupBox4.Location = new System.Drawing.Point(8, 328);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(624, 176);
			this.groupBox4.TabIndex = 7;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Log";
			// 
			// txtLog
			// 
			this.txtLog.Location = new System.Drawing.Point(8, 16);
			this.txtLog.Multiline = true;
			this.txtLog.Name = "txtLog";
			this.txtLog.ReadOnly = true;
			this.txtLog.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txtLog.Size = new System.Drawing.Size(608, 150);
			this.txtLog.TabIndex = 0;
			this.txtLog.WordWrap = false;
			// 
			// SpiderForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(640, 512);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.btnStart);
			this.Controls.Add(this.btnPause);
			this.Controls.Add(this.btnStop);
			this.Controls.Add(this.btnSchedule);
			this.Controls.Add(this.groupBox4);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.Name = "SpiderForm";
			this.Text = "Spider";
			this.Closed += new System.EventHandler(this.SpiderForm_Closed);
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.nudThreadNum)).EndInit();
			this.groupBox2.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.groupBox4.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		public void ArgLessLoad()
		{
			Application.Run(this);
		}

		/// <summary>
		/// Closing the window ends the process, with the workers that are running or suspended.
		/// </summary>
		private void SpiderForm_Closed(object sender, System.EventArgs e)
		{
			Environment.Exit(0);
		}

		/// <summary>
		/// Runs the window with a saved task loaded, crawling once the window is shown, when the
		/// workers' log lines can go through its thread.
		/// </summary>
		public void ArgLoad(string profile)
		{
			if (LoadTask(profile))
				this.Shown += new System.EventHandler(this.btnStart_Click);
			ArgLessLoad();
		}

		/// <summary>
		/// Shows TaskManager's messages in the log.
		/// </summary>
		private void ShowWrongMsg(object sender, WrongMsgArgs args)
		{
			AddLog(args.wrongMsg);
		}

		private void AddLog(string line)
		{
			// Workers may log from their own threads; BeginInvoke queues the append on the form's
			// thread without waiting.
			if (InvokeRequired)
				BeginInvoke(new MethodInvoker(delegate { txtLog.AppendText(line + Environment.NewLine); }));
			else
				txtLog.AppendText(line + Environment.NewLine);
		}

		private void FillProfiles()
		{
			lbProfiles.Items.Clear();
			string[] files = Directory.GetFiles(tasksFolder, "*.ini");
			Array.Sort(files);
			foreach (string file in files)
			{
				lbProfiles.Items.Add(Path.GetFileNameWithoutExtension(file));
			}
		}

		private bool LoadTask(string profile)
		{
			// Names in lbProfiles drop the .ini extension, so it is added back here; a null from
			// TaskManager leaves the fields as they were.
			TaskInformation taskInfo = TaskManager.ImportTaskInformation(Path.Combine(tasksFolder, profile + ".ini"));
			if (taskInfo == null)
				return false;

			txtTaskName.Text = taskInfo.taskName;
			txtStartUrls.Lines = taskInfo.startUrls == null ? new string[0] : (string[])taskInfo.startUrls.ToArray(typeof(string));
			// NumericUpDown throws on a value outside its range, so the saved count is clamped
			// first: 250 becomes 100 and 0 becomes 1.
			nudThreadNum.Value = Math.Max(nudThreadNum.Minimum, Math.Min(nudThreadNum.Maximum, taskInfo.threadNum));
			cbSearchType.SelectedItem = taskInfo.searchType;
			txtSavePos.Text = taskInfo.savePos;
			txtDbInfo.Text = taskInfo.dbInfo;
			return true;
		}

		private TaskInformation ReadTask()
		{
			TaskInformation taskInfo = new TaskInformation();
			// An empty name, and a URL box with no non-blank line, both become null rather than
			// empty; URL lines are trimmed and blank ones dropped.
			taskInfo.taskName = txtTaskName.Text.Length == 0 ? null : txtTaskName.Text;
			ArrayList urls = new ArrayList();
			foreach (string line in txtStartUrls.Lines)
			{
				if (line.Trim().Length > 0)
					urls.Add(line.Trim());
			}
			taskInfo.startUrls = urls.Count == 0 ? null : urls;
			taskInfo.threadNum = (int)nudThreadNum.Value;
			taskInfo.searchType = (string)cbSearchType.SelectedItem;
			taskInfo.savePos = txtSavePos.Text;
			taskInfo.dbInfo = txtDbInfo.Text;
			return taskInfo;
		}

		private void btnSave_Click(object sender, System.EventArgs e)
		{
			if (TaskManager.SaveTaskInfo(ReadTask(), true))
				FillProfiles();
		}

		private void lbProfiles_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (lbProfiles.SelectedItem != null)
				LoadTask((string)lbProfiles.SelectedItem);
		}

		private void btnStart_Click(object sender, System.EventArgs e)
		{
			// Reads the fields as shown, so unsaved edits take effect. ArgLoad also wires this
			// method to Shown, and there sender is the form.
			TaskInformation taskInfo = ReadTask();

			spider = new WebSpider();
			spider.SetThreadNum(taskInfo.threadNum);
			spider.SetStartList(taskInfo.startUrls);
			spider.SetSpiderType((WorkerType)Enum.Parse(typeof(WorkerType), taskInfo.searchType));
			// An empty save folder or database field leaves the spider's own setting; a failed
			// connection is only logged, and the crawl still starts.
			if (taskInfo.savePos.Length > 0)
				spider.SetSavePos(taskInfo.savePos);
			if (taskInfo.dbInfo.Length > 0 && !SqlWorker.SqlConn.ConnectDB(taskInfo.dbInfo))
				AddLog("Spider.SqlConn: cannot connect to the database");

			foreach (SpiderWorker worker in spider.spiderWorker)
			{
				worker.stateChanged += new WorkerStateChandedHandler(worker_stateChanged);
			}
			spider.Run();
		}

		/// <summary>
		/// Logs a worker's thread, URL and state; pageInfo is only there during the callback.
		/// </summary>
		private void worker_stateChanged(object sender)
		{
			SpiderWorker worker = (SpiderWorker)sender;
			// The line is built here, during the callback, because pageInfo is only there then;
			// AddLog may append it later on the form's thread.
			AddLog(worker.threadName + "  " + worker.pageInfo.url + "  " + worker.state);
		}

		private void btnPause_Click(object sender, System.EventArgs e)
		{
			if (spider != null)
				spider.Pause();
		}

		private void btnStop_Click(object sender, System.EventArgs e)
		{
			if (spider != null)
				spider.Stop();
		}

		private void btnSchedule_Click(object sender, System.EventArgs e)
		{
			if (!ScheduleState)
				OpenSchedule(null);
		}

		/// <summary>
		/// Picking a scheduled task opens Schedule to edit it.
		/// </summary>
		private void lbTasks_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (lbTasks.SelectedItem != null && !ScheduleState)
				OpenSchedule((string)lbTasks.SelectedItem);
		}

		/// <summary>
		/// A null name opens a blank Schedule; a name fills it from that scheduled task and
		/// relabels its button Update.
		/// </summary>
		private void OpenSchedule(string taskName)
		{
			Schedule schedule = new Schedule();
			foreach (object profile in lbProfiles.Items)
			{
				schedule.cbSetProfile.Items.Add(profile);
			}
			schedule.lbTasksTemp = lbTasks;
			if (taskName != null)
			{
				schedule.txtSetName.Text = taskName;
				schedule.btnSetAndForget.Text = "Update";
				TaskScheduler.ScheduledTasks pTaskScheduler = new TaskScheduler.ScheduledTasks();
				TaskScheduler.Task pTask = pTaskScheduler.OpenTask(taskName);
				if (pTask != null)
				{
					schedule.cbSetProfile.SelectedItem = pTask.Parameters;
					schedule.txtSetUsername.Text = pTask.AccountName;
					schedule.rbSetInterfaceOff.Checked = pTask.Hidden;
					// Each trigger overwrites the date and time fields, so with several triggers
					// the last one shows.
					foreach (TaskScheduler.RunOnceTrigger trigger in pTask.Triggers)
					{
						schedule.mcSet.Value = trigger.StartTime;
						schedule.txtSetHour.Text = trigger.StartTime.Hour.ToString();
						schedule.txtSetMin.Text = trigger.StartTime.Minute.ToString();
					}
					// The task and the scheduler are released before the window opens; Show does
					// not wait for it to close.
					pTask.Close();
				}
				pTaskScheduler.Dispose();
			}
			schedule.Show();
		}
	}
}
