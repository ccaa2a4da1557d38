/*
 * Static file helpers used around a fixed data directory: creating directories, writing a file
 * through a temporary copy, deleting and testing files, keeping flag files whose presence is the
 * signal, and listing files. The temporary suffix WriteAtomic appends is the same one List leaves
 * out, so temporary files do not show up in listings. Each helper logs through the static
 * onConsole when it is set.
 */
using System;
using System.IO;
namespace SOLNOTEC.Support
{
    public class SOLNOTECFile
    {
        public static Action<string> onConsole;

        public const string getSOLNOTECDirectory = "/user/Data/ThirdParty/SOLNOTEC/";
        public const string getSOLNOTECLogger = "/user/Data/ThirdParty/SOLNOTEC/logs/";
        public const string tempExtension = ".tmp";

        public SOLNOTECFile()
        {
        }

        public static void checkDirectory()
        {
            onConsole?.Invoke(str.ge(-111022968));

            // Returns early when the child directory exists; otherwise the parent is created
            // first, then the child.
            DirectoryInfo directory = new DirectoryInfo(str.ge(-111091853));

            if (directory.Exists)
                return;

            DirectoryInfo parentDirectory = new DirectoryInfo(str.ge(-111022908));

            if (!parentDirectory.Exists)
                parentDirectory.Create();

            if (!directory.Exists)
                directory.Create();
        }

        public static void EnsureDirectory(string directory)
        {
            onConsole?.Invoke(str.ge(-111022879) + directory);

            // The base directories are checked on every call before the requested one.
            checkDirectory();

            if (!Directory.Exists(directory))
                Directory.CreateDirectory(directory);
        }

        public static void WriteAtomic(string directory, string fileName, string contents)
        {
            onConsole?.Invoke(str.ge(-111023098) + directory + fileName);

            EnsureDirectory(directory);

            string temporary = Path.Combine(directory, fileName + str.ge(-111023069));
            string destination = Path.Combine(directory, fileName);

            // Content goes to the temporary file first, so the destination is replaced in one step
            // rather than written in place.
            File.WriteAllText(temporary, contents);

            // Replace needs an existing destination. If the destination disappears between the
            // check and the call, the FileNotFoundException is swallowed and Move is used instead.
            if (File.Exists(destination))
            {
                try
                {
                    File.Replace(temporary, destination, null);
                    return;
                }
                catch (FileNotFoundException)
                {
                }
            }

            File.Move(temporary, destination);
        }

        public static void Delete(string directory, string fileName)
        {
            onConsole?.Invoke(str.ge(-111023058) + directory + fileName);

            string path = Path.Combine(directory, fileName);

            // Deleting a missing file does nothing.
            if (File.Exists(path))
                File.Delete(path);
        }

        public static bool Exists(string directory, string fileName)
        {
            onConsole?.Invoke(str.ge(-111023034) + directory + fileName);

            return File.Exists(Path.Combine(directory, fileName));
        }

        public static void SetFlag(string directory, string fileName, bool on)
        {
            onConsole?.Invoke(string.Format(str.ge(-111022978), directory, fileName, on));

            if (on)
            {
                // An existing flag is left untouched, so its timestamp records when it was first
                // set.
                if (!Exists(directory, fileName))
                    WriteAtomic(directory, fileName, string.Format(str.ge(-111022205), DateTime.Now));
            }
            else
            {
                Delete(directory, fileName);
            }
        }

        public static string[] List(string directory, string filter = "*")
        {
            onConsole?.Invoke(str.ge(-111022193) + directory + filter);

            if (!Directory.Exists(directory))
                return new string[0];

            string[] found = Directory.GetFiles(directory, filter);
            int count = 0;
            string[] names = new string[found.Length];

            foreach (string path in found)
            {
                // Files with the temporary suffix, in any letter case, are skipped.
                if (!path.EndsWith(str.ge(-111023069), StringComparison.OrdinalIgnoreCase))
                    names[count++] = Path.GetFileName(path);
            }

            // Trimmed to the names kept, then sorted ordinally so callers see a stable order.
            Array.Resize(ref names, count);
            Array.Sort(names, StringComparer.Ordinal);
            return names;
        }
    }
}
