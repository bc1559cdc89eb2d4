/*
 * Holds one log line as a source name, a timestamp and the text after it, with an error flag that
 * starts as NONE.
 */
using System;

namespace LogAggregator
{
    internal class LOG_ENTRY
    {
        public String source;
        public DateTime time;
        public String line;

        public enum ERROR_CODES
        {
            NONE,
            TIME_OUT_OF_ORDER,
        }

        public ERROR_CODES error;


        /// <summary>
        /// One shared instance, with empty text and DateTime.MinValue as its time, that LogFile
        /// returns for every line it cannot use.
        /// </summary>
        public static LOG_ENTRY EMPTY = new LOG_ENTRY("", DateTime.MinValue, "");

        public LOG_ENTRY(String source, DateTime time, String line)
        {
            this.source = source;
            this.time = time;
            this.line = line;
            this.error = ERROR_CODES.NONE;
        }

        public override string ToString()
        {
            String timestr = time.ToShortDateString() + " " + time.ToString("HH:mm:ss.fff");
            return source + " " + timestr + ", " + line;
        }
    }
}
