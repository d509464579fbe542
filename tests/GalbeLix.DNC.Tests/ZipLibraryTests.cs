/*
 * Tests ZipLibrary.Unzip against archives built with SharpZipLib by MakeZip, which ProgramTests
 * also uses to make a zipped list. Each test works in its own temp folder, which Dispose removes.
 */
using System;
using System.IO;
using GalbeLix.Compression.Zip;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace GalbeLix.DNC.Tests
{
    public class ZipLibraryTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public ZipLibraryTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Entry names are stored exactly as given, including subfolders or ".." segments, and
        /// texts are written as ASCII. Disposing the stream finishes the archive and closes the
        /// file, so the path can be handed straight to Unzip.
        /// </summary>
        internal static string MakeZip(string path, params (string name, string text)[] entries)
        {
            using (var zip = new ZipOutputStream(File.Create(path)))
            {
                foreach (var (name, text) in entries)
                {
                    zip.PutNextEntry(new ZipEntry(name));
                    var bytes = System.Text.Encoding.ASCII.GetBytes(text);
                    zip.Write(bytes, 0, bytes.Length);
                }
            }
            return path;
        }

        [Fact]
        public void UnzipReturnsTheExtractedFiles()
        {
            // The second entry sits in a subfolder, so extraction has to create it.
            var zip = MakeZip(Path.Combine(_folder, "lists.zip"), ("a.txt", "a"), ("sub/b.txt", "b"));
            var destination = Path.Combine(_folder, "out");

            var files = new ZipLibrary().Unzip(zip, destination);

            // Paths come back in entry order.
            Assert.Equal(2, files.Length);
            Assert.Equal("a", File.ReadAllText(files[0]));
            Assert.Equal("b", File.ReadAllText(files[1]));
            // Both ZipFiles are closed, so the source can be deleted after an import.
            new FileStream(zip, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
        }

        [Fact]
        public void UnzipRefusesAnEntryOutsideTheDestination()
        {
            // This entry name climbs one level above the destination folder.
            var zip = MakeZip(Path.Combine(_folder, "evil.zip"), ("../escaped.txt", "x"));

            // Unzip refuses the entry with an IOException, and nothing is written next to the
            // destination.
            var refused = Assert.Throws<IOException>(() => new ZipLibrary().Unzip(zip, Path.Combine(_folder, "out")));
            Assert.Contains("resolves outside the destination", refused.Message);
            Assert.False(File.Exists(Path.Combine(_folder, "escaped.txt")));
        }
    }
}
