/*
 * Tests DABClass against real folders on disk: each test gets its own temp root holding source and
 * backup folders, and MakeFolders seeds a known mix of new, changed and unchanged files. Helpers
 * turn DABClass events into awaitable tasks that fail after a fixed timeout instead of hanging.
 * The copy tests first await a completed scan, because they assert on lists that the scan fills.
 * Dispose deletes the whole root after each test.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace DirectoryAutoBackUp.Tests
{
    /// <summary>
    /// The settings store is one for all tests, so they stay in one class and run one at a time.
    /// </summary>
    public class DABClassTests : IDisposable
    {
        /// <summary>
        /// Every wait on an event passes through this limit, so an event that is never raised fails
        /// the test after 10 seconds.
        /// </summary>
        static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);
        /// <summary>
        /// xUnit creates a new instance for each test, so the random name keeps the tests' folders
        /// apart.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "dab-" + Path.GetRandomFileName());
        readonly string source;
        readonly string backup;

        public DABClassTests()
        {
            this.source = Path.Combine(this.root, "source");
            this.backup = Path.Combine(this.root, "backup");
        }

        /// <summary>
        /// Removes the test's folders together with any backup copies written into them.
        /// </summary>
        public void Dispose() => Directory.Delete(this.root, true);

        /// <summary>
        /// Calls the lambda synchronously on the reporting thread, unlike Progress&lt;T&gt;, which
        /// posts to a captured context; this lets a test react at the exact stage being reported.
        /// </summary>
        class ActionProgress<T>(Action<T> report) : IProgress<T>
        {
            public void Report(T value) => report(value);
        }

        /// <summary>
        /// A source with a new folder, a new file, a changed file and an unchanged one.
        /// </summary>
        DABClass MakeFolders()
        {
            // The DABClass is constructed before any file is written; the writes into the backup
            // folder below need that folder to exist.
            var dab = new DABClass(this.source, this.backup);
            Directory.CreateDirectory(Path.Combine(this.source, "sub"));
            // The new file (1024 bytes) and the changed file (2048 bytes) add up to the 3072 bytes
            // the size assertion expects.
            File.WriteAllBytes(Path.Combine(this.source, "sub", "new.txt"), new byte[1024]);
            File.WriteAllBytes(Path.Combine(this.source, "changed.txt"), new byte[2048]);
            File.WriteAllText(Path.Combine(this.backup, "changed.txt"), "old");
            File.WriteAllText(Path.Combine(this.source, "same.txt"), "same");
            File.WriteAllText(Path.Combine(this.backup, "same.txt"), "same");
            // same.txt ends up with equal content and equal times on both sides, while the backup
            // of changed.txt is an hour older than its source.
            var time = DateTime.UtcNow.AddHours(-1);
            File.SetLastWriteTimeUtc(Path.Combine(this.backup, "changed.txt"), time);
            File.SetLastWriteTimeUtc(Path.Combine(this.source, "same.txt"), time);
            File.SetLastWriteTimeUtc(Path.Combine(this.backup, "same.txt"), time);
            return dab;
        }

        static async Task ScanAsync(DABClass dab)
        {
            var finished = new TaskCompletionSource();
            // The event handler must return a bool; `|| true` returns true even when the task was
            // already completed by an earlier raise.
            dab.ReadFilesFinish += () => finished.TrySetResult() || true;
            dab.StartRead(null);
            await finished.Task.WaitAsync(Timeout);
        }

        static Task<LogClass> LogEntryAsync(DABClass dab, string message)
        {
            var entry = new TaskCompletionSource<LogClass>();
            // Only the exact message completes the task; other log entries are ignored, and
            // repeats do not throw because TrySetResult is used.
            dab.LogStatusEvent += log => { if (log.Message == message) entry.TrySetResult(log); };
            return entry.Task.WaitAsync(Timeout);
        }

        [Fact]
        public async Task Scan_finds_new_folders_and_new_or_changed_files_with_their_size()
        {
            var dab = this.MakeFolders();
            await ScanAsync(dab);

            Assert.Equal(new[] { "sub" }, dab.DirectoryNewAndModified);
            // Sorted because the scan gives no fixed order; same.txt must be absent.
            Assert.Equal(new[] { "changed.txt", Path.Combine("sub", "new.txt") }, dab.FilesNewAndModified.Order());
            // 3072 / 1048576 = 0.0029296875 MB, compared to 9 decimal places.
            Assert.Equal(3072 / 1048576.0, (await dab.CalculateTotalSizeAsync()).TotalSizeInMB, 9);
        }

        [Fact]
        public async Task Backup_copies_the_scanned_files_records_failures_and_finishes_once()
        {
            var dab = this.MakeFolders();
            File.WriteAllText(Path.Combine(this.source, "blocked.txt"), "x");
            // A directory with the file's name in the backup folder makes copying blocked.txt
            // fail, so the file lands in ExceptionListFiles.
            Directory.CreateDirectory(Path.Combine(this.backup, "blocked.txt"));
            await ScanAsync(dab);

            int finishCount = 0;
            var finished = new TaskCompletionSource();
            // Interlocked is used because the event can be raised from another thread.
            dab.CopyFilesFinish += () => { Interlocked.Increment(ref finishCount); return finished.TrySetResult() || true; };
            dab.StartCopy(null);
            await finished.Task.WaitAsync(Timeout);
            // The pause gives a second raise of CopyFilesFinish time to arrive before the count is
            // checked.
            await Task.Delay(300);

            Assert.Equal(1, finishCount);
            Assert.Equal(new[] { "changed.txt", Path.Combine("sub", "new.txt") }, dab.SuccessCopyFiles.Order());
            Assert.Equal(new[] { "blocked.txt" }, dab.ExceptionListFiles);
            Assert.Equal(2048, new FileInfo(Path.Combine(this.backup, "changed.txt")).Length);
            Assert.True(File.Exists(Path.Combine(this.backup, "sub", "new.txt")));
        }

        [Fact]
        public async Task Stopped_backup_copies_no_file()
        {
            var dab = this.MakeFolders();
            await ScanAsync(dab);

            // An already-cancelled token must make the copy return false without touching the
            // backup: changed.txt still reads "old".
            Assert.False(await dab.CopyDirectoriesAsync(null, new CancellationToken(true)));
            Assert.False(File.Exists(Path.Combine(this.backup, "sub", "new.txt")));
            Assert.Equal("old", File.ReadAllText(Path.Combine(this.backup, "changed.txt")));
            Assert.Empty(dab.SuccessCopyFiles);
        }

        [Fact]
        public async Task Backup_with_a_missing_backup_folder_copies_nothing_and_finishes()
        {
            var dab = this.MakeFolders();
            await ScanAsync(dab);
            // The backup folder is removed after the scan, so the copy finds its target missing.
            Directory.Delete(this.backup, true);

            var finished = new TaskCompletionSource();
            dab.CopyFilesFinish += () => finished.TrySetResult() || true;
            // The log listener is attached before StartCopy so the entry cannot be missed.
            var notFound = LogEntryAsync(dab, "پوشه در مسیر یافت نشد");
            dab.StartCopy(null);
            await Task.WhenAll(finished.Task.WaitAsync(Timeout), notFound);

            Assert.False(Directory.Exists(this.backup));
            Assert.Empty(dab.SuccessCopyFiles);
        }

        [Theory]
        [InlineData("آغاز عملیات شناسایی فایل ها")]
        [InlineData("آغاز یافتن فایلهای جدید")]
        public async Task Stopped_scan_logs_the_stop_and_never_finishes(string stopAt)
        {
            var dab = this.MakeFolders();
            bool finished = false;
            dab.ReadFilesFinish += () => finished = true;
            var stopLogged = LogEntryAsync(dab, "عملیات شناسایی توسط کاربر متوقف گردید");
            dab.StartRead(new ActionProgress<(string, double)>(report =>
            {
                // StopRead runs inside the synchronous report, so the stop lands at exactly that
                // stage.
                if (report.Item1 == stopAt) dab.StopRead();
            }));

            await stopLogged;
            Assert.False(finished);
        }

        [Fact]
        public async Task Scan_of_a_missing_backup_folder_logs_the_error_and_never_finishes()
        {
            var dab = this.MakeFolders();
            Directory.Delete(this.backup, true);
            bool finished = false;
            dab.ReadFilesFinish += () => finished = true;
            var error = new TaskCompletionSource();
            // The message is matched with StartsWith because the error entry carries text after
            // the fixed prefix.
            dab.LogStatusEvent += log => { if (log.Message.StartsWith("در پردازش خطایی رخ داده است")) error.TrySetResult(); };
            dab.StartRead(null);

            await error.Task.WaitAsync(Timeout);
            Assert.False(finished);
            Assert.Empty(dab.FilesNewAndModified);
        }

        [Fact]
        public async Task Log_entry_keeps_the_time_it_was_made()
        {
            var dab = new DABClass(this.source, this.backup);
            // Assigning the path it already holds still produces the change entry.
            var entry = LogEntryAsync(dab, "تغییر آدرس مبدا: " + this.source);
            dab.BaseSourcePath = this.source;
            var log = await entry;

            var date = log.Date;
            // Reading Date again after a delay checks that the time is stored when the entry is
            // made, not recomputed on each read.
            await Task.Delay(50);
            Assert.Equal(date, log.Date);
        }

        [Fact]
        public void Settings_store_paths_create_missing_folders_and_refuse_equal_paths()
        {
            var dab = new DABClass(this.source, this.backup);
            string other = Path.Combine(this.root, "other");

            dab.BackupRoutePath = other;
            // The new backup path is written to the shared settings store, while the stored source
            // path stays the one given to the constructor.
            Assert.Equal(other, Properties.Settings.Default["BackupPath"]);
            Assert.Equal(this.source, Properties.Settings.Default.SourcePath);
            Assert.True(Directory.Exists(other));

            // Equal source and backup paths are rejected at construction.
            Assert.Throws<ArgumentException>(() => new DABClass(this.source, this.source));

            string missing = Path.Combine(this.root, "missing");
            // With false, a missing folder is reported as absent and is not created.
            Assert.False(dab.CheckExistDirectory(missing, false));
            Assert.False(Directory.Exists(missing));
        }
    }
}
