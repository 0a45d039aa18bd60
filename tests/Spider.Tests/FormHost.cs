using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Spider.Tests
{
    /// <summary>
    /// Runs a SpiderForm on a window thread of its own, as the program does; the test acts on it through
    /// Do. Closing the window ends the process, so the host disposes it. TaskManager keeps the first
    /// tasks folder it saves in for the whole process, so every window here starts in the same folder.
    /// </summary>
    sealed class FormHost : IDisposable
    {
        static readonly string SharedFolder = Path.Combine(Path.GetTempPath(), "spider_" + Guid.NewGuid().ToString("N"));

        readonly ManualResetEvent _shown = new ManualResetEvent(false);

        public FormHost()
        {
            Folder = SharedFolder;
            Directory.CreateDirectory(Folder);
            Directory.SetCurrentDirectory(Folder);
            // The Task Scheduler stand-in keeps its tasks under the user's application data.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Folder, "config"));

            var thread = new Thread(() =>
            {
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                Form = new SpiderForm();
                Form.Shown += (sender, e) => _shown.Set();
                Application.Run(Form);
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            Assert.True(_shown.WaitOne(30000), "the window did not open");
        }

        public string Folder { get; }

        public SpiderForm Form { get; private set; }

        public T Do<T>(Func<T> action) => (T)Form.Invoke(action);

        public void Do(Action action) => Form.Invoke(action);

        public void Dispose()
        {
            Do(() => Form.btnStop.PerformClick());
            Do(() => Form.Dispose());
        }

        /// <summary>Waits up to 30 seconds for the condition, which the crawl's threads make true.</summary>
        public static void Eventually(Func<bool> condition, string what)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(30), "timed out waiting for " + what);
                Thread.Sleep(100);
            }
        }
    }
}
