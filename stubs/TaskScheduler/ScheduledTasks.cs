// Stand-in for the Windows Task Scheduler library (namespace TaskScheduler), which cannot run here.
// It keeps each task as a small text file in one folder under the user's application data; it keeps
// no password and runs nothing. Only the members that Schedule and SpiderForm call are here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace TaskScheduler
{
	/// <summary>
	/// The folder of saved tasks.
	/// </summary>
	public class ScheduledTasks : IDisposable
	{
		internal static string Folder
		{
			get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Spider", "ScheduledTasks"); }
		}

		internal static string FileOf(string name)
		{
			return Path.Combine(Folder, name + ".job");
		}

		public Task CreateTask(string name)
		{
			return new Task(name);
		}

		public string[] GetTaskNames()
		{
			if (!Directory.Exists(Folder))
				return new string[0];
			List<string> names = new List<string>();
			foreach (string file in Directory.GetFiles(Folder, "*.job"))
				names.Add(Path.GetFileNameWithoutExtension(file));
			names.Sort(StringComparer.Ordinal);
			return names.ToArray();
		}

		/// <summary>
		/// Reads a saved task back; null when there is none of that name.
		/// </summary>
		public Task OpenTask(string name)
		{
			string file = FileOf(name);
			if (!File.Exists(file))
				return null;
			Task task = new Task(name);
			foreach (string line in File.ReadAllLines(file))
			{
				int colon = line.IndexOf(':');
				if (colon < 0)
					continue;
				string value = line.Substring(colon + 1).Trim();
				switch (line.Substring(0, colon))
				{
					case "program": task.ApplicationName = value; break;
					case "parameters": task.Parameters = value; break;
					case "account": task.AccountName = value; break;
					case "hidden": task.Hidden = bool.Parse(value); break;
					case "runonce": task.Triggers.Add(new RunOnceTrigger(DateTime.Parse(value, CultureInfo.InvariantCulture))); break;
				}
			}
			return task;
		}

		public bool DeleteTask(string name)
		{
			string file = FileOf(name);
			if (!File.Exists(file))
				return false;
			File.Delete(file);
			return true;
		}

		public void Dispose()
		{
		}
	}

	/// <summary>
	/// One scheduled task: the program it would start, with its parameters, and when.
	/// </summary>
	public class Task
	{
		private readonly string _name;

		internal Task(string name)
		{
			_name = name;
			Triggers = new List<RunOnceTrigger>();
		}

		public string Name
		{
			get { return _name; }
		}

		public string ApplicationName { get; set; }
		public string Parameters { get; set; }
		public bool Hidden { get; set; }
		public string AccountName { get; internal set; }
		public List<RunOnceTrigger> Triggers { get; private set; }

		/// <summary>
		/// The account is kept; the password is not, since nothing here runs the task.
		/// </summary>
		public void SetAccountInformation(string accountName, string password)
		{
			AccountName = accountName;
		}

		public void Save()
		{
			Directory.CreateDirectory(ScheduledTasks.Folder);
			List<string> lines = new List<string>();
			lines.Add("name: " + _name);
			lines.Add("program: " + ApplicationName);
			lines.Add("parameters: " + Parameters);
			lines.Add("account: " + AccountName);
			lines.Add("hidden: " + Hidden);
			foreach (RunOnceTrigger trigger in Triggers)
				lines.Add("runonce: " + trigger.StartTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
			File.WriteAllLines(ScheduledTasks.FileOf(_name), lines.ToArray());
		}

		public void Close()
		{
		}
	}

	/// <summary>
	/// Runs a task once, at the given time.
	/// </summary>
	public class RunOnceTrigger
	{
		private readonly DateTime _startTime;

		public RunOnceTrigger(DateTime startTime)
		{
			_startTime = startTime;
		}

		public DateTime StartTime
		{
			get { return _startTime; }
		}
	}
}
