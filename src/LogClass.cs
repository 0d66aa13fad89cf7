/*
 * A status message stamped with the local time its instance was created.
 */
using System;

namespace DirectoryAutoBackUp
{
    public class LogClass
    {
        public DateTime Date { get; } = DateTime.Now;
        public string Message { get; set; }
        public LogClass()
        {
        }
    }
}
