using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Diagnostics;

namespace OcctAutoUpdate
{
    class Program
    {
        static Mutex Singleton = new Mutex(false, "OCCTSingleInstanceMutex");

        static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                return;
            }

            var exe = args.FirstOrDefault();
            if (exe == null || !File.Exists(exe))
            {
                return;
            }

            var newExe = args[1];
            if (newExe == null || !File.Exists(newExe))
            {
                return;
            }

            var exePath = Path.GetDirectoryName(exe);
            // The update always lands as OCCT.exe beside the old file.
            var targetExe = Path.Combine(exePath, "OCCT.exe");

            var retryCount = 0;

            // Polls every 100 ms and gives up after about 10 seconds, leaving the old program in
            // place.
            while (IsAnotherAppRunning())
            {
                retryCount++;
                Thread.Sleep(100);
                if (retryCount > 100)
                {
                    return;
                }
            }

            if (!TryDelete(exe, 10))
            {
                return;
            }

            //copy new exe to target path
            File.Copy(newExe, targetExe, true);

            //delete downloaded new exe
            TryDelete(newExe, 10);

            //close our exe mutex so we can start our updated exe or else app will assume it's another instance of app
            Singleton.ReleaseMutex();

            //run new exe
            Process.Start(targetExe);
        }

        private static bool TryDelete(string file, int retryCount)
        {
            var deleted = false;
            var retry = 0;

            // Up to retryCount attempts 100 ms apart, while the file stays locked.
            while (deleted == false && retry < retryCount)
            {
                try
                {
                    File.Delete(file);
                    deleted = true;
                }
                catch
                {
                    Thread.Sleep(100);
                    retry++;
                }
            }

            return deleted;
        }

        private static bool IsAnotherAppRunning()
        {
            try
            {
                // A zero timeout makes this a non-blocking check; success means this process now
                // holds the mutex.
                return !Singleton.WaitOne(TimeSpan.Zero, true);
            }
            catch (AbandonedMutexException)
            {
                // The previous owner ended without releasing the mutex; the wait took it all the same, so
                // it is let go, opened again and checked once more.
                Singleton.ReleaseMutex();
                Singleton = new Mutex(true, "OCCTSingleInstanceMutex");
                return !Singleton.WaitOne(TimeSpan.Zero, true);
            }
        }

    }
}
