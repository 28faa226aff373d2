/*
 * Appends timestamped lines to a daily UTF-8 log file, switching to a new file when the date
 * changes. The constructor builds the name from the prefix and the current day, creates the folder
 * and opens the writer in append mode. Each Write checks the date before writing its line.
 */
using System;
using System.Text;
using System.IO;

namespace FixPwd
{
    public class Logger
    {
        public const string LOG_FOLDER = "logs";
        public const string APP_NAME = "FixPwd";

        private int flag = 0;
        private string log_path = "";
        private string log_file = "";
        private string log_full_name = "";
        private string prefix = "";
        private int buffer_size = 128;

        private DateTime currDay;
        private StreamWriter log_writer;

        private bool flus_write = true;

        public Logger(string file_name_prefix = "", string folder = "", int _buff_size = 512, bool _flush = true)
        {
            this.currDay = DateTime.Now.Date;
            flag = 0;

            this.prefix = file_name_prefix;
            this.buffer_size = _buff_size;
            this.flus_write = _flush;

            if (folder == "")
            {
                // The default folder is "logs" under the application folder. A custom folder is
                // joined directly to the file name, so it needs a trailing separator.
                log_path = AppDomain.CurrentDomain.BaseDirectory.ToString() + "logs\\";
            }
            else
            {
                log_path = folder;
            }

            _get_full_name();

            if (!Directory.Exists(log_path))
            {
                Directory.CreateDirectory(log_path);
            }

            try
            {
                // If opening fails, the error goes to the Windows event log and log_writer stays
                // null, so Write drops every line until a day change opens the next file.
                log_writer = new StreamWriter(log_full_name, true, Encoding.UTF8, buffer_size);
                log_writer.AutoFlush = _flush;
            }
            catch (Exception e)
            {
                System.Diagnostics.EventLog.WriteEntry(APP_NAME, "Failed created log : " + e.ToString());
            }
        }

        // set log name
        private void _get_full_name()
        {
            if (this.prefix != "")
            {
                // For example, the prefix "fp" gives "fp-" followed by the two-digit day, month
                // and year, then ".log".
                log_file = this.prefix + "-" + DateTime.Now.ToString("ddMMyy") + ".log";
            }
            else
            {
                log_file = DateTime.Now.ToString("ddMMyy") + ".log";
            }

            log_full_name = log_path + log_file;
        }

        public string FullFileName
        {
            get { return this.log_full_name; }
        }

        // if need change file name for new date
        private void _need_new_name()
        {
            DateTime NewTime = DateTime.Now;
            // Each day change reopens the file under the new day's name.
            if (NewTime.Date > this.currDay)
            {
                if (flag != 1)
                {
                    if (log_writer != null)
                        log_writer.Close();
                    log_writer = null;
                    _get_full_name();
                    // A file already existing under the new name is appended to, not overwritten.
                    log_writer = new StreamWriter(log_full_name, true, Encoding.UTF8, this.buffer_size);
                    log_writer.AutoFlush = this.flus_write;
                }
                currDay = DateTime.Now.Date;
            }
        }

        // write string to log file
        public void Write(string msg, string format = "dd.MM.yy HH:mm:ss.fff")
        {
            // Empty messages are neither written nor used to trigger the day check.
            if (msg != "")
            {
                _need_new_name();
                if (log_writer != null)
                {
                    // Each line holds the timestamp in the given format, a tab, and the message.
                    log_writer.WriteLine(DateTime.Now.ToString(format) + "\t" + msg);
                }
            }
        }
    }

}
