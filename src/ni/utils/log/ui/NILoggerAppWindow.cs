using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

namespace ni.utils.log.ui
{
    /// <summary>
    /// Collects the application's log messages while enabled and appends them to
    /// log.txt under the persistent data path when asked; the file is written off the main
    /// thread.
    /// </summary>
    public class NILoggerAppWindow : MonoBehaviour
    {
        private readonly List<string> myPending = new List<string>();
        private readonly object myFileLock = new object();

        private void OnEnable()
        {
            Application.logMessageReceived += onLogMessage;
        }

        private void OnDisable()
        {
            Application.logMessageReceived -= onLogMessage;
        }

        private void onLogMessage(string condition, string stackTrace, LogType type)
        {
            lock (myPending)
            {
                myPending.Add(type + ": " + condition);
            }
        }

        public void asyncWriteLogsToFile()
        {
            string[] lines;
            lock (myPending)
            {
                if (myPending.Count == 0)
                {
                    return;
                }
                lines = myPending.ToArray();
                myPending.Clear();
            }
            string path = Path.Combine(Application.persistentDataPath, "log.txt");
            Task.Run(() =>
            {
                lock (myFileLock)
                {
                    File.AppendAllLines(path, lines);
                }
            });
        }
    }
}
