/*
 * Reads and writes whole files under a "data" folder in Unity's persistent data path. Subclasses
 * supply the content through fromBytes and toBytes. load returns false for a missing file or for
 * bytes that fromBytes rejects. save creates the folders first and returns true; IO failures are
 * thrown, not returned.
 */
using System.IO;
using UnityEngine;

namespace SELSALIO.Common.File
{
    public class LGFile : LGObject
    {
        protected static string fullPath(string path)
        {
            return Path.Combine(Application.persistentDataPath, "data", path);
        }

        public static bool deleteDir(string path)
        {
            string dir = fullPath(path);
            if (!Directory.Exists(dir))
                return false;
            // Deletes recursively, contents included.
            Directory.Delete(dir, true);
            return true;
        }

        public virtual bool load(string path)
        {
            string file = fullPath(path);
            return System.IO.File.Exists(file) && fromBytes(System.IO.File.ReadAllBytes(file));
        }

        public virtual bool save(string path)
        {
            string file = fullPath(path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            System.IO.File.WriteAllBytes(file, toBytes());
            return true;
        }

        protected virtual bool fromBytes(byte[] bytes)
        {
            return true;
        }

        protected virtual byte[] toBytes()
        {
            return new byte[0];
        }
    }
}
