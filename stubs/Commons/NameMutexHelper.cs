// Stand-in for the shared client library's single-instance mutex. A named Mutex is seen only
// inside one process under Mono, so this takes an exclusive flock on a file in the temp folder
// named after the mutex; the lock goes when the process ends.
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace TouchpointAnalyticsClientCommons.Code.TouchpointAnalyticsClient.Commons.Utils
{
    public abstract class NameMutexHelper
    {
        private const int LOCK_EX = 2;
        private const int LOCK_NB = 4;
        private readonly string _lockPath;
        private FileStream _lockFile;

        [DllImport("libc", SetLastError = true)]
        private static extern int flock(int fd, int operation);

        protected NameMutexHelper(string mutexName)
        {
            var fileName = new string(mutexName.Select(c => char.IsLetterOrDigit(c) || c == '-' || c == '_' ? c : '_').ToArray());
            _lockPath = Path.Combine(Path.GetTempPath(), fileName + ".lock");
        }

        public abstract string CallerName { get; }

        /// <summary>
        /// True when another process holds the mutex; otherwise this one takes it.
        /// </summary>
        public bool GetInstanceMutexOpenExisting()
        {
            _lockFile = new FileStream(_lockPath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
            if (flock(_lockFile.SafeFileHandle.DangerousGetHandle().ToInt32(), LOCK_EX | LOCK_NB) == 0)
                return false;
            ReleaseInstanceMutex();
            return true;
        }

        public void ReleaseInstanceMutex()
        {
            // Closing the file drops a lock that this process holds.
            _lockFile?.Dispose();
            _lockFile = null;
        }
    }
}
