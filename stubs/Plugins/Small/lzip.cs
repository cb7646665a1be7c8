// Stands in for the lzip plug-in: extracts a zip (from a buffer or a file) with System.IO.Compression.
using System;
using System.IO;
using System.IO.Compression;

public static class lzip
{
    // Returns 1 on success and a negative code on failure; progress[0] counts extracted entries.
    public static int decompress_File(string zipArchive, string exctractionDir, int[] progress, byte[] FileBuffer)
    {
        try
        {
            using (Stream s = FileBuffer != null ? (Stream)new MemoryStream(FileBuffer) : File.OpenRead(zipArchive))
            using (ZipArchive zip = new ZipArchive(s, ZipArchiveMode.Read))
            {
                string root = Path.GetFullPath(exctractionDir);
                foreach (ZipArchiveEntry e in zip.Entries)
                {
                    string dest = Path.GetFullPath(Path.Combine(root, e.FullName));
                    if (!dest.StartsWith(root, StringComparison.Ordinal))
                    {
                        return -3;
                    }
                    if (string.IsNullOrEmpty(e.Name))
                    {
                        Directory.CreateDirectory(dest);
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(dest));
                    e.ExtractToFile(dest, true);
                    if (progress != null && progress.Length > 0)
                    {
                        progress[0]++;
                    }
                }
            }
            return 1;
        }
        catch (InvalidDataException)
        {
            return -2;
        }
        catch (Exception)
        {
            return -1;
        }
    }
}
