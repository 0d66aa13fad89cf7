/*
 * Edits the source and backup folder paths held by pubDABClass, filling both boxes from
 * pubDABClass when the dialog opens. OK validates the boxes and writes them back, clears the
 * first-login flag, and returns true so the caller restarts detection. The browse handlers fill a
 * box from a folder picker and reject a pick equal to the other path.
 */
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using static DirectoryAutoBackUp.GlobalClass;


namespace DirectoryAutoBackUp
{
    /// <summary>
    /// Interaction logic for OptionDialog.xaml
    /// </summary>
    public partial class OptionDialog : Window
    {
        /// <summary>
        /// Each pass of a browse loop replaces this with a fresh picker.
        /// </summary>
        OpenFolderDialog openFolderDialog;
        public OptionDialog()
        {
            this.InitializeComponent();
            this.LoadData();
        }

        private void LoadData()
        {
            this.uxSourcePathTextBox.Text = GlobalClass.pubDABClass.BaseSourcePath;
            this.uxBackupPathTextBox.Text = GlobalClass.pubDABClass.BackupRoutePath;

        }

        private void uxLable_Close_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Checks the source, then the backup, then that the two differ. The first failure outlines
        /// its box in red and returns, leaving the dialog open. The comparison is plain text
        /// ignoring case, so C:\Data and C:\Data\ count as different.
        /// </summary>
        private void uxGrid_OkButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

            // بررسی منبع
            if (string.IsNullOrEmpty(uxSourcePathTextBox.Text) || !pubDABClass.CheckExistDirectory(uxSourcePathTextBox.Text, false))
            {
                uxSourcePathTextBox.BorderBrush = new SolidColorBrush(Colors.Red);
                uxSourcePathTextBox.BorderThickness = new Thickness(2);
                return;
            }

            // بررسی مقصد
            if (string.IsNullOrEmpty(uxBackupPathTextBox.Text) || !pubDABClass.CheckExistDirectory(uxBackupPathTextBox.Text, false))
            {
                uxBackupPathTextBox.BorderBrush = new SolidColorBrush(Colors.Red);
                uxBackupPathTextBox.BorderThickness = new Thickness(2);
                return;
            }

            // بررسی یکسان بودن دو مسیر
            if (uxSourcePathTextBox.Text.Equals(uxBackupPathTextBox.Text, StringComparison.OrdinalIgnoreCase))
            {
                uxSourcePathTextBox.BorderBrush = uxBackupPathTextBox.BorderBrush = new SolidColorBrush(Colors.Red);

                return;
            }

            pubDABClass.BaseSourcePath = uxSourcePathTextBox.Text;
            pubDABClass.BackupRoutePath = uxBackupPathTextBox.Text;

            // Cleared only after both paths pass, so cancelling keeps first-login in effect.
            GlobalClass.IsFirstLogin = false;

            // A true DialogResult makes ShowDialog in MainWindow return true, which calls Load.
            this.DialogResult = true;
            this.Close();

        }

        private void uxGrid_BrowseButtonStart_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Loops until a non-empty folder different from the backup path is picked, or the
            // picker is cancelled. An empty FolderName restarts the loop.
            while (true)
            {
                openFolderDialog = new OpenFolderDialog();
                // Opens the picker at the current source path.
                openFolderDialog.FolderName = this.uxSourcePathTextBox.Text;
                if (openFolderDialog.ShowDialog() != true) break;

                if (string.IsNullOrEmpty(openFolderDialog.FolderName))
                {
                    continue;
                }

                // The text is written before the clash check. If the picker is cancelled after a
                // clash, the clashing path stays in the box for OK to reject.
                this.uxSourcePathTextBox.Text = openFolderDialog.FolderName;

                if (uxSourcePathTextBox.Text.Equals(uxBackupPathTextBox.Text, StringComparison.OrdinalIgnoreCase))
                {
                    this.uxSourcePathTextBox.BorderBrush = new SolidColorBrush(Colors.Red);
                    continue;
                }
                break;
            }


        }

        /// <summary>
        /// Same loop as the source browse handler, for the backup box and checked against the
        /// source box.
        /// </summary>
        private void uxGrid_BrowseButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            while (true)
            {
                openFolderDialog = new OpenFolderDialog();
                openFolderDialog.FolderName = this.uxBackupPathTextBox.Text;
                if (openFolderDialog.ShowDialog() != true) break;

                if (string.IsNullOrEmpty(openFolderDialog.FolderName))
                {
                    continue;
                }

                this.uxBackupPathTextBox.Text = openFolderDialog.FolderName;
                if (uxBackupPathTextBox.Text.Equals(uxSourcePathTextBox.Text, StringComparison.OrdinalIgnoreCase))
                {
                    this.uxBackupPathTextBox.BorderBrush = new SolidColorBrush(Colors.Red);
                    continue;
                    
                }
                break;
            }
        }
    }
}
