/*
 * Tests of the file service from AddApiFilesSupport, rooted in a fresh temp directory with a 1 MB
 * upload limit. Uploads are in-memory FormFile objects; the tests save, update, read and delete
 * them in a folder below the root and check the codes and messages for refused input. The root is
 * deleted recursively on Dispose.
 */
using System.Text;
using Jalvavik.Api.Core.Dependency;
using Jalvavik.Api.Core.Enums;
using Jalvavik.Api.Core.Files;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace Jalvavik.Api.Core.Tests;

public sealed class FileServiceTests : IDisposable
{
    private static readonly string[] Images = [".png"];
    private readonly string _root = Directory.CreateTempSubdirectory().FullName;
    private readonly IFileService _files;

    public FileServiceTests()
    {
        _files = new ServiceCollection()
            .AddApiFilesSupport(options =>
            {
                // The argument is ignored; each test instance gets its own temp root.
                options.GetRootPath = _ => _root;
                options.MaxInputFileSizeMb = 1;
            })
            .BuildServiceProvider()
            .GetRequiredService<IFileService>();
    }

    public void Dispose() => Directory.Delete(_root, true);

    private static FormFile File(string name, string content) => File(name, Encoding.UTF8.GetBytes(content));

    private static FormFile File(string name, byte[] content) => new(new MemoryStream(content), 0, content.Length, "file", name);

    private string Read(string id, string folder)
    {
        // GetFile gives null for a missing or refused file; here the file was saved first, and the
        // caller disposes the stream.
        using var stream = _files.GetFile(id, folder)!;
        return new StreamReader(stream).ReadToEnd();
    }

    [Fact]
    public async Task SavesUpdatesGetsAndDeletesUnderTheFoldersRoot()
    {
        // The extension check ignores case: photo.PNG passes against .png, FileExt comes back
        // lower-case, Description keeps the upload name and Size is the 3 bytes of "one".
        var (code, _, saved) = await _files.SaveFileAsync(File("photo.PNG", "one"), "avatars", Images);
        Assert.Equal(ResponseErrorCode.Success, code);
        // FileName is the stored id, not the upload name; FilePath joins root, folder and that id.
        Assert.Equal(Path.Combine(_root, "avatars", saved.FileName), saved.FilePath);
        Assert.Equal((".png", 3L, "photo.PNG"), (saved.FileExt, saved.Size, saved.Description));
        Assert.Equal("one", Read(saved.FileName, "avatars"));

        // The update keeps the id and replaces the content in place.
        var (updated, _, _) = await _files.UpdateFileAsync(saved.FileName, File("new.png", "two"), "avatars", Images);
        Assert.Equal(ResponseErrorCode.Success, updated);
        Assert.Equal("two", Read(saved.FileName, "avatars"));

        var (many, _, list) = await _files.SaveFilesAsync([File("a.png", "a"), File("b.png", "b")], "avatars", Images);
        Assert.Equal(ResponseErrorCode.Success, many);
        Assert.Equal(ResponseErrorCode.Success, _files.DeleteFiles(list, "avatars").ErrorCode);
        Assert.Equal(ResponseErrorCode.Success, _files.DeleteFile(saved, "avatars").ErrorCode);
        Assert.Null(_files.GetFile(saved.FileName, "avatars"));
        Assert.Empty(Directory.GetFiles(Path.Combine(_root, "avatars")));
    }

    [Fact]
    public async Task RefusesBadFilesAndPathsOutsideTheRoot()
    {
        // One byte over 1024 × 1024 is enough to exceed the 1 MB limit.
        var tooBig = await _files.SaveFileAsync(File("big.png", new byte[1024 * 1024 + 1]), "avatars", Images);
        Assert.Equal((ResponseErrorCode.BadRequest, "File too big max is 1 mb."), (tooBig.ErrorCode, tooBig.Message));
        var extension = await _files.SaveFileAsync(File("run.exe", "x"), "avatars", Images);
        Assert.Equal((ResponseErrorCode.BadRequest, "Extension not allowed for file run.exe."), (extension.ErrorCode, extension.Message));
        // A folder that climbs out of the root with .. is refused before anything is written.
        var folder = await _files.SaveFileAsync(File("photo.png", "x"), "../outside", Images);
        Assert.Equal((ResponseErrorCode.BadRequest, "Invalid file path."), (folder.ErrorCode, folder.Message));
        // One bad extension fails the whole batch, and its valid file is not left in the folder
        // either.
        var oneBad = await _files.SaveFilesAsync([File("a.png", "a"), File("b.exe", "b")], "avatars", Images);
        Assert.Equal(ResponseErrorCode.BadRequest, oneBad.ErrorCode);
        Assert.Empty(Directory.GetFiles(Path.Combine(_root, "avatars")));

        // An unknown but well-formed id gives NotFound; an id that leaves the folder gives
        // BadRequest.
        var missing = await _files.UpdateFileAsync(Guid.NewGuid().ToString(), File("photo.png", "x"), "avatars", Images);
        Assert.Equal(ResponseErrorCode.NotFound, missing.ErrorCode);
        var escapingId = await _files.UpdateFileAsync("../../escape", File("photo.png", "x"), "avatars", Images);
        Assert.Equal(ResponseErrorCode.BadRequest, escapingId.ErrorCode);

        // The secret file sits at the root, one level above avatars, where "../secret" would
        // reach; reading gives null, deleting gives BadRequest and the file stays.
        System.IO.File.WriteAllText(Path.Combine(_root, "secret"), "s");
        Assert.Null(_files.GetFile("../secret", "avatars"));
        Assert.Equal(ResponseErrorCode.BadRequest, _files.DeleteFile("../secret", "avatars").ErrorCode);
        Assert.True(System.IO.File.Exists(Path.Combine(_root, "secret")));
    }
}
