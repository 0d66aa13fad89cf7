/*
 * Holds app-wide state: a first-login flag that is saved to settings on every set, and one shared
 * DABClass built when the type initializes, using the stored paths.
 */
using System.Windows;
namespace DirectoryAutoBackUp
{
    public static class GlobalClass
    {
        /// <summary>
        /// مشخص کردن اولین ورود کاربر
        /// </summary>
        public static bool IsFirstLogin
        {
            get
            {
                return (bool)Properties.Settings.Default["IsFirstLogin"];
            }
            set
            {
                Properties.Settings.Default["IsFirstLogin"] = value;
                Properties.Settings.Default.Save();
            }
        }

        public static DABClass pubDABClass { get; set; } = new DABClass();
    }
}
