/*
 * Drives a four-step backup wizard window: detect changes, offer to start, show copy progress,
 * then show results. Load resets the step indicators and starts a read through the shared
 * pubDABClass. Its ReadFilesFinish, CopyFilesFinish and LogStatusEvent callbacks move the window
 * to the next step and feed the log list. Every step change goes through ChangeIndex, which
 * marshals onto the UI thread, so background callbacks can call it directly. The settings dialog
 * opens on first login and from the menu, and confirming it restarts detection through Load.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using static DirectoryAutoBackUp.GlobalClass;


namespace DirectoryAutoBackUp
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    /// 
    public partial class MainWindow : Window
    {
        #region -  Propertys -

        public System.Threading.Timer prvTimer;

        /// <summary>
        /// Newest-first log shown by uxListBox_Log. Because it is bound to a control it must only
        /// be changed on the UI thread, which is why the log handler goes through the Dispatcher.
        /// </summary>
        public ObservableCollection<LogClass> pubLogStatus { get; set; } = [];


        #endregion Properties -

        #region -  Constructor -

        public MainWindow()
        {
            // Must run before anything below touches the ux controls, which it creates from the
            // XAML.
            this.InitializeComponent();

            // ثبت هندلرهای رویداد
            pubDABClass.ReadFilesFinish += PubDABClass_ReadFilesFinish;
            // The finish handlers return bool to match ReadFilesHandle and CopyFilesHandle, and
            // both report true.
            pubDABClass.CopyFilesFinish += PubDABClass_CopyFilesFinish;
            pubDABClass.LogStatusEvent += PubDABClass_LogStatusEvent;

            // ثبت هندلر کلیک روی فضای خالی
            this.uxGrid_Start.MouseLeftButtonUp += UxGrid_Start_MouseLeftButtonUp;

            this.uxGrid_StopButton.MouseLeftButtonUp += UxGrid_StopButton_MouseLeftButtonUp;

            //اتصال متغیر به مجموعه لاگ
            this.uxListBox_Log.ItemsSource = pubLogStatus;


            //بررسی ورود اولیه
            bool isFirstLogin = IsFirstLogin;
            // On first login the settings dialog opens before any detection. The handler ignores
            // its arguments, so nulls are passed. If the dialog's OK clears IsFirstLogin, the menu
            // handler has already called Load, and the re-read makes the following condition false
            // so Load is not repeated. If the dialog is cancelled, IsFirstLogin stays true and
            // Load runs.
            if (isFirstLogin == true)
                this.uxLable_Menu_MouseLeftButtonUp(null, null);



            // تایید تنظیمات در ورود اولیه بررسی را آغاز کرده است
            if (!isFirstLogin || IsFirstLogin)
                Load();
        }
        private void logrefresh()
        {

        }

        #endregion -  Constructor -

        #region -  Events -

        /// <summary>
        /// Receives log entries from pubDABClass, possibly off the UI thread, and queues an insert
        /// at index 0 so the newest entry appears first.
        /// </summary>
        private async void PubDABClass_LogStatusEvent(LogClass logComment)
        {
            try
            {
                await Dispatcher.InvokeAsync(() => { pubLogStatus.Insert(0, logComment); });
            }
            catch (Exception ex)
            {
                // If the dispatch fails, the exception text itself is appended at the end of the
                // log instead.
                pubLogStatus.Add(new LogClass() { Message = ex.Message });
            }
        }
        private void UxGrid_StopButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Only requests the stop; this handler changes no step indicators itself.
            pubDABClass.StopCopy();
        }

        #endregion -  Events -

        #region -  Managment Functions -

        /// <summary>
        /// Resets the wizard to its first step, with Detect shown and the other steps hidden and
        /// unchecked, then starts a new read.
        /// </summary>
        private void Load()
        {
            ChangeIndex(StepMode.Detect, Visibility.Visible);
            ChangeIndex(StepMode.Start, Visibility.Hidden);
            ChangeIndex(StepMode.CopyProcess, Visibility.Hidden);
            ChangeIndex(StepMode.Finish, Visibility.Hidden);
            StartDetected();
        }

        /// <summary>
        /// Maps one step to its checkbox and panel on the UI thread. Visible checks the box and
        /// shows the panel. Collapsed checks the box but hides the panel, marking a finished step.
        /// Hidden unchecks the box and hides the panel. For example, ChangeIndex(StepMode.Detect,
        /// Visibility.Collapsed) checks uxDetectCheckBox and sets uxGrid_Search to Hidden, never to
        /// Collapsed. As async void, callers cannot wait for the change.
        /// </summary>
        private async void ChangeIndex(StepMode mode, Visibility value)
        {
            await Dispatcher.InvokeAsync(() =>
            {
                bool isChecked = (value == Visibility.Visible || value == Visibility.Collapsed);
                Visibility visibility = (value == Visibility.Visible) ? Visibility.Visible : Visibility.Hidden;
                switch (mode)
                {
                    case StepMode.Detect:
                        this.uxDetectCheckBox.IsChecked = isChecked;
                        this.uxGrid_Search.Visibility = visibility;
                        break;

                    case StepMode.Start:
                        this.uxStartCheckBox.IsChecked = isChecked;
                        this.uxGrid_Start.Visibility = visibility;
                        break;

                    case StepMode.CopyProcess:
                        this.uxBackupProgressCheckBox.IsChecked = isChecked;
                        this.uxGrid_BackUp.Visibility = visibility;
                        break;

                    case StepMode.Finish:
                        this.uxFinishCheckBox.IsChecked = isChecked;
                        this.uxGrid_End.Visibility = visibility;
                        break;

                    default:
                        break;
                }
            });
        }

        /// <summary>
        /// Shows the search panel and starts reading, with a progress callback that updates the
        /// circular progress value and the status label.
        /// </summary>
        private void StartDetected()
        {
            // تغییر نمایش به صفحه جستجو
            ChangeIndex(StepMode.Detect, Visibility.Visible);

            // ایجاد پیشرفت و بروزرسانی
            var progress = new Progress<(string status, double percent)>(report =>
            {
                // Progress captures the synchronization context it was created on, here the UI
                // thread, so these assignments need no explicit Dispatcher call.
                this.uxCircleProgress_Start.Value = report.percent;
                this.uxReadStatusLabel.Content = report.status;
            });

            pubDABClass.StartRead(progress);

        }

        /// <summary>
        /// Runs when reading ends. It queues the summary update on the UI thread and returns true
        /// at once, before that update has run.
        /// </summary>
        private bool PubDABClass_ReadFilesFinish()
        {
            Dispatcher.InvokeAsync(() =>
            {
                // نمایش نتایج
                this.uxNewFoldersLabel.Content = $"تعداد پوشه جدید: {pubDABClass.DirectoryNewAndModified.Count}";
                this.uxNewOrModifiayLabel.Content = $"تغییرات فایل: {pubDABClass.FilesNewAndModified.Count}";

                // محاسبه حجم تغییرات
                var totalSize = pubDABClass.CalculateTotalSizeAsync().Result.TotalSizeInMB;
                // The size is obtained by blocking on .Result inside this UI callback. The format
                // rounds to whole megabytes with group separators, so 1234.6 shows as 1,235 MB.
                this.uxSizeLabel.Content = "حجم: " + totalSize.ToString("#,0") + " MB";

                // تغییر شاخص‌ها
                ChangeIndex(StepMode.Detect, Visibility.Collapsed);
                // Detect becomes checked but hidden and Start is shown. These ChangeIndex calls
                // are queued behind the current callback.
                ChangeIndex(StepMode.Start, Visibility.Visible);
                ChangeIndex(StepMode.CopyProcess, Visibility.Hidden);
                ChangeIndex(StepMode.Finish, Visibility.Hidden);

            });

            return true;
        }

        /// <summary>
        /// Starts copying. It disables the settings menu until CopyFilesFinish enables it again,
        /// marks Detect and Start done, and shows the progress panel. StartCopy receives a Progress
        /// that updates the bar, the current-file label and the time text.
        /// </summary>
        private async void UxGrid_Start_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
           await Dispatcher.InvokeAsync(() =>
            {
                this.uxLable_Menu.IsEnabled = false;

                ChangeIndex(StepMode.Detect, Visibility.Collapsed);
                ChangeIndex(StepMode.Start, Visibility.Collapsed);
                ChangeIndex(StepMode.CopyProcess, Visibility.Visible);
                ChangeIndex(StepMode.Finish, Visibility.Hidden);


                // Create a progress reporter
                var progress = new Progress<(string message, double progress, TimeSpan estimatedTimeLeft)>(report =>
                {
                    // Update the UI with the progress report
                    this.uxProgressBar_File.Value = report.progress;
                    this.uxProgressBar_FilePath.Content = report.message ?? "";
                    // Example: 83 seconds left at 45.678 percent shows as 01:23  45.68%. The
                    // backslash escapes the colon inside the TimeSpan format.
                    this.uxProgressTimeLabel.Content = $"{report.estimatedTimeLeft:mm\\:ss}  {report.progress:F2}%";
                });

                // These catches see only exceptions thrown during this StartCopy call. Exceptions
                // raised later on another thread do not reach them.
                try
                {
                    pubDABClass.StartCopy(progress);
                }
                catch (OperationCanceledException)
                {
                    MessageBox.Show("Copy operation was canceled.");
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error during copy: " + ex.Message);
                }
            });

        }


        /// <summary>
        /// Runs when copying ends. Dispatcher.Invoke blocks the raising thread until the finish
        /// panel shows the success and failure counts and the menu is enabled again. It then
        /// returns true.
        /// </summary>
        private bool PubDABClass_CopyFilesFinish()
        {
            // تغییر نمایش به صفحه پایان
            Dispatcher.Invoke(() =>
            {
                ChangeIndex(StepMode.Detect, Visibility.Collapsed);
                ChangeIndex(StepMode.Start, Visibility.Collapsed);
                ChangeIndex(StepMode.CopyProcess, Visibility.Collapsed);
                ChangeIndex(StepMode.Finish, Visibility.Visible);


                this.uxLable_EndButton_NewFile.Content = $"موفق: {pubDABClass.SuccessCopyFiles.Count}";
                this.uxLable_EndButton_UpdateFile.Content = $"فایل ناموفق: {pubDABClass.ExceptionListFiles.Count}";

                this.uxLable_Menu.IsEnabled = true;

            });
            return true;
        }
        #endregion -  Managment Functions -

        #region -  Header Functions -
        /// <summary>
        /// بستن برنامه
        /// </summary>
        private void uxLable_Close_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Application.Current.Shutdown();
        }

        #region - Log Functions -
        /// <summary>
        /// نمایش لاگ ها
        /// </summary>
        private void uxLable_ShowLog_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                // Toggles the window height between 400 and 200 to show or hide the log. Any other
                // height goes to 400.
                if (this.MainWindow1.Height == 400)
                {
                    this.MainWindow1.Height = 200;
                }
                else
                {
                    this.MainWindow1.Height = 400;
                }
            });
        }
        #endregion -  Log Functions -

        /// <summary>
        /// نمایش تنظیمات
        /// </summary>
        private void uxLable_Menu_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Modal. Only an OK result restarts detection; closing the dialog leaves the wizard as
            // it is.
            var dialog = new OptionDialog();
            if (dialog.ShowDialog() == true)
            {
                this.Load();
            }
        }

        /// <summary>
        /// بازکردن پیج وب سایت
        /// </summary>
        private void uxLable_OpenWebSite_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            string url = "https://backup-vendor.example";
            try
            {
                // UseShellExecute lets the shell open the address in the default handler. Failures
                // are shown in a message box rather than thrown.
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error opening web site: " + ex.Message);
            }
        }

        #endregion -  Header Functions -

        #region -  Main Functions -
        /// <summary>
        /// Restarts the wizard from detection after a finished run.
        /// </summary>
        private void uxLable_EndButton_Title_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Load();
        }
        private void uxStopRead_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Requests that pubDABClass stop reading; no step indicators change here.
            pubDABClass.StopRead();
        }






        #endregion -  Main Functions -



    }
}
