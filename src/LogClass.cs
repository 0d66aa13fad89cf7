using System;

namespace DirectoryAutoBackUp
{
    public class LogClass
    {
        public DateTime Date
        {
            // Date reads the current time on every access, not the time the entry was created.
            get => DateTime.Now;
        }
        public string Message { get; set; }
        public LogClass()
        {
        }
    }
}
