/*
 * Entry point on Windows CE. It creates a named mutex and runs the game in an 800x480 form only if
 * no mutex of that name already existed, so a second launch exits at once. The mutex is released
 * once the form closes. Native coredll functions are declared for the mutex, windows and
 * processes, and GetUniqueDeviceID hex-encodes the device identifier that the platform returns for
 * the given application data.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using TDCore;
using static TDCore.ToolKit;
using TDWM6;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace wolfpuff {
    static class Program {

        [DllImport("coredll.dll")]
        static extern Int32 GetDeviceUniqueID([In, Out] byte[] appdata, Int32 cbApplictionData, Int32 dwDeviceIDVersion, [In, Out] byte[] deviceIDOuput, out UInt32 pcbDeviceIDOutput);

        /// <summary>
        /// ---- Required by Create Process WinCE API
        /// </summary>
        public class ProcessInfo {
            public IntPtr hProcess;
            public IntPtr hThread;
            public IntPtr ProcessID;
            public IntPtr ThreadID;
        }

        // Constants for Showwindow()
        const int SW_HIDE = 0;

        const int SW_SHOWNORMAL = 1;
        const int SW_SHOW = 5;
        /// <summary>
        /// -----Required by Create Process WinCE API
        /// </summary>
        [DllImport("coredll.dll", SetLastError = true)]
        static extern Int32 CreateProcess(string imageName, string cmdLine, IntPtr lpProcessAttributes, IntPtr lpThreadAttributes, Int32 boolInheritHandles, Int32 dwCreationFlags, IntPtr lpEnvironment, IntPtr lpszCurrentDir, Byte[] si, ProcessInfo pi);

        /// <summary>
        /// - Create Mutex API from Coredll.dll (WinCE related files)
        /// </summary>
        [DllImport("coredll.dll", SetLastError = true)]
        static extern IntPtr CreateMutex(IntPtr Attr, bool Own, string Name);

        [DllImport("coredll.dll", SetLastError = true)]
        public static extern bool ReleaseMutex(IntPtr hMutex);

        [DllImport("user32.dll", EntryPoint = "FindWindow", SetLastError = true)]
        static extern IntPtr FindWindowByCaption(IntPtr ZeroOnly, string lpWindowName);

        [DllImport("coredll.dll", CharSet = CharSet.Auto)]
        extern static bool ShowWindow(IntPtr hwnd, int nCmdShow);



        /// <summary>
        /// Asks the platform for a 20-byte device identifier tied to the supplied application data
        /// and returns it as 40 lowercase hex characters.
        /// </summary>
        public static string GetUniqueDeviceID() {
            // The application data is passed as UTF-16 bytes together with its byte length.
            byte[] pbApplicationData = Encoding.Unicode.GetBytes("Marketplace");
            int cbApplictionData = pbApplicationData.Length;
            byte[] byOutput = new byte[20];
            // In/out size that starts at the buffer length.
            uint actualOutput = 20;
            Int32 status = GetDeviceUniqueID(pbApplicationData, cbApplictionData, 1, byOutput, out actualOutput);
            // convert byte[] to string
            StringBuilder s = new StringBuilder();
            foreach (byte b in byOutput) {
                // Each byte becomes two hex digits, e.g. 10 gives "0a" and 255 gives "ff".
                s.Append(String.Format("{0:x2}", b));
            }
            return s.ToString();

        }











        #region verify key

        static string m_certModulus = "vfTNJ6VK2JAZ27IKe2CkTo8OmKOcfFB267NKjJ8YsOeaxSuChgkorBESMib1GerwuGdoxQb99Bmu2ROg0IEnCKZ5nAT1SDIuNh+raybsoUO0nYCwSQPqgklfBRPFoINf4Sr0BBlLfsjaiLy1XQO8eFah6X/Fau+2/x0BWbcfU1pfxviRbcV9Q5MYdEXtFbqyfMg6NBQeqmP35dRLyCMrh2mVE5kJFO96ASBOt8ZIQa7JhwEp2cKHOH+2QqTwss4t/bRMV/Co1stO+l9d/bn7CdwWhWTlcZzV8TOXOGcum7wXNgV+EDZ/fuuYWlscraXnCRB9+Uovs483FdZvuVs33Leff45mfyNc7RJ/jAfw/hn5uDRDe7LqhfuMqarf/ZENLPX7r5eJ8QaKr0n2PC4j9kQWJZER4iPDyoVVSSrIIa99ESaGsChFuofuNhOB1UtHGo7bCfHRlylQFDKZCePywOdTj2v0+hNcPI3uVJkPJ0dOPBLzjxIXRvCJakWztTwMd0UEL72+tZ6YPAU7u0E5hCC8eQTWQs0+iennejdJELTMnyRcI6ZIbvvj1O4hKZPk/YAaGzpswffr2dRNvvER9qKOQiShT2m10mgUidmfkNgfnhvmbWQlKbY0Q6Rb9Q3rdAZ+n/Fj3EWnfDqaXGtz2MNYBI6IbxPQ5tDfzcQKDgc=";
        static string m_certExponent = "AQAB";
        static string m_appSku = "APP_SKU_PLACEHOLDER";
        #endregion

        [MTAThread]
        static void Main() {
            bool licensed = true;

            if (licensed) {
                IntPtr g_hMutex = System.IntPtr.Zero;

                // Requests initial ownership of the named mutex.
                g_hMutex = CreateMutex(IntPtr.Zero, true, "Huff&Puff");

                // Readable because the import sets SetLastError; it must be read straight after
                // CreateMutex, before another call replaces the error.
                long lastError = Marshal.GetLastWin32Error();
                if (lastError != 183) //error 183: already exists. The CreateMutex API actual returns the handle of that already available mutex (if in case the mutex exists as a kernel object)                 
                {
                    var form = new FormBase(WolfGameApplication.Instance, true, 800, 480);
                    form.Text = "Huff and Puff Lite";
                    // Blocks until the form closes, so the mutex is held for the whole run.
                    Application.Run(form);
                    ReleaseMutex(g_hMutex);
                }
            }
            else {
                MessageBox.Show("License verification failed. Please install via Windows Marketplace for Mobile.");
            }


        }

    }
}
