/*
 * Settings for FileService: how to find a folder's root directory, and the upload size limit.
 */
namespace Jalvavik.Api.Core.Files;

public class ApiFilesOptions
{
    private GetFolderRootPathHandler _getRootPath;

    public GetFolderRootPathHandler GetRootPath
    {
        get => _getRootPath;
        // Null is rejected at assignment.
        set => _getRootPath = value ?? throw new ArgumentNullException("GetRootPath");
    }

    /// <summary>
    /// This is in megabytes, and FileService multiplies it by 1024 * 1024.
    /// </summary>
    public int MaxInputFileSizeMb { get; set; } = 2;
}
