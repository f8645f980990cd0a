/*
 * Writes diagnostics to text files relative to the current working directory and discards file
 * errors instead of passing them to callers. LogException appends exceptions to a per-day file
 * under ExceptionDetailsFile. WriteLog appends plain messages to Log.txt in a per-month folder
 * under Logs, which CreateDirectory builds first.
 */
using System;
using System.IO;

namespace MelsaFen.Win.Helpers
{
    public class AtomLogger
    {
        private static string ErrorlineNo, Errormsg, extype, exurl, hostIp, ErrorLocation, HostAdd;
        static string stackTrace;

        public static void LogException(Exception ex)
        {
            // Null is ignored, so callers can pass an exception without checking it.
            if (ex == null) return;

            string eol = Environment.NewLine + Environment.NewLine;



            // Only the first inner exception's message is added, not its stack trace or any deeper
            // inner exceptions.
            Exception exInner = ex.InnerException;
            string logString = ex.Message + "\n";
            logString += (ex.StackTrace);
            if (exInner != null)
            {
                logString += "\n";
                logString += (exInner.Message);
            }
            try
            {
                string path = "ExceptionDetailsFile/";

                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);
                // The day-month-two-digit-year date gives a new file each calendar day.
                path = path + DateTime.Today.ToString("dd-MM-yy") + ".txt";


                if (!File.Exists(path))
                    File.Create(path).Dispose();

                using (StreamWriter writer = File.AppendText(path))
                {
                    writer.WriteLine("---------------------------------*New Exception Start*--------------------------------------------");
                    writer.WriteLine(eol);
                    writer.WriteLine("{0} => {1}", DateTime.Now.ToString("dd MMM yyyy HH:mm:ss"), logString);
                    writer.WriteLine("-----------------------------------------*End*-------------------------------------------------");
                    writer.WriteLine(eol);
                    writer.Flush();
                    writer.Close();
                }
            }
            catch (Exception ex2)
            {
                // Failures while writing are discarded.
                ex2.ToString();
            }
        }

        public static void WriteLog(string message)
        {
            try
            {
                string path = CreateDirectory();
                using (TextWriter tw = File.AppendText(path + "\\Log.txt"))
                {
                    tw.WriteLine("--------------------------------------------------------------");
                    tw.WriteLine("{0} => {1}", DateTime.Now.ToString("dd MMM yyyy HH:mm:ss"), message);

                }
            }
            catch
            {
            }

        }
        private static string CreateDirectory()
        {
            // Full month name plus year in the current culture, giving one subfolder per month
            // under Logs.
            string destinationPath = DateTime.Now.ToString("MMMM yyyy");
            bool isExist = System.IO.Directory.Exists("Logs");
            if (!isExist)
                System.IO.Directory.CreateDirectory("Logs");

            var path = "Logs" + "\\" + destinationPath;
            isExist = System.IO.Directory.Exists(path);
            if (!isExist)
                System.IO.Directory.CreateDirectory(path);
            return path;
        }
    }
}
