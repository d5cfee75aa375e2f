/*
 * Maps the classic game's relative file paths onto one root folder and passes each call to
 * System.IO.File.
 */
using System.IO;
using MidBossClassic;

namespace MidBoss.MBClassic
{
    /// <summary>
    /// The classic game's files (midboss.ini, save.db), kept in one folder.
    /// </summary>
    public class MBCFileSystem : IFileSystemProvider
    {
        private string root;

        public MBCFileSystem(string root)
        {
            this.root = root;
        }

        public bool Exists(string path)
        {
            // The path is joined to root as given, so subfolders in it are kept.
            return File.Exists(Path.Combine(root, path));
        }

        public void Delete(string path)
        {
            File.Delete(Path.Combine(root, path));
        }

        public string ReadAllText(string path)
        {
            return File.ReadAllText(Path.Combine(root, path));
        }

        public void WriteAllText(string path, string text)
        {
            File.WriteAllText(Path.Combine(root, path), text);
        }
    }
}
