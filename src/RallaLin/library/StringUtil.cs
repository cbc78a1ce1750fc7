/*
 * Converts integers to digits of a chosen alphabet, does small string tasks, checks text against
 * an email-like pattern, and splits, moves and tests files. The path helpers scan the name
 * backwards to the last slash or backslash instead of calling Path methods, and fileDirectory is
 * built on fileName. The lock test calls kernel32 functions in a fixed order: open, lock, unlock
 * if the lock worked, then close. All members are static and share no state.
 */
using System;
using System.Collections.Generic;

using System.Text;

using System.IO;

using System.Reflection;

using System.Runtime.InteropServices;

using System.Text.RegularExpressions;

using System.Windows.Forms;

using RallaLin.library;


using System.Data;

using System.Linq;

using System.Xml.Linq;

namespace RallaLin.library {
    static class StringUtil {

        /// <summary>
        /// Its 33 characters make BaseToStr count in base 33 when this is passed as Key.
        /// </summary>
        public const string STR_BASE = "0123456789ABCDEFGHJKLMPQRSTUVWXYZ";

        /// <summary>
        /// Divides repeatedly by Key.Length and puts each remainder's character in front. For
        /// example, Value 35 with STR_BASE gives 35 % 33 = 2, so "2", then 1 % 33 = 1, so "12", and
        /// Digits 4 pads this to "0012". A Value of zero or less skips the loop, so the result is
        /// empty before padding.
        /// </summary>
        public static string BaseToStr(int Value, string Key, byte Digits = 0) {

            int i = Key.Length;

            int num = 0;

            string s = string.Empty;

            if (i == 0) {
                return string.Empty;
            }

            while (Value > 0) {
                num = Value % i;

                Value /= i;

                s = Key[num] + s;
            }

            if (Digits != 0) {
                s = s.PadLeft(Digits, Key[0]);
            }

            return s;
        }

        /// <summary>
        /// Throws if Count is negative or longer than s.
        /// </summary>
        public static string Last(string s, int Count) {

            return s.Substring(s.Length - Count, Count);
        }

        public static string Reverse(string s) {

            char[] a = s.ToCharArray();

            Array.Reverse(a);

            return new string(a);
        }




        public static bool isEmail(string inputEmail) {

            Regex check = new Regex(@"^[A-Z0-9._%+-]+@[A-Z0-9.-]+\.[A-Z]{2,4}$", RegexOptions.IgnoreCase);

            return check.IsMatch(inputEmail);
        }

    }    public static class LibFileDir {

#region DLLs
        /// <summary>
        /// Used both as the buffer capacity and as the length given to GetShortPathName.
        /// </summary>
        private const int MAX_PATH = 255;

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]

        static extern int GetShortPathName([MarshalAs(UnmanagedType.LPTStr)]

string path, [MarshalAs(UnmanagedType.LPTStr)]

StringBuilder shortPath, int shortPathLength);



        [DllImport("kernel32.dll")]

        public static extern int LockFile(int hFile, 

int dwFileOffsetLow, 

int dwFileOffsetHigh, 

int nNumberOfbytesToLockLow, 

int nNumberOfbytesToLockHigh);

        // Locks A File



        [DllImport("kernel32.dll")]

        public static extern int _lcreat(string lpPathName, 

int iAttribute);

        // Creates a file For Testing



        [DllImport("kernel32.dll")]

        public static extern int _lclose(int hFile);

        // Closes a File



        [DllImport("kernel32.dll")]

        public static extern int _lopen(string lpPathName, 

int iReadWrite);

        // Opens an existing file For Testing, read and write



        [DllImport("kernel32.dll")]

        public static extern int UnlockFile(int hFile, 

int dwFileOffsetLow, 

int dwFileOffsetHigh, 

int nNumberOfbytesToUnlockLow, 

int nNumberOfbytesToUnlockHigh);

        // unlocks A File
#endregion

        public static string GetShortPath(string path) {

            StringBuilder shortPath = new StringBuilder(MAX_PATH);

            // The returned length is not checked, so a failed or too-long conversion is not
            // reported to the caller.
            GetShortPathName(path, shortPath, MAX_PATH);

            return shortPath.ToString();
        }





        public static bool moveFiles(string sourceDir, string destinationDir, string pattern) {

            // Only the file name is kept, so every match lands directly in destinationDir under
            // the same name.
            var files = Directory.GetFiles(sourceDir, pattern).Select(f => new { Source = f, Destination = Path.Combine(destinationDir, Path.GetFileName(f)) });

            try {

                //Remove all first

                files.ToList().ForEach(f => {

                        // All deletes run before any move because File.Move fails if the target
                        // exists. An exception at any step returns false, and the steps that
                        // already ran are not undone.
                        File.Delete(f.Destination);

                    });

                //Add all files

                files.ToList().ForEach(f => {

                        File.Move(f.Source, f.Destination);

                    });

                return true;
            } catch (Exception) {

                return false;
            }
        }





        public static string fileExtension(string fileName) {

            return fileExtension(fileName, true);
        }



        public static string fileExtension(string fileName, bool includeDot) {

            string s = string.Empty;

            // Reading stops at the last dot or separator, so "a.tar.gz" gives ".gz" and a name
            // without a dot gives an empty string.
            foreach (char c in fileName.ToCharArray().Reverse()) {

                // With includeDot false, "a.tar.gz" gives "gz", and a name ending in a dot gives
                // an empty string.
                if (c == '.') {
                    return (includeDot ? "." : string.Empty) + s;
                } else if (c == '\\' || c == '/') {
                    break;
                } else {

                    s = c + s;
                }
            }

            return string.Empty;
        }



        /// <summary>
        /// An empty name stays empty here, while the overload below turns "" into "\".
        /// </summary>
        public static void AppendBackSlash(ref string folderName) {

            if (folderName.Length > 0 && !folderName.EndsWith("\\")) {

                folderName = folderName + "\\";
            }
        }



        public static string AppendBackSlash(string folderName) {

            if (!folderName.EndsWith("\\")) {

                return folderName + "\\";
            } else {

                return folderName;
            }
        }



        public static string fileName(string fullFileName) {

            return fileName(fullFileName, true);
        }



        public static string fileName(string fullFileName, bool includeExt) {

            string s = string.Empty;

            // Stops at the last slash or backslash, so "C:\dir\a.txt" gives "a.txt".
            foreach (char c in fullFileName.ToCharArray().Reverse()) {

                if (c == '\\' || c == '/') {
                    break;
                } else {

                    s = c + s;
                }
            }

            if (!includeExt) {

                if (s.Contains('.')) {

                    int i = s.LastIndexOf('.');

                    // A dot at index 0 is kept, so ".config" stays whole, while "a.tar.gz" becomes
                    // "a.tar".
                    if (i > 0) {

                        s = s.Remove(i);
                    }
                }
            }

            return s;
        }



        public static string fileDirectory(string fullFileName) {

            // Keeps the trailing separator: "C:\dir\a.txt" gives "C:\dir\", and a bare name gives
            // an empty string.
            return fullFileName.Substring(0, fullFileName.Length - fileName(fullFileName, true).Length);
        }



        /// <summary>
        /// If _lopen cannot open the file, the handle is invalid, LockFile returns zero, and the
        /// file is reported as locked. The test locks one byte at offset 1.
        /// </summary>
        public static bool fileIsLocked(string fileName) {

            bool locked = false;

            //Create a variable For Testing the file.

            int handle = _lopen(fileName, 2);

            //Try to lock the file.

            if (LockFile(handle, 1, 0, 1, 0) != 0) {

                //If it locks, unlock it

                UnlockFile(handle, 1, 0, 1, 0);
            } else {

                //Otherwise report its already opened

                locked = true;
            }

            // The handle is closed whether or not the lock worked.
            _lclose(handle);

            return locked;
        }

        public static string AssemblyDirectory {

            // CodeBase is a URI, so LocalPath turns it into a file path before the directory is
            // taken.
            get { return Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath); }
        }
    }
}
