using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Spider.Tests
{
    public class ScheduleTests
    {
        static Schedule OpenSchedule() => Application.OpenForms.OfType<Schedule>().Single();

        [Fact]
        public void SetAndForgetSavesARunOnceTaskAndAnEditRenamesIt()
        {
            using (var host = new FormHost())
            {
                var form = host.Form;
                host.Do(() =>
                {
                    form.txtTaskName.Text = "daily";
                    form.btnSave.PerformClick();
                    form.btnSchedule.PerformClick();
                    var schedule = OpenSchedule();
                    schedule.txtSetName.Text = "nightly";
                    schedule.mcSet.Value = new DateTime(2031, 5, 17);
                    schedule.txtSetHour.Text = "3";
                    schedule.txtSetMin.Text = "45";
                    schedule.txtSetUsername.Text = "alex";
                    schedule.txtSetPassword.Text = "secret";
                    schedule.rbSetInterfaceOff.Checked = true;
                    schedule.cbSetProfile.SelectedItem = "daily";
                    schedule.btnSetAndForget.PerformClick();
                });

                var tasks = new TaskScheduler.ScheduledTasks();
                var task = tasks.OpenTask("nightly");
                Assert.Equal("daily", task.Parameters);
                Assert.EndsWith("Spider.exe", task.ApplicationName);
                Assert.Equal("alex", task.AccountName);
                Assert.Equal(new DateTime(2031, 5, 17, 3, 45, 0), task.Triggers.Single().StartTime);
                Assert.DoesNotContain("secret", File.ReadAllText(Directory.GetFiles(Path.Combine(host.Folder, "config"), "nightly.job", SearchOption.AllDirectories).Single()));
                Assert.Equal(new object[] { "nightly" }, form.lbTasks.Items.Cast<object>());
                Assert.False(SpiderForm.ScheduleState);

                // Picking the task opens Schedule to edit it; the new name replaces the one it was loaded with.
                host.Do(() =>
                {
                    form.lbTasks.SelectedItem = "nightly";
                    var schedule = OpenSchedule();
                    Assert.NotEqual("Set and Forget", schedule.btnSetAndForget.Text);
                    Assert.Equal("nightly", schedule.txtSetName.Text);
                    schedule.txtSetName.Text = "weekly";
                    schedule.btnSetAndForget.PerformClick();
                });
                Assert.Equal(new[] { "weekly" }, tasks.GetTaskNames());
                Assert.Equal("daily", tasks.OpenTask("weekly").Parameters);
                Assert.True(tasks.OpenTask("weekly").Hidden);
                Assert.Equal(new object[] { "weekly" }, form.lbTasks.Items.Cast<object>());
            }
        }
    }
}
