/*
 * Drives the Schedule dialog from the main window through FormHost and checks the tasks it saves,
 * read back through TaskScheduler.ScheduledTasks, and the task names shown in lbTasks. Each test
 * first saves a profile with btnSave so the dialog has one to name, then opens the dialog with
 * btnSchedule or by picking a listed task, and finds it in Application.OpenForms. When a click
 * must show a message box, ClickForAMessage queues the click and closes the box from the test
 * thread, because a modal box keeps a direct click from returning. The tests cover saving,
 * renaming through an edit, and refusals before and after the old task is deleted.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Spider.Tests
{
    public class ScheduleTests
    {
        /// <summary>
        /// Single fails the test when no Schedule, or more than one, is open.
        /// </summary>
        static Schedule OpenSchedule() => Application.OpenForms.OfType<Schedule>().Single();

        [Fact]
        public void SetAndForgetSavesARunOnceTaskAndAnEditRenamesIt()
        {
            using (var host = new FormHost())
            {
                var form = host.Form;
                host.Do(() =>
                {
                    // A culture whose dates are not ten characters long.
                    System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
                    form.txtTaskName.Text = "daily";
                    form.btnSave.PerformClick();
                    form.btnSchedule.PerformClick();
                    var schedule = OpenSchedule();
                    schedule.txtSetName.Text = "nightly";
                    // The calendar gives the day and the two text boxes give the hour and minute;
                    // the trigger's start time is their combination.
                    schedule.mcSet.Value = new DateTime(2031, 5, 17);
                    schedule.txtSetHour.Text = "3";
                    schedule.txtSetMin.Text = "45";
                    schedule.txtSetUsername.Text = "alex";
                    schedule.txtSetPassword.Text = "secret";
                    // Turning the interface off is what makes the saved task hidden, which is
                    // still true after the edit below.
                    schedule.rbSetInterfaceOff.Checked = true;
                    // The chosen profile becomes the task's parameters, the argument Spider.exe is
                    // started with.
                    schedule.cbSetProfile.SelectedItem = "daily";
                    schedule.btnSetAndForget.PerformClick();
                });

                // The task is read back from the scheduler, not from the dialog's fields.
                var tasks = new TaskScheduler.ScheduledTasks();
                var task = tasks.OpenTask("nightly");
                Assert.Equal("daily", task.Parameters);
                Assert.EndsWith("Spider.exe", task.ApplicationName);
                Assert.Equal("alex", task.AccountName);
                Assert.Equal(new DateTime(2031, 5, 17, 3, 45, 0), task.Triggers.Single().StartTime);
                // The saved job file, found anywhere below the config folder, must not contain the
                // password.
                Assert.DoesNotContain("secret", File.ReadAllText(Directory.GetFiles(Path.Combine(host.Folder, "config"), "nightly.job", SearchOption.AllDirectories).Single()));
                // The list shows the task's name, not the profile it runs.
                Assert.Equal(new object[] { "nightly" }, form.lbTasks.Items.Cast<object>());
                // ScheduleState is false again once the dialog has saved.
                Assert.False(SpiderForm.ScheduleState);

                // Picking the task opens Schedule to edit it; the new name replaces the one it was loaded with.
                host.Do(() =>
                {
                    form.lbTasks.SelectedItem = "nightly";
                    var schedule = OpenSchedule();
                    // In edit mode the button's caption differs from the one used for a new task.
                    Assert.NotEqual("Set and Forget", schedule.btnSetAndForget.Text);
                    Assert.Equal("nightly", schedule.txtSetName.Text);
                    schedule.txtSetName.Text = "weekly";
                    schedule.btnSetAndForget.PerformClick();
                });
                // Renaming deletes the task under its old name, so exactly one task remains.
                Assert.Equal(new[] { "weekly" }, tasks.GetTaskNames());
                Assert.Equal("daily", tasks.OpenTask("weekly").Parameters);
                Assert.True(tasks.OpenTask("weekly").Hidden);
                Assert.Equal(new object[] { "weekly" }, form.lbTasks.Items.Cast<object>());
            }
        }

        /// <summary>Clicks the dialog's button, and closes the message that it must show.</summary>
        static void ClickForAMessage(FormHost host, Schedule schedule)
        {
            // BeginInvoke queues the click on the dialog's thread and returns, so this thread is
            // free to find the box while the click waits for it.
            schedule.BeginInvoke((Action)(() => schedule.btnSetAndForget.PerformClick()));
            Form message = null;
            // The message box is found among the open forms by its type name, read on the window's
            // thread.
            FormHost.Eventually(() => (message = host.Do(() => Application.OpenForms.OfType<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm"))) != null, "the message");
            // Closing the box lets the queued click handler finish.
            host.Do(() => message.Close());
        }

        [Fact]
        public void ScheduleRefusesAWrongTimeAndAnEditKeepsItsTaskUntilTheNewOneIsSaved()
        {
            using (var host = new FormHost())
            {
                var form = host.Form;
                var tasks = new TaskScheduler.ScheduledTasks();
                // The dialog is returned so the later steps keep using the same instance.
                var schedule = host.Do(() =>
                {
                    form.txtTaskName.Text = "weekend";
                    form.btnSave.PerformClick();
                    form.btnSchedule.PerformClick();
                    var created = OpenSchedule();
                    created.txtSetName.Text = "saturday";
                    // Hour 24 is out of range, so saving is refused and no task named saturday
                    // exists.
                    created.txtSetHour.Text = "24";
                    created.txtSetMin.Text = "30";
                    created.txtSetUsername.Text = "alex";
                    created.txtSetPassword.Text = "secret";
                    // The profile typed, not picked from the list.
                    created.cbSetProfile.Text = "weekend";
                    return created;
                });
                ClickForAMessage(host, schedule);
                Assert.Null(tasks.OpenTask("saturday"));

                host.Do(() =>
                {
                    schedule.txtSetHour.Text = "7";
                    schedule.btnSetAndForget.PerformClick();
                });
                // With hour 7 the same dialog saves, and the typed profile text becomes the
                // parameters.
                Assert.Equal("weekend", tasks.OpenTask("saturday").Parameters);

                // An edit with a wrong minute is refused before the task is deleted.
                schedule = host.Do(() =>
                {
                    form.lbTasks.SelectedItem = "saturday";
                    var edited = OpenSchedule();
                    // "3.5" is not a whole number of minutes.
                    edited.txtSetMin.Text = "3.5";
                    return edited;
                });
                ClickForAMessage(host, schedule);
                // The refused edit leaves the old task in place.
                Assert.NotNull(tasks.OpenTask("saturday"));

                // A new name that cannot be saved is not listed.
                host.Do(() => schedule.txtSetMin.Text = "35");
                // A name with slashes cannot be saved as a task.
                host.Do(() => schedule.txtSetName.Text = "no/such/folder");
                ClickForAMessage(host, schedule);
                // This edit deletes the old task before the new save fails, so neither name
                // remains.
                Assert.Null(tasks.OpenTask("saturday"));
                Assert.DoesNotContain("no/such/folder", host.Do(() => form.lbTasks.Items.Cast<object>().ToArray()));
            }
        }
    }
}
