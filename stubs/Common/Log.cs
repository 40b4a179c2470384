// Stand-in for the Common logging library: appends lines to dated files in a Log folder beside the program.
using System;
using System.Collections;
using System.IO;

namespace Common
{
    public class Log
    {
        public enum LogType { HandhakeSlaveMixerProcess, OPCSystemSetting, DataBaseError, Debug, FunctionProcess, SoftWareRun, WriteFile, WriteReadmeFile }

        private static readonly Log ins = new Log();
        private readonly object sync = new object();

        public static Log GetIns()
        {
            return ins;
        }

        public void WriteErrorLog(Exception ex)
        {
            WriteErrorLog(ex, LogType.SoftWareRun);
        }

        public void WriteErrorLog(Exception ex, LogType logType)
        {
            Write("Error_" + logType, new ArrayList { ex.ToString() });
        }

        public void WriteReadmeLog(ArrayList lines, LogType logType)
        {
            Write(logType.ToString(), lines);
        }

        public void WriteReadmeLog(ArrayList lines, LogType logType, string logName)
        {
            Write(logType + "_" + logName, lines);
        }

        private void Write(string name, ArrayList lines)
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
            lock (sync)
            {
                Directory.CreateDirectory(folder);
                using (StreamWriter writer = File.AppendText(Path.Combine(folder, DateTime.Now.ToString("yyyy-MM-dd") + "_" + name + ".log")))
                {
                    foreach (object line in lines)
                    {
                        writer.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + line);
                    }
                }
            }
        }
    }
}
