/*
 * Carries one progress message to Progress subscribers.
 */
using System;

namespace backup_database
{
    public class ProgressEventArgs:EventArgs
    {
        public ProgressEventArgs()
        {
        }

        public string Message { get; set; }
    }
}
