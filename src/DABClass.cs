/*
 * Compares a source directory tree with a backup tree and copies new or newer items from the
 * source into the backup. Both paths are stored in application settings. StartRead lists both
 * trees on parallel tasks and then records the relative paths of directories missing from the
 * backup and of files that are missing or have a later write time. StartCopy then creates those
 * directories and copies those files, reporting byte-based progress and a time estimate. Both runs
 * share the observable lists and report status, errors and completion through events, so StartCopy
 * depends on the lists that a prior read filled.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DirectoryAutoBackUp
{
    public class DABClass
    {
        #region Handle
        /// <summary>
        /// ReadFilesFinish is raised only when a read finishes without being cancelled or failing.
        /// CopyFilesFinish is also raised when a path is missing and after a copy that stopped
        /// early.
        /// </summary>
        public event ReadFilesHandle ReadFilesFinish;
        public event CopyFilesHandle CopyFilesFinish;
        public event LogStatusHandle LogStatusEvent;

        #endregion
        #region Extra Props
        /// <summary>
        /// StartCopy and StartRead each create a new source, and the Stop methods cancel whichever
        /// source was created last.
        /// </summary>
        CancellationTokenSource prvCopyCancellationTokenSource { get; set; }
        CancellationTokenSource prvReadCancellationTokenSource { get; set; }
        #endregion
        #region Props
        /// <summary>
        /// The setter first runs CheckExistDirectory with creation enabled, which throws on
        /// failure, so a path that cannot be created is never saved to settings.
        /// </summary>
        public string BaseSourcePath
        {
            get { return Properties.Settings.Default["SourcePath"].ToString(); }
            set
            {
                CheckExistDirectory(value, true);
                Properties.Settings.Default["SourcePath"] = value;
                Properties.Settings.Default.Save();
                Log("تغییر آدرس مبدا: " + value);
            }
        }
        public string BackupRoutePath
        {
            get { return Properties.Settings.Default["BackupPath"].ToString(); }
            set
            {
                CheckExistDirectory(value, true);
                Properties.Settings.Default["BackupPath"] = value;
                Properties.Settings.Default.Save();
                Log("تغییر آدرس مقصد: " + value);
            }
        }
        /// <summary>
        /// The four listing collections are replaced with new instances on every read, while the
        /// remaining collections are cleared and refilled in place. Holders of an earlier reference
        /// must read the property again after a read.
        /// </summary>
        public ObservableCollection<string> DirectorySourceList { get; set; } = new ();
        public ObservableCollection<string> FilesSourceList { get; set; } = new ();
        public ObservableCollection<string> DirectoryBackupList { get; set; } = new ();
        public ObservableCollection<string> FilesBackupList { get; set; } = new ();
        public ObservableCollection<string> FilesNewAndModified { get; set; } = new ();
        public ObservableCollection<string> DirectoryNewAndModified { get; set; } = new ();
        public ObservableCollection<string> DirectoryDelete { get; set; } = new ();
        public ObservableCollection<string> FilesDelete { get; set; } = new ();
        /// <summary>
        /// ExceptionList collects messages from path checks, the constructor and failures of a
        /// whole run. ExceptionListFiles holds the relative paths of files whose copy failed.
        /// NewList clears only ExceptionListFiles, so ExceptionList keeps growing across runs.
        /// </summary>
        public ObservableCollection<string> ExceptionList { get; set; } = new ();
        public ObservableCollection<string> ExceptionListFiles { get; set; } = new ();
        public ObservableCollection<string> SuccessCopyFiles { get; set; } = new ();
        /// <summary>
        /// A read adds up this percentage: 10 at the start, then 20 from each listing task, which
        /// reaches 50 before the comparison spreads the remaining 50 across the items.
        /// </summary>
        private double prvReadProgress { get; set; } = 0;

        #endregion
        #region ctor
        /// <summary>
        /// A non-empty argument overrides the stored setting. An empty argument falls back to the
        /// stored value, and if that is also empty, to the application base directory for the
        /// source and its "backup" folder for the backup. No handler can be attached yet, so the
        /// Log calls made during construction reach no listener.
        /// </summary>
        public DABClass(string sourcePath = "", string backupPath = "")
        {
            if (string.IsNullOrEmpty(sourcePath) && string.IsNullOrEmpty(BaseSourcePath))
            {
                BaseSourcePath = AppDomain.CurrentDomain.BaseDirectory;
            }
            if (string.IsNullOrEmpty(backupPath) && string.IsNullOrEmpty(BackupRoutePath))
            {
                BackupRoutePath = AppDomain.CurrentDomain.BaseDirectory + "backup";
            }
            // Every assignment goes through the setter, even when the stored value is written
            // back, so the directory is checked or created and the settings are saved again.
            BaseSourcePath = string.IsNullOrEmpty(sourcePath) ? BaseSourcePath : sourcePath;
            BackupRoutePath = string.IsNullOrEmpty(backupPath) ? BackupRoutePath : backupPath;

            // The comparison is by text with case ignored. For example, "C:\Data" and "c:\data"
            // count as equal and cause the ArgumentException below.
            if (CheckEqualsDirectory())
            {
                Log("آدرس های فایل یکسان است");
                ExceptionList.Add("Equals Path!");
                throw new ArgumentException("Equals Path!");
            }
            
        }
        #endregion
        #region Log
        private void Log(string message)
        {
            LogStatusEvent?.Invoke(new LogClass() { Message = message });
        }
        #endregion
        #region General Methods

        /// <summary>
        /// Resets the read progress to 0 and empties the listing, result and per-file error lists.
        /// It leaves ExceptionList, DirectoryDelete and FilesDelete untouched.
        /// </summary>
        public void NewList()
        {
            this.prvReadProgress = 0;
            DirectorySourceList.Clear();
            FilesSourceList.Clear();
            DirectoryBackupList.Clear();
            FilesBackupList.Clear();
            DirectoryNewAndModified.Clear();
            FilesNewAndModified.Clear();
            ExceptionListFiles.Clear();
            SuccessCopyFiles.Clear();
            
        }

        public bool CheckEqualsDirectory()
        {
            Log("بررسی پوشه!");
            return BaseSourcePath.Equals(BackupRoutePath, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// بررسی موجودیت پوشه در مسیر
        /// <para>در صورت نبود کنترل ایجاد با مقدار پیش فرض کاذب</para>
        /// </summary>
        /// <param name="dirPath">مسیر پوشه</param>
        /// <param name="isCreate">کنترل ایجاد</param>
        /// <returns></returns>
        public bool CheckExistDirectory(string dirPath, bool isCreate = false)
        {
            // Returns true if the directory exists or was just created, and false if it is absent
            // and isCreate is false. Any exception is logged, added to ExceptionList and rethrown
            // as a plain Exception carrying the message and source.
            try
            {
                Log("بررسی موجودیت پوشه");
                if (Directory.Exists(dirPath)) return true;
                if (isCreate) { Directory.CreateDirectory(dirPath); return true; }
            }
            catch (Exception ex)
            {
                string message = ex.Message + "\r\n" + ex.Source;
                Log(message);
                ExceptionList.Add(message);
                throw new Exception(message);
            }
            return false;
        }
        /// <summary>
        /// شروع روند انتقال پوشه و فایل از مبدا به مقصد
        /// </summary>
        public async void StartCopy(IProgress<(string, double, TimeSpan)> progress)
        {
            Log("آغاز عملیات انتقال");
            // If either directory is missing, the copy never starts, but CopyFilesFinish is still
            // raised so listeners get a finish signal either way.
            if (!CheckExistDirectory(BaseSourcePath, false) || !CheckExistDirectory(BackupRoutePath, false))
            {
                Log("پوشه در مسیر یافت نشد");
                Log("مسیر را درست وارد نمایید.");
                CopyFilesFinish?.Invoke();
                return;
            }
            else
            {
                prvCopyCancellationTokenSource = new CancellationTokenSource();
                var cancellationToken = prvCopyCancellationTokenSource.Token;
                try
                {
                    // اجرای عملیات کپی در یک Task جداگانه
                    await Task.Run(() => CopyDirectory(progress, cancellationToken), cancellationToken);

                    // CopyDirectoriesAsync returns false instead of throwing when it is cancelled
                    // or fails, so this event is also raised after a stop. The
                    // TaskCanceledException branch is reached only when the token is cancelled
                    // before Task.Run starts the work.
                    CopyFilesFinish?.Invoke();
                }
                catch (TaskCanceledException)
                {
                    Log("عملیات توسط کاربر متوقف گردید");
                    Console.WriteLine("The copy operation was canceled.");
                }
                catch (Exception ex)
                {
                    Log("در انتقال خطایی رخ داده است\r\n" + ex.Message + "\r\n" + ex.Source);
                    ExceptionList.Add(ex.Message);
                    Console.WriteLine("Error during copy: " + ex.Message + "\r\n" + ex.Source);
                }
            }
        }

        /// <summary>
        /// The message is logged even when no copy is running.
        /// </summary>
        public void StopCopy()
        {
            this.prvCopyCancellationTokenSource?.Cancel();
            Log("عملیات انتقال توسط کاربر متوقف گردید");
        }

        /// <summary>
        /// The OperationCanceledException branch covers both ThrowIfCancellationRequested in
        /// GetReadData and a cancelled Task.Run. ReadFilesFinish is not raised on cancellation or
        /// error.
        /// </summary>
        public async void StartRead(IProgress<(string, double)> progress)
        {
            Log("آغاز عملیات بررسی و شناسایی فایل ها");
            prvReadCancellationTokenSource = new CancellationTokenSource();
            var cancellationToken = prvReadCancellationTokenSource.Token;
            try
            {
                // اجرای عملیات خواندن داده‌ها در یک Task جداگانه
                await Task.Run(() => GetReadData(progress, cancellationToken), cancellationToken);

                ReadFilesFinish?.Invoke();
            }
            catch (OperationCanceledException)
            {
                Log("عملیات شناسایی توسط کاربر متوقف گردید");
                Console.WriteLine("The read operation was canceled.");
            }
            catch (Exception ex)
            {
                Log("در پردازش خطایی رخ داده است\r\n" + ex.Message + "\r\n" + ex.Source);
                ExceptionList.Add(ex.Message);
                Console.WriteLine("Error during read: " + ex.Message + "\r\n" + ex.Source);
            }
        }

        /// <summary>
        /// The token is checked only after the listings and after the comparison finish, so a
        /// directory enumeration that is already under way runs to completion first.
        /// </summary>
        public void StopRead()
        {
            this.prvReadCancellationTokenSource?.Cancel();
        }

        private async Task GetReadData(IProgress<(string, double)> progress, CancellationToken cancellationToken)
        {
            // پاکسازی لیست‌ها
            NewList();
            // This starting 10 percent is added to the value that NewList has just reset to 0.
            prvReadProgress += 10;
            progress?.Report(("آغاز عملیات شناسایی فایل ها", prvReadProgress));

            // The two listings run in parallel, and each replaces only its own pair of
            // collections. An exception from either one, such as a missing directory, comes out of
            // WhenAll and reaches the general catch in StartRead.
            var sourceTask = Task.Run(() => GetSourceDirectories(progress));
            var destTask = Task.Run(() => GetBackupDirectories(progress));

            // اجرای عملیات به صورت همزمان
            await Task.WhenAll(sourceTask, destTask);
            // This check sits after both listings so that a stop skips the comparison.
            cancellationToken.ThrowIfCancellationRequested();

            progress?.Report(("آغاز یافتن فایلهای جدید", prvReadProgress));
            await GetNewAndModifiedFiles(progress); // شناسایی فایل‌های جدید و تغییر یافته
            cancellationToken.ThrowIfCancellationRequested();
        }

        /// <summary>
        /// Recursively lists the full paths of all subdirectories and files under the source,
        /// adding 20 to the read progress in four steps of 5. There is no await, so the method runs
        /// synchronously inside its Task.Run, and Thread.Sleep blocks that pool thread briefly.
        /// </summary>
        public async Task<Tuple<ObservableCollection<string>, ObservableCollection<string>>> GetSourceDirectories(IProgress<(string, double)> progress)
        {
            string status = "بررسی منبع";
            prvReadProgress += 5;
            Log(status);
            progress?.Report((status, prvReadProgress));
            Thread.Sleep(10);
            status = "بررسی پوشه‌های منبع";
            Log(status);
            DirectorySourceList = new ObservableCollection<string>(Directory.GetDirectories(BaseSourcePath, "*", SearchOption.AllDirectories));
            prvReadProgress += 5;
            progress?.Report((status, prvReadProgress));
            status = "بررسی فایل‌های منبع";
            Log(status);
            FilesSourceList = new ObservableCollection<string>(Directory.GetFiles(BaseSourcePath, "*", SearchOption.AllDirectories));
            prvReadProgress += 5;
            progress?.Report((status, prvReadProgress));
            status = "اتمام بررسی منبع";
            Log(status);
            prvReadProgress += 5;
            progress?.Report((status, prvReadProgress));
            Thread.Sleep(10);
            return new Tuple<ObservableCollection<string>, ObservableCollection<string>>(DirectorySourceList, FilesSourceList);
        }

        /// <summary>
        /// Does the same as GetSourceDirectories for the backup tree and adds its own 20 percent.
        /// </summary>
        public async Task<Tuple<ObservableCollection<string>, ObservableCollection<string>>> GetBackupDirectories(IProgress<(string, double)> progress)
        {
            string status = $" بررسی مقصد";
            Log(status);
            prvReadProgress += 5;
            progress?.Report((status, prvReadProgress));
            Thread.Sleep(10);
            status = "بررسی پوشه های مقصد";
            Log(status);
            prvReadProgress += 5;
            progress?.Report((status, prvReadProgress));
            DirectoryBackupList = new ObservableCollection<string>(Directory.GetDirectories(BackupRoutePath, "*", SearchOption.AllDirectories));
            status = "بررسی فایل های مقصد";
            Log(status);
            prvReadProgress += 5;
            progress?.Report((status, prvReadProgress));
            FilesBackupList = new ObservableCollection<string>(Directory.GetFiles(BackupRoutePath, "*", SearchOption.AllDirectories));
            prvReadProgress += 5;
            status = "اتمام بررسی مقصد";
            progress?.Report((status, prvReadProgress));
            Log(status);
            Thread.Sleep(10);
            return new Tuple<ObservableCollection<string>, ObservableCollection<string>>(DirectoryBackupList, FilesBackupList);
        }

        /// <summary>
        /// Maps each source path to its counterpart in the backup through its relative path, then
        /// looks for that counterpart in the backup listing by exact, case-sensitive string match.
        /// A directory is flagged only when it is missing. A file is also flagged when its UTC
        /// write time in the source is later than in the backup. Relative paths are stored so that
        /// CopyDirectoriesAsync can join them to either root.
        /// </summary>
        public async Task<Tuple<ObservableCollection<string>, ObservableCollection<string>>> GetNewAndModifiedFiles(IProgress<(string, double)> progress)
        {
            this.DirectoryNewAndModified.Clear();
            this.FilesNewAndModified.Clear();
            double totalItems = this.DirectorySourceList.Count + this.FilesSourceList.Count;
            double progressPercentage = this.prvReadProgress;
            // For example, 3 directories and 7 files make 10 items, so each adds 5 and progress
            // climbs from 50 to 100. With 0 items the increment is infinite, but neither loop
            // runs, so nothing is reported.
            double increment = 50.0 / totalItems; // هر گام پردازش به این مقدار درصد پیشرفت اضافه می‌کند
            for (int i = 0; i < DirectorySourceList.Count; i++)
            {
                string path = DirectorySourceList[i];
                string relativePath = Path.GetRelativePath(BaseSourcePath, path);
                string dst = Path.Combine(BackupRoutePath, relativePath);
                if (!DirectoryBackupList.Contains(dst)) // از Contains برای یافتن پوشه‌های جدید استفاده می‌کنیم
                {
                    Log("پوشه جدید شناسایی شد: " + relativePath);
                    DirectoryNewAndModified.Add(relativePath);
                }
                progressPercentage += increment;
                progress?.Report(("بررسی پوشه: " + relativePath, progressPercentage));
            }

            for (int i = 0; i < FilesSourceList.Count; i++)
            {
                string file = FilesSourceList[i];
                string relativeFilePath = Path.GetRelativePath(BaseSourcePath, file);
                string destFilePath = Path.Combine(BackupRoutePath, relativeFilePath);
                // If the file is missing from the listing, the || stops there, so the write time
                // of a backup file that does not exist is never read.
                if (!FilesBackupList.Contains(destFilePath) || File.GetLastWriteTimeUtc(file) > File.GetLastWriteTimeUtc(destFilePath)) //فایل نباشد یا بروزرسانی شده باشد
                {
                    Log("فایل شناسایی شده: " + file);
                    FilesNewAndModified.Add(relativeFilePath);
                }
                progressPercentage += increment;
                progress?.Report(("بررسی فایل: " + relativeFilePath, progressPercentage));
            }

            return new Tuple<ObservableCollection<string>, ObservableCollection<string>>(DirectoryNewAndModified, FilesNewAndModified);
        }
        /// <summary>
        /// محاسبه حجم کل فایل‌هایی که در FilesNewAndModified وجود دارند.
        /// </summary>
        /// <returns></returns>
        public async Task<(double TotalSizeInMB, double TotalSizeInGB)> CalculateTotalSizeAsync()
        {
            long totalSize = 0;

            // کل حجم فایلها را محاسبه می‌کنیم
            foreach (var file in this.FilesNewAndModified)
            {
                var sourceFilePath = Path.Combine(BaseSourcePath, file);
                var fileInfo = new FileInfo(sourceFilePath);
                totalSize += fileInfo.Length;
            }

            // برگرداندن حجم کل به MB و GB
            return (totalSize / 1048576.0, totalSize / 1073741824.0); // Convert to MB and GB
        }
        // Task عملیات کپی
        private async Task CopyDirectory(IProgress<(string, double, TimeSpan)> progress, CancellationToken cancellationToken)
        {
            // کپی فایل‌ها
            await CopyDirectoriesAsync(progress, cancellationToken);
            // Check if cancellation has been requested
            if (cancellationToken.IsCancellationRequested) return;
        }


        /// <summary>
        /// Creates the directories first, then copies the files, checking for cancellation only
        /// before each file. A failure on one file is recorded in ExceptionListFiles and the loop
        /// moves on. A failure in the size sum or in directory creation ends the run and returns
        /// false.
        /// </summary>
        public async Task<bool> CopyDirectoriesAsync(IProgress<(string, double, TimeSpan)> progress, CancellationToken cancellationToken)
        {
            try
            {
                var (totalSizeInMB, totalSizeInGB) = await CalculateTotalSizeAsync();
                long copiedSize = 0;
                DateTime startTime = DateTime.Now;
                // اول پوشه‌ها
                foreach (var dir in this.DirectoryNewAndModified)
                {
                    var fullPath = Path.Combine(BackupRoutePath, dir);
                    if (!Directory.Exists(fullPath))
                    {
                        Directory.CreateDirectory(fullPath);
                        Log("پوشه ایجاد گردید: " + fullPath);
                        Console.WriteLine("Created directory: " + fullPath);
                    }
                }
                // سپس فایل‌ها
                foreach (var file in this.FilesNewAndModified)
                {
                    if (cancellationToken.IsCancellationRequested)
                        return false;
                    try
                    {
                        var sourceFilePath = Path.Combine(BaseSourcePath, file);
                        var destFilePath = Path.Combine(BackupRoutePath, file);
                        // اطمینان از اینکه دایرکتوری مقصد فایل وجود دارد
                        Directory.CreateDirectory(Path.GetDirectoryName(destFilePath));
                        // Passing true overwrites the older backup copy flagged by the comparison.
                        File.Copy(sourceFilePath, destFilePath, true);

                        // محاسبه درصد پیشرفت
                        var fileInfo = new FileInfo(sourceFilePath);
                        // The size is read from the source after the copy and added to the running
                        // byte count.
                        copiedSize += fileInfo.Length;
                        // Multiplying the GB total by 1024³ recovers the byte total. For example,
                        // with 200 MB in total, 50 MB copied gives 25 percent. When every file is
                        // empty the total is 0, and each report shows 100.
                        double percentCompleted = totalSizeInGB > 0 ? copiedSize / (totalSizeInGB * 1024 * 1024 * 1024) * 100 : 100;
                        TimeSpan elapsed = DateTime.Now - startTime;
                        TimeSpan estimatedTimeLeft = TimeSpan.Zero;
                        if (percentCompleted > 0)
                        {
                            // Extrapolates linearly: if 10 seconds have passed at 25 percent, the
                            // estimated total is 40 seconds, leaving 30.
                            TimeSpan estimatedTotalTime = TimeSpan.FromSeconds(elapsed.TotalSeconds / percentCompleted * 100);
                            estimatedTimeLeft = estimatedTotalTime - elapsed;
                        }
                        progress?.Report((file, percentCompleted, estimatedTimeLeft));
                        Log("فایل انتقال یافت: " + file);
                        this.SuccessCopyFiles.Add(file);
                        Console.WriteLine("Copied file: " + sourceFilePath + " to " + destFilePath);
                    }
                    catch (Exception ex)
                    {
                        Log($"خطا در انتقال: {file} \r\n {ex.Message} \r\n {ex.Source}");
                        this.ExceptionListFiles.Add(file);
                    }
                }
                // Returns true even when some files failed, so ExceptionListFiles shows which
                // ones.
                return true;
            }
            catch (Exception ex)
            {
                Log("خطای ناشناخته:  " + ex.Message + " \r\n " + ex.Source);
                this.ExceptionList.Add(ex.Message);
                Console.WriteLine("Error during copy: " + ex.Message);
                return false;
            }
        }
        #endregion
    }
}
