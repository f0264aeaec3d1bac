/*
 * Describes one stored upload: its generated name, extension, byte size, a description and its
 * full path on disk. FileService creates it once validation passes.
 */
using Jalvavik.Api.Core.Extensions;

namespace Jalvavik.Api.Core.Files;

public class ApiFileMetaData
{
    public string FileName { get; set; }
    public string FilePath { get; set; }
    public string FileExt { get; set; }
    public long Size { get; set; }
    public string Description { get; set; }

    public ApiFileMetaData(string fileName, string fileExt, long size, string description, string rootDir)
    {
        FileName = fileName;
        FileExt = fileExt;
        Size = size;
        // Keeps at most the first 255 characters, so a 300-character description is cut to 255.
        Description = description.Length > 255 ? description[..255] : description;
        FilePath = Path.Combine(rootDir, fileName);
    }

    /// <summary>
    /// FileName must pass the UUID check, FileExt the string check, and Size must not be negative.
    /// </summary>
    public bool IsValid() =>
        FileName.IsValidUUID() &&
        FileExt.IsValidStr() &&
        Size >= 0;
}
