using System.IO;
using System.Threading.Tasks;
using GalbeLix.Compression.Zip;
using GalbeLix.DoNotCallListRegistryCheck.DNCEngine;

namespace GalbeLix.DNC.UI
{
    public static class DncListUtitilities
    {
        /// <summary>
        /// Imports a list file into PelvoLinDncEngine.Default, or each file of a .zip, which is
        /// unzipped into a temporary folder first. The source file is deleted afterwards when asked.
        /// </summary>
        public static Task ImportList(bool isCompanyList, string filePath, bool deleteSourceFile)
        {
            return Task.Run(() =>
            {
                var importer = isCompanyList
                    ? (IDncImporter) new CompanyImporter(PelvoLinDncEngine.Default)
                    : new FtcImporter(PelvoLinDncEngine.Default);
                if (Path.GetExtension(filePath).ToLower() == ".zip")
                {
                    var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                    try
                    {
                        foreach (var file in new ZipLibrary().Unzip(filePath, folder)) importer.Import(file);
                    }
                    finally
                    {
                        if (Directory.Exists(folder)) Directory.Delete(folder, true);
                    }
                }
                else
                {
                    importer.Import(filePath);
                }

                if (deleteSourceFile) File.Delete(filePath);
            });
        }
    }
}
