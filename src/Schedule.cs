/*
 * Collects a task name, a date with hour and minute, an interface choice, a startup profile and
 * account details, then registers a run-once scheduled task that launches Spider.exe with the
 * profile as its argument. The button handler validates every field and then acts by the button's
 * caption. It either creates a task and rebuilds the shared lbTasksTemp list from the scheduler,
 * or deletes the task named strTaskNameTemp and saves the replacement. Load sets
 * SpiderForm.ScheduleState and Closed clears it. The caller must assign lbTasksTemp before either
 * button path runs, and any name meant for the edit path must be in txtSetName before Load.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;
using TaskScheduler;
using System.IO;
using System.Reflection;

namespace Spider
{
	public class Schedule : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox groupBox16;
		public System.Windows.Forms.TextBox txtSetName;
		private System.Windows.Forms.GroupBox groupBox14;
		public System.Windows.Forms.ComboBox cbSetProfile;
		private System.Windows.Forms.GroupBox groupBox13;
		public System.Windows.Forms.TextBox txtSetPassword;
		public System.Windows.Forms.TextBox txtSetUsername;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.GroupBox groupBox15;
		private System.Windows.Forms.Label label9;
		public System.Windows.Forms.TextBox txtSetMin;
		public System.Windows.Forms.TextBox txtSetHour;
		public System.Windows.Forms.DateTimePicker mcSet;
		private System.Windows.Forms.Label label10;
		public System.Windows.Forms.Button btnSetAndForget;
		private System.Windows.Forms.GroupBox groupBox1;
		public System.Windows.Forms.RadioButton rbSetInterfaceOn;
		public System.Windows.Forms.RadioButton rbSetInterfaceOff;
		public ListBox lbTasksTemp;
		/// <summary>
		/// Task name captured from txtSetName at Load; the edit path deletes the task of this name
		/// before saving.
		/// </summary>
		public string strTaskNameTemp;
		private System.ComponentModel.Container components = null;
		
			public Schedule()
		{
			InitializeComponent();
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

		private void InitializeComponent()
		{
			this.groupBox16 = new System.Windows.Forms.GroupBox();
			this.txtSetName = new System.Windows.Forms.TextBox();
			this.groupBox14 = new System.Windows.Forms.GroupBox();
			this.cbSetProfile = new System.Windows.Forms.ComboBox();
			this.groupBox13 = new System.Windows.Forms.GroupBox();
			this.txtSetPassword = new System.Windows.Forms.TextBox();
			this.txtSetUsername = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.groupBox15 = new System.Windows.Forms.GroupBox();
			this.label9 = new System.Windows.Forms.Label();
			this.txtSetMin = new System.Windows.Forms.TextBox();
			this.txtSetHour = new System.Windows.Forms.TextBox();
			this.mcSet = new System.Windows.Forms.DateTimePicker();
			this.label10 = new System.Windows.Forms.Label();
			this.btnSetAndForget = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.rbSetInterfaceOff = new System.Windows.Forms.RadioButton();
			this.rbSetInterfaceOn = new System.Windows.Forms.RadioButton();
			this.groupBox16.SuspendLayout();
			this.groupBox14.SuspendLayout();
			this.groupBox13.SuspendLayout();
			this.groupBox15.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox16
			// 
			this.groupBox16.Controls.Add(this.txtSetName);
			this.groupBox16.Location = new System.Drawing.Point(8, 8);
			this.groupBox16.Name = "groupBox16";
			this.groupBox16.Size = new System.Drawing.Size(384, 48);
			this.groupBox16.TabIndex = 22;
			this.groupBox16.TabStop = false;
			this.groupBox16.Text = "Step 1 - Set name";
			// 
			// txtSetName
			// 
			this.txtSetName.Location = new System.Drawing.Point(8, 16);
			this.txtSetName.Name = "txtSetName";
			this.txtSetName.Size = new System.Drawing.Size(368, 20);
			this.txtSetName.TabIndex = 0;
			this.txtSetName.Text = "";
			// 
			// groupBox14
			// 
			this.groupBox14.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.groupBox14.Controls.Add(this.cbSetProfile);
			this.groupBox14.Location = new System.Drawing.Point(8, 120);
			this.groupBox14.Name = "groupBox14";
			this.groupBox14.Size = new System.Drawing.Size(384, 48);
			this.groupBox14.TabIndex = 21;
			this.groupBox14.TabStop = false;
			this.groupBox14.Text = "Step 4 - Set startup profile";
			// 
			// cbSetProfile
			// 
			this.cbSetProfile.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.cbSetProfile.Location = new System.Drawing.Point(8, 16);
			this.cbSetProfile.Name = "cbSetProfile";
			this.cbSetProfile.Size = new System.Drawing.Size(368, 21);
			this.cbSetProfile.TabIndex = 0;
			this.cbSetProfile.Text = "Startup Profile";
			// 
			// groupBox13
			// 
			this.groupBox13.Controls.Add(this.txtSetPassword);
			this.groupBox13.Controls.Add(this.txtSetUsername);
			this.groupBox13.Controls.Add(this.label8);
			this.groupBox13.Controls.Add(this.label5);
			this.groupBox13.Location = new System.Drawing.Point(8, 176);
			this.groupBox13.Name = "groupBox13";
			this.groupBox13.Size = new System.Drawing.Size(384, 88);
			this.groupBox13.TabIndex = 20;
			this.groupBox13.TabStop = false;
			this.groupBox13.Text = "Step 5 - Set account information";
			// 
			// txtSetPassword
			// 
			this.txtSetPassword.Location = new System.Drawing.Point(120, 56);
			this.txtSetPassword.Name = "txtSetPassword";
			this.txtSetPassword.PasswordChar = '*';
			this.txtSetPassword.Size = new System.Drawing.Size(248, 20);
			this.txtSetPassword.TabIndex = 1;
			this.txtSetPassword.Text = "";
			// 
			// txtSetUsername
			// 
			this.txtSetUsername.Location = new System.Drawing.Point(120, 24);
			this.txtSetUsername.Name = "txtSetUsername";
			this.txtSetUsername.Size = new System.Drawing.Size(248, 20);
			this.txtSetUsername.TabIndex = 0;
			this.txtSetUsername.Text = "";
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(16, 56);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(64, 16);
			this.label8.TabIndex = 3;
			this.label8.Text = "Password";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(16, 24);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(104, 16);
			this.label5.TabIndex = 2;
			this.label5.Text = "Domain\\Username";
			// 
			// groupBox15
			// 
			this.groupBox15.Controls.Add(this.label9);
			this.groupBox15.Controls.Add(this.txtSetMin);
			this.groupBox15.Controls.Add(this.txtSetHour);
			this.groupBox15.Controls.Add(this.mcSet);
			this.groupBox15.Controls.Add(this.label10);
			this.groupBox15.Location = new System.Drawing.Point(8, 64);
			this.groupBox15.Name = "groupBox15";
			this.groupBox15.Size = new System.Drawing.Size(248, 48);
			this.groupBox15.TabIndex = 19;
			this.groupBox15.TabStop = false;
			this.groupBox15.Text = "Step 2 - Set Date and time";
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(216, 18);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(24, 16);
			this.label9.TabIndex = 24;
			this.label9.Text = "Min";
			// 
			// txtSetMin
			// 
			this.txtSetMin.Location = new System.Drawing.Point(192, 16);
			this.txtSetMin.Name = "txtSetMin";
			this.txtSetMin.Size = new System.Drawing.Size(24, 20);
			this.txtSetMin.TabIndex = 2;
			this.txtSetMin.Text = "";
			this.txtSetMin.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtSetMin_KeyPress);
			// 
			// txtSetHour
			// 
			this.txtSetHour.Location = new System.Drawing.Point(152, 16);
			this.txtSetHour.Name = "txtSetHour";
			this.txtSetHour.Size = new System.Drawing.Size(24, 20);
			this.txtSetHour.TabIndex = 1;
			this.txtSetHour.Text = "";
			this.txtSetHour.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtSetHour_KeyPress);
			// 
			// mcSet
			// 
			this.mcSet.Location = new System.Drawing.Point(8, 16);
			this.mcSet.Name = "mcSet";
			this.mcSet.Size = new System.Drawing.Size(136, 20);
			this.mcSet.TabIndex = 0;
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(176, 18);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(20, 16);
			this.label10.TabIndex = 25;
			this.label10.Text = "Hr";
			// 
			// btnSetAndForget
			// 
			this.btnSetAndForget.Location = new System.Drawing.Point(280, 268);
			this.btnSetAndForget.Name = "btnSetAndForget";
			this.btnSetAndForget.Size = new System.Drawing.Size(112, 23);
			this.btnSetAndForget.TabIndex = 0;
			this.btnSetAndForget.Text = "Set and Forget";
			this.btnSetAndForget.Click += new System.EventHandler(this.btnSetAndForget_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.rbSetInterfaceOff);
			this.groupBox1.Controls.Add(this.rbSetInterfaceOn);
			this.groupBox1.Location = new System.Drawing.Point(264, 64);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(128, 48);
			this.groupBox1.TabIndex = 24;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Step 3 - Set interface";
			// 
			// rbSetInterfaceOff
			// 
			this.rbSetInterfaceOff.Location = new System.Drawing.Point(64, 16);
			this.rbSetInterfaceOff.Name = "rbSetInterfaceOff";
			this.rbSetInterfaceOff.Size = new System.Drawing.Size(40, 24);
			this.rbSetInterfaceOff.TabIndex = 1;
			this.rbSetInterfaceOff.Text = "Off";
			// 
			// rbSetInterfaceOn
			// 
			this.rbSetInterfaceOn.Checked = true;
			this.rbSetInterfaceOn.Location = new System.Drawing.Point(16, 16);
			this.rbSetInterfaceOn.Name = "rbSetInterfaceOn";
			this.rbSetInterfaceOn.Size = new System.Drawing.Size(40, 24);
			this.rbSetInterfaceOn.TabIndex = 0;
			this.rbSetInterfaceOn.TabStop = true;
			this.rbSetInterfaceOn.Text = "On";
			// 
			// Schedule
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(402, 296);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.btnSetAndForget);
			this.Controls.Add(this.groupBox16);
			this.Controls.Add(this.groupBox14);
			this.Controls.Add(this.groupBox13);
			this.Controls.Add(this.groupBox15);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "Schedule";
			this.ShowInTaskbar = false;
			this.Text = "Set Schedule";
			this.TopMost = true;
			this.Load += new System.EventHandler(this.Schedule_Load);
			this.Closed += new System.EventHandler(this.Schedule_Closed);
			this.groupBox16.ResumeLayout(false);
			this.groupBox14.ResumeLayout(false);
			this.groupBox13.ResumeLayout(false);
			this.groupBox15.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		private void Schedule_Load(object sender, System.EventArgs e)
		{
			strTaskNameTemp = txtSetName.Text;
			SpiderForm.ScheduleState = true;
		}
		public string strAppPath
		{
			get
			{
				// CodeBase is a file: URI; once GetDirectoryName has turned its slashes into
				// backslashes, the leading "file:\" is stripped to leave a plain folder, and
				// Spider.exe is appended whatever the assembly file is called.
				return Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase).Replace(@"file:\","") + @"\Spider.exe";
			}
		}
		/// <summary>
		/// Saves the task as the form shows it and closes the form; answers whether it was saved.
		/// </summary>
		public bool SetAndForget()
		{
			string taskName = txtSetName.Text;

			ScheduledTasks tasks = new ScheduledTasks();
			Task task = tasks.CreateTask(taskName);

			task.ApplicationName = strAppPath;
			// The profile name, picked or typed, becomes the only command-line argument, which Main
			// reads back as args[0] to start a scheduled run.
			task.Parameters = cbSetProfile.Text;
			task.SetAccountInformation(txtSetUsername.Text, txtSetPassword.Text);

			

			// Hour and minute are whole numbers of a time of day, as the click handler checked.
			short Hr = Convert.ToInt16(txtSetHour.Text);
			short Min = Convert.ToInt16(txtSetMin.Text);
			// Parts are not zero-padded: hour 9 and minute 5 give "9:5:00", which the conversion
			// below still reads as 09:05.
			string time = Hr + ":" + Min + ":" + "00";
			// The date part alone, in the current culture's short form, which the conversion below reads.
			string date =  mcSet.Value.ToShortDateString();
			string fullDate = date + " " + time;
			DateTime NewTime = Convert.ToDateTime(fullDate);

			if(rbSetInterfaceOn.Checked == true)
			{
				task.Hidden = false;
			}
			else
			{
				task.Hidden = true;
			}

			
			// Fires a single time, at NewTime.
			task.Triggers.Add(new RunOnceTrigger(NewTime));
			
			// A failed save is reported and answered; the task and scheduler are still closed and
			// the form closes either way.
			bool saved = false;
			try
			{
				task.Save();
				saved = true;
			}
			catch (System.Exception e)
			{
				MessageBox.Show(e.Message);
			}

			task.Close();
			tasks.Dispose();
			this.Close();
			return saved;
		}
		private void btnSetAndForget_Click(object sender, System.EventArgs e)
		{
			// The caption chooses the mode: "Set and Forget" creates, any other caption edits the
			// task loaded into the form.
			bool create = btnSetAndForget.Text == "Set and Forget";
			// Both modes are checked before anything is saved or deleted; the account is asked for
			// only when a task is created. The profile check compares against the combo box's
			// placeholder text, so an unchanged selection counts as unfilled. The hour and minute
			// must be a time of day.
			byte hour, minute;
			// Example: hour "24" or a typed "1.5" (the key filter lets dots through) fails the
			// byte parse or the range and stops here.
			if(txtSetName.Text == "" || !byte.TryParse(txtSetHour.Text, out hour) || hour > 23 || !byte.TryParse(txtSetMin.Text, out minute) || minute > 59 || (create && (txtSetPassword.Text == "" || txtSetUsername.Text == "")) || cbSetProfile.Text == "" || cbSetProfile.Text == "Startup Profile")
			{
				MessageBox.Show("You must first fill out all the details before you set a schedule");
				return;
			}

			if(create)
			{
				SetAndForget();
		
				lbTasksTemp.Items.Clear();
				// Rebuilt from the scheduler rather than appended, so the list shows every task
				// name it holds, whether or not the save above succeeded.
				TaskScheduler.ScheduledTasks pTaskScheduler = new TaskScheduler.ScheduledTasks();
				string[] rTasks = pTaskScheduler.GetTaskNames();
				foreach (string sTask in rTasks)
				{
					TaskScheduler.Task pTask = pTaskScheduler.OpenTask(sTask);
					lbTasksTemp.Items.Add(pTask.Name);
					pTask.Close();
				}
				pTaskScheduler.Dispose();
						
			}
			else
			{
				// The old task is deleted before the new one is saved, so a rename removes the
				// previous name and adds the new one to the list once it is saved.
				DeleteTaskByName();
				if (SetAndForget())
					lbTasksTemp.Items.Add(txtSetName.Text);
				this.Close();
			}
		}

		/// <summary>
		/// Removes strTaskNameTemp from the scheduler and the list; a failure is shown and
		/// swallowed, so the caller goes on to save the new task.
		/// </summary>
		public void DeleteTaskByName()
		{
			try
			{
				TaskScheduler.ScheduledTasks pTaskScheduler = new TaskScheduler.ScheduledTasks();
				pTaskScheduler.DeleteTask(strTaskNameTemp);
				lbTasksTemp.Items.Remove(strTaskNameTemp);
				pTaskScheduler.Dispose();
			}
			catch (Exception pException)
			{
				System.Windows.Forms.MessageBox.Show(pException.Message);
			}
		} 


		/// <summary>
		/// Allows digits (codes 48 to 57), the dot (46) and backspace (8); TryParse in the click
		/// handler still rejects dots.
		/// </summary>
		static bool CheckForNumeric( char ch)
		{
			int iAscii = ch;
			if((iAscii >= 48 && iAscii <= 57) || iAscii == 46 || iAscii == 8)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Marking the key handled drops it from the box.
		/// </summary>
		private void txtSetHour_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if(!CheckForNumeric(e.KeyChar))
				e.Handled = true;
		}

		private void txtSetMin_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if(!CheckForNumeric(e.KeyChar))
				e.Handled = true;
		}

		private void Schedule_Closed(object sender, System.EventArgs e)
		{
			// Lets SpiderForm see that the schedule window is no longer open.
			SpiderForm.ScheduleState = false;
		}
	}
}
