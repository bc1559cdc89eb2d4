/*
 * Reads a log file one line at a time and turns each line into a LOG_ENTRY. The text before the
 * first comma is parsed as the timestamp, and the rest becomes the message. Callers keep calling
 * GetNextLine until it returns null, which also closes the reader.
 */
using System;
using System.IO;
using System.Globalization;
using Evraria;

namespace LogAggregator
{
    class LogFile
    {
        StreamReader sr;
        string fileName;

        public LogFile(String logFileName)
        {
            fileName = (new FileInfo(logFileName)).Name;
            // Pads the name with spaces to at least 30 characters so sources line up in ToString
            // output; longer names stay whole.
            for (int i = fileName.Length; i < 30; i++) fileName += " ";
            sr = File.OpenText(logFileName);
        }

        public LOG_ENTRY GetNextLine()
        {
            String line = null;
            try
            {
                line = sr.ReadLine();
                if (line == null)
                {
                    sr.Close();
                    return null;
                }
                line = line.Replace('\0', ' ');
                var index = line.IndexOf(",");
                if (index != -1)
                {
                    String timestr = line.Substring(0, index);
                    timestr = Utils.ReplaceTimezoneWithNoOffset(timestr);
                    DateTime time = DateTime.Parse(timestr, new CultureInfo("en-US", false));
                    // Times parsed as local are moved to UTC; other kinds are kept as parsed.
                    if (DateTimeKind.Local == time.Kind)
                    {
                        time = time.ToUniversalTime();
                    }
                    return new LOG_ENTRY(fileName, time, line.Substring(line.IndexOf(",")+1));
                }
                else
                {
                    return LOG_ENTRY.EMPTY;
                }
            }
            catch (Exception)
            {
                // A read or parse failure gives the shared EMPTY entry instead of throwing, so the
                // caller can go on to the next line.
                return LOG_ENTRY.EMPTY;
            }
        }
    }
}
