/*
 * Extracts every file entry of a zip archive under a destination folder and returns the paths of
 * the extracted files. Unzip first runs Extract, which opens the archive, rejects entries whose
 * path resolves outside the destination, creates subfolders and copies each entry's bytes. It then
 * reopens the archive to list the non-directory entries. Both passes get entries through
 * GetZipFiles, which turns the archive's untyped enumerator into a typed list.
 */
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GalbeLix.Compression.Zip
{
    public interface IZipLibrary
    {
        string[] Unzip(string sourceFile, string destinationPath);
    }

    public class ZipLibrary : IZipLibrary
    {
        public string[] Unzip(string sourceFile, string destinationPath)
        {
            // Extraction runs before listing, so if any entry is rejected or fails to copy, the
            // exception leaves Unzip and no list is returned. Files already written stay on disk.
            Extract(sourceFile, destinationPath);
            List<string> fileList = new List<string>();
            // The archive is closed after its entries are read, so the source can be deleted.
            using (var zip = new ZipFile(sourceFile))
            foreach (ZipEntry entry in GetZipFiles(zip))
            {
                if (!entry.IsDirectory)
                {
                    // Directory entries are skipped, so the array holds only files, each as the
                    // destination joined with the entry name as stored in the archive.
                    fileList.Add(Path.Combine(destinationPath, entry.Name));
                }
            }

            return fileList.ToArray();
        }

        private List<ZipEntry> GetZipFiles(ZipFile zipFile)
        {
            return Select<ZipEntry>(zipFile.GetEnumerator()).ToList();
        }

        /// <summary>
        /// Casts each item of a non-generic enumerator to T lazily. GetZipFiles calls ToList, so
        /// all entries are read while the archive is still open.
        /// </summary>
        private IEnumerable<T> Select<T>(IEnumerator enumerator)
        {
            while (enumerator.MoveNext()) 
                yield return (T)enumerator.Current;
        }

        private static void EnsureWithinDestination(string destinationPath, string entryName)
        {
            // Appending a separator before normalizing makes the root end in one, so a destination
            // such as C:\out cannot prefix-match a sibling such as C:\outside.
            string root = Path.GetFullPath(destinationPath + "\\");
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;
            string target = Path.GetFullPath(Path.Combine(destinationPath + "\\" + Path.GetDirectoryName(entryName), Path.GetFileName(entryName)));
            // With destination C:\out and entry ..\x.txt, the target is C:\x.txt, which lacks the
            // prefix C:\out\ and so throws. The comparison ignores case.
            if (!target.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                throw new IOException("Zip entry '" + entryName + "' resolves outside the destination folder.");
        }

        private void Extract(String zipFileName, String destinationPath)
        {
            var fileInfo = new FileInfo(zipFileName);
            using (ZipFile zip = new ZipFile(zipFileName))
            foreach (ZipEntry entry in GetZipFiles(zip))
            {
                if (!entry.IsDirectory)
                {
                    Stream zipStream = zip.GetInputStream(entry);
                    try
                    {
                        // The check comes before any folder or file is created, so a rejected
                        // entry writes nothing. Its exception propagates after the finally closes
                        // the entry stream.
                        EnsureWithinDestination(destinationPath, entry.Name);
                        Directory.CreateDirectory(destinationPath + "\\" + Path.GetDirectoryName(entry.Name));

                        FileStream streamWriter = new FileStream(Path.Combine(destinationPath + "\\" + Path.GetDirectoryName(entry.Name), Path.GetFileName(entry.Name)), FileMode.Create);
                        try
                        {
                            int size = 7168;
                            byte[] data = new byte[size];
                            while ((size = zipStream.Read(data, 0, size)) > 0)
                            {
                                streamWriter.Write(data, 0, size);
                            }
                        }
                        finally
                        {
                            streamWriter.Close();
                            FileInfo newFile = new FileInfo(Path.Combine(destinationPath + "\\" + Path.GetDirectoryName(entry.Name), Path.GetFileName(entry.Name)));
                            // This runs in the finally, so even a partly written file gets the
                            // archive file's last write time, not the entry's.
                            newFile.LastWriteTime = fileInfo.LastWriteTime;
                        }
                    }
                    finally
                    {
                        zipStream.Close();
                    }
                }
            }
        }
    }
}
