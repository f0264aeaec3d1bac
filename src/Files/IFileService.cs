/*
 * Declares the file storage contract and the delegate that maps a folder name to a root directory.
 * The implementation combines that root with the folder name, so the folder becomes a subdirectory
 * of whatever the delegate returns.
 */
using Microsoft.AspNetCore.Http;
using Jalvavik.Api.Core.Response;

namespace Jalvavik.Api.Core.Files;

/// <summary>
/// Receives the folder name and returns the directory that folder is created under.
/// </summary>
public delegate string GetFolderRootPathHandler(string folder);

public interface IFileService
{
    Task<(Enums.ResponseErrorCode ErrorCode, string Message, ApiFileMetaData FileMetaData)> SaveFileAsync(IFormFile file, string folder, string[] allowedExtensions);
    Task<(Enums.ResponseErrorCode ErrorCode, string Message, ApiFileMetaData[] FileMetaData)> SaveFilesAsync(IList<IFormFile> files, string folder, string[] allowedExtensions);
    Task<(Enums.ResponseErrorCode ErrorCode, string Message, ApiFileMetaData FileMetaData)> UpdateFileAsync(string fileId, IFormFile file, string folder, string[] allowedExtensions);

    /// <summary>
    /// Returns null when the path leaves the folder or the file is absent.
    /// </summary>
    FileStream? GetFile(string fileId, string folder);

    (Enums.ResponseErrorCode ErrorCode, string Message) DeleteFile(string fileId, string folder);
    (Enums.ResponseErrorCode ErrorCode, string Message) DeleteFile(ApiFileMetaData file, string folder);
    (Enums.ResponseErrorCode ErrorCode, string Message) DeleteFiles(ApiFileMetaData[] files, string folder);
}
