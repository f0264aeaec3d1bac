/*
 * Tests of ConfigFile, a file of key = value lines under [Section] headers, with # comments and a
 * global section before the first header. Each test writes its lines to one temp file, deleted on
 * Dispose, and opens it with SaveOnDispose off, so only an explicit Save writes. Most failures
 * only set LastError; a second Save throws.
 */
using System.Globalization;
using Jalvavik.Api.Core.Configuration;

namespace Jalvavik.Api.Core.Tests;

public sealed class ConfigFileTests : IDisposable
{
    private readonly string _path = Path.GetTempFileName();

    public void Dispose() => File.Delete(_path);

    private ConfigFile Open(CFAccessMode mode, params string[] lines)
    {
        File.WriteAllLines(_path, lines);
        return new ConfigFile(_path, mode) { SaveOnDispose = false };
    }

    [Fact]
    public void ReadsSectionsValuesAndTypedValues()
    {
        // Spaces around = are trimmed and only the first = splits, so the URL keeps its own = and
        // arg3 keeps its comma.
        var config = Open(CFAccessMode.ReadOp, "# comment", "name = top", "[Begin]", "arg1 = 7", "flag=true", "mode = WriteOp", "[Data]", "arg3 = Hello, World!", "url = https://example.org/?a=b");

        Assert.Equal(CFLastError.ErrorOk, config.LastError);
        Assert.Equal("top", config["name"]);
        Assert.Equal("Hello, World!", config["arg3", "Data"]);
        Assert.Equal("https://example.org/?a=b", config["url", "Data"]);
        // GetConfigDef converts to the default's type and returns the default when the key is
        // absent or the text does not convert, as for arg3.
        Assert.Equal(7, config.GetConfigDef("arg1", "Begin", -1));
        Assert.True(config.GetConfigDef("flag", "Begin", false));
        Assert.Equal(CFAccessMode.WriteOp, config.GetConfigDef("mode", "Begin", CFAccessMode.ReadOp));
        Assert.Equal(-1, config.GetConfigDef("arg3", "Data", -1));
        Assert.Equal(-1, config.GetConfigDef("absent", "Begin", -1));
        // The search matches a value substring; ToArray holds all six entries of the global, Begin
        // and Data sections.
        Assert.Equal("Data", config.GetConfigThatContains("World").Section);
        Assert.Equal(6, config.ToArray().Length);

        // A missing key gives an empty string and ConfigNotFound; a missing file gives
        // FileNotFound rather than an exception.
        Assert.Equal(string.Empty, config["absent", "Begin"]);
        Assert.Equal(CFLastError.ConfigNotFound, config.LastError);
        var missing = new ConfigFile(_path + ".missing");
        Assert.Equal(CFLastError.FileNotFound, missing.LastError);
        missing.Dispose();
    }

    [Fact]
    public void WriteModesDecideWhatChanges()
    {
        var readOnly = Open(CFAccessMode.ReadOp, "a=1");
        readOnly.AddConfig("b", 2);
        Assert.Equal(CFLastError.WrongAccessMode, readOnly.LastError);
        Assert.False(readOnly.ContainsConfig("b"));

        var writeOnly = Open(CFAccessMode.WriteOp);
        writeOnly.AddConfig("a", 1);
        // In WriteOp an existing key is kept and ConfigExist recorded; in ReadWriteOp below,
        // AddConfig replaces it, so a rereads as 10.
        writeOnly.AddConfig("a", 2);
        Assert.Equal(CFLastError.ConfigExist, writeOnly.LastError);
        Assert.Equal("1", writeOnly["a"]);

        var readWrite = Open(CFAccessMode.ReadWriteOp, "a=1", "[S]", "b=2", "c=3");
        readWrite.AddConfig("a", "10");
        readWrite["b", "S"] = "20";
        // The indexer setter only changes existing keys, so "new" is never added.
        readWrite["new"] = "x";
        Assert.Equal(CFLastError.ConfigNotFound, readWrite.LastError);
        readWrite.DeleteConfig("c", "S");
        readWrite.AddConfigs(["d=4", "e=5"], "T");
        readWrite.DeleteSection("missing");
        Assert.Equal(CFLastError.SectionNotFound, readWrite.LastError);
        readWrite.Save();
        // Save closes the file: a second Save throws, yet Dispose with SaveOnDispose on is
        // expected to pass afterwards.
        Assert.Throws<FileNotOpenedException>(readWrite.Save);
        readWrite.SaveOnDispose = true;
        readWrite.Dispose();

        var reread = new ConfigFile(_path);
        Assert.Equal(("10", "20", "4", "5"), (reread["a"], reread["b", "S"], reread["d", "T"], reread["e", "T"]));
        Assert.False(reread.ContainsConfig("c", "S"));
        Assert.False(reread.ContainsConfig("new"));
    }

    [Fact]
    public void NumbersReadAndWriteTheSameUnderAnyCulture()
    {
        var culture = CultureInfo.CurrentCulture;
        // Under de-DE the decimal separator is a comma, so 19.5 and 1.5 surviving shows doubles
        // are read and written without the current culture.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            var config = Open(CFAccessMode.ReadWriteOp, "arg2 = 19.5");
            Assert.Equal(19.5, config.GetConfigDef("arg2", ConfigFile.GlobalSectionName, 0d));

            config.AddConfig("ratio", 1.5);
            config.Save();
            Assert.Equal(1.5, new ConfigFile(_path).GetConfigDef("ratio", ConfigFile.GlobalSectionName, 0d));
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void CorruptLineIsKeptAndTheRestOfTheFileStays()
    {
        // "oops" has no =, so it is kept as a corrupt line: LastError is FileCorruptConfigIgnored,
        // the entries on both sides still load, and Save writes the line back.
        var config = Open(CFAccessMode.ReadWriteOp, "[A]", "x=1", "oops", "[B]", "y=2");

        Assert.Equal(CFLastError.FileCorruptConfigIgnored, config.LastError);
        Assert.Equal(("1", "2"), (config["x", "A"], config["y", "B"]));

        config.Save();
        var lines = File.ReadAllLines(_path);
        Assert.Contains("oops", lines);
        Assert.Contains("x=1", lines);
        Assert.Contains("y=2", lines);
    }
}
