/*
 * Stores uploaded form files on disk and reads, replaces or deletes them by id, in a folder placed
 * under the root that GetRootPath returns. Saves and updates first pass through
 * ValidateFileForSave, which checks size and extension, picks the id, confirms with
 * IsWithinDirectory that the target stays inside the root and creates the folder. Content is
 * written only after that check succeeds. Rejected input comes back as an error code and message
 * tuple, not an exception.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Options;

namespace Jalvavik.Api.Core.Files;

internal sealed class FileService : IFileService
{
    /// <summary>
    /// Read once at construction; GetRootPath must be set, since every path is built from it.
    /// </summary>
    private readonly ApiFilesOptions _options;

    public FileService(IOptions<ApiFilesOptions> options)
    {
        _options = options.Value;
    }

    public async Task<(Enums.ResponseErrorCode ErrorCode, string Message, ApiFileMetaData FileMetaData)> SaveFileAsync(
        IFormFile file, string folder, string[] allowedExtensions)
    {
        var (isOk, message, fileMetaData) = ValidateFileForSave(file, allowedExtensions, folder);

        if (isOk == false || fileMetaData == null)
        {
            return (Enums.ResponseErrorCode.BadRequest, message, null);
        }

        // FileMode.Create replaces any file already at that path; a fresh GUID name makes a clash
        // unlikely.
        using (var stream = new FileStream(fileMetaData.FilePath, FileMode.Create))
        {
            await file.CopyToAsync(stream);
        }

        return (Enums.ResponseErrorCode.Success, "Success", fileMetaData);
    }

    public async Task<(Enums.ResponseErrorCode ErrorCode, string Message, ApiFileMetaData[] FileMetaData)> SaveFilesAsync(
        IList<IFormFile> files, string folder, string[] allowedExtensions)
    {
        var metaDatas = new List<ApiFileMetaData>();
        var validations = new List<(ApiFileMetaData metaData, IFormFile file)>();

        if (files == null || files.Count == 0)
        {
            return (Enums.ResponseErrorCode.BadRequest, "No file was uploaded.", Array.Empty<ApiFileMetaData>());
        }

        // Every file is validated before any is written, so one bad file rejects the batch: with
        // a.png and b.exe and only ".png" allowed, nothing is written and the message names b.exe.
        // The folder may still have been created.
        foreach (var file in files)
        {
            var (isOk, message, fileMetaData) = ValidateFileForSave(file, allowedExtensions, folder);

            if (isOk == false || fileMetaData == null)
            {
                return (Enums.ResponseErrorCode.BadRequest, message, Array.Empty<ApiFileMetaData>());
            }

            metaDatas.Add(fileMetaData);
            validations.Add((fileMetaData, file));
        }

        // If a write throws, files written earlier in this loop stay on disk.
        foreach (var validation in validations)
        {
            using (var stream = new FileStream(validation.metaData.FilePath, FileMode.Create))
            {
                await validation.file.CopyToAsync(stream);
            }
        }

        return (Enums.ResponseErrorCode.Success, "Success", metaDatas.ToArray());
    }

    public async Task<(Enums.ResponseErrorCode ErrorCode, string Message, ApiFileMetaData FileMetaData)> UpdateFileAsync(
        string fileId, IFormFile file, string folder, string[] allowedExtensions)
    {
        // The caller's id becomes the file name, so the path points at the existing file, while
        // size and description come from the new upload.
        var (isOk, message, fileMetaData) = ValidateFileForSave(file, allowedExtensions, folder, fileId: fileId);

        if (isOk == false || fileMetaData == null)
        {
            return (Enums.ResponseErrorCode.BadRequest, message, null);
        }

        // Update never creates a file; an unknown id yields NotFound.
        if (!File.Exists(fileMetaData.FilePath))
        {
            return (Enums.ResponseErrorCode.NotFound, "File not found.", null);
        }

        using (var stream = new FileStream(fileMetaData.FilePath, FileMode.Create))
        {
            await file.CopyToAsync(stream);
        }

        return (Enums.ResponseErrorCode.Success, "Success", fileMetaData);
    }

    public FileStream? GetFile(string fileId, string folder)
    {
        var folderRoot = _options.GetRootPath(folder);
        var rootPath = Path.Combine(folderRoot, folder);

        var path = Path.Combine(rootPath, fileId);

        // The first check keeps the folder under its root, and the second keeps the id inside the
        // folder. For example, fileId "../other/x" resolves outside rootPath and returns null.
        if (!IsWithinDirectory(folderRoot, rootPath) || !IsWithinDirectory(rootPath, path))
        {
            return null;
        }

        if (File.Exists(path))
        {
            // The caller owns the returned stream and must dispose it. It is opened read-only and
            // shared for reading, so the same file can be served to several callers at once.
            return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        return null;
    }

    public (Enums.ResponseErrorCode ErrorCode, string Message) DeleteFile(string fileId, string folder)
    {
        var folderRoot = _options.GetRootPath(folder);
        var rootPath = Path.Combine(folderRoot, folder);

        var fileName = Path.Combine(rootPath, fileId);

        if (!IsWithinDirectory(folderRoot, rootPath) || !IsWithinDirectory(rootPath, fileName))
        {
            return (Enums.ResponseErrorCode.BadRequest, "Invalid file path.");
        }

        // A missing file still gives Success, so deleting twice succeeds both times.
        if (File.Exists(fileName))
        {
            File.Delete(fileName);
        }

        return (Enums.ResponseErrorCode.Success, "Success");
    }

    public (Enums.ResponseErrorCode ErrorCode, string Message) DeleteFile(ApiFileMetaData file, string folder)
    {
        return DeleteFile(file.FileName, folder);
    }

    public (Enums.ResponseErrorCode ErrorCode, string Message) DeleteFiles(ApiFileMetaData[] files, string folder)
    {
        // Per-file results are discarded, so the batch reports Success even if a path was
        // rejected.
        foreach (ApiFileMetaData file in files)
        {
            DeleteFile(file, folder);
        }
        return (Enums.ResponseErrorCode.Success, "Success");
    }

    private (bool IsOk, string Message, ApiFileMetaData FileMetaData) ValidateFileForSave(
        IFormFile file, string[] allowedExtensions, string folder, string? fileId = null)
    {
        if (file == null || file.Length == 0)
        {
            return (false, "Empty files are not allowed.", null);
        }

        // With the default of 2, files up to 2,097,152 bytes pass, including one of exactly that
        // size.
        if (file.Length > _options.MaxInputFileSizeMb * 1024 * 1024)
        {
            return (false, $"File too big max is {_options.MaxInputFileSizeMb} mb.", null);
        }

        // The extension keeps its dot and is lower-cased, so allowedExtensions needs entries like
        // ".png". "Photo.PNG" then matches, and a name with no extension yields "".
        var ext = Path.GetExtension(file.FileName).ToLower();

        if (!allowedExtensions.Contains(ext))
        {
            return (false, "Extension not allowed for file " + file.FileName + ".", null);
        }

        // Saves get a new GUID; updates keep the caller's id.
        fileId = fileId == null ? Guid.NewGuid().ToString() : fileId;

        var folderRoot = _options.GetRootPath(folder);
        var rootPath = Path.Combine(folderRoot, folder);

        if (!IsWithinDirectory(folderRoot, rootPath) || !IsWithinDirectory(rootPath, Path.Combine(rootPath, fileId)))
        {
            return (false, "Invalid file path.", null);
        }

        if (!Directory.Exists(rootPath))
        {
            Directory.CreateDirectory(rootPath);
        }

        // The client's original file name becomes the description.
        var fileMetaData = new ApiFileMetaData(fileId, ext, file.Length, file.FileName, rootPath);

        return (true, "Success", fileMetaData);
    }

    private static bool IsWithinDirectory(string baseDir, string path)
    {
        // GetFullPath resolves "." and ".." first, and a path equal to the base counts as inside
        // it.
        var fullBase = Path.GetFullPath(baseDir);
        var fullPath = Path.TrimEndingDirectorySeparator(Path.GetFullPath(path));

        if (fullPath.Equals(Path.TrimEndingDirectorySeparator(fullBase), StringComparison.Ordinal))
        {
            return true;
        }

        // The trailing separator stops base "/data/up" from accepting "/data/upload/x". The
        // ordinal comparison is case-sensitive.
        var prefix = Path.EndsInDirectorySeparator(fullBase) ? fullBase : fullBase + Path.DirectorySeparatorChar;
        return fullPath.StartsWith(prefix, StringComparison.Ordinal);
    }
}
