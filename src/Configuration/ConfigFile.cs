using System.Globalization;
using System.Text;
using UtfUnknown;

namespace Jalvavik.Api.Core.Configuration;
/// <summary>
/// Specifies the access mode for a configuration file
/// </summary>
public enum CFAccessMode
{
    /// <summary>
    /// Read operations on the configuration file
    /// </summary>
    ReadOp,

    /// <summary>
    /// Write operations on the configuration file
    /// </summary>
    WriteOp,

    /// <summary>
    /// Read and write operations on the configuration file
    /// </summary>
    ReadWriteOp
}

/// <summary>
/// Specifies the last encountered error when interacting with a configuration file
/// </summary>
public enum CFLastError
{
    /// <summary>
    /// If there is no error, this shows up as an error code.
    /// </summary>
    ErrorOk,

    /// <summary>
    /// Can't find the configuration file in the specified path
    /// </summary>
    FileNotFound,

    /// <summary>
    /// Error while opening the configuration file
    /// </summary>
    FailedToOpenFile,

    /// <summary>
    /// Operations weren't compatible with the access mode
    /// </summary>
    WrongAccessMode,

    /// <summary>
    /// At least one configuration value in the file is invalid
    /// </summary>
    BadConfigStructure,

    /// <summary>
    /// Unknown access mode has been specified
    /// </summary>
    UnknownAccessMode,

    /// <summary>
    /// At least one of the configurations has bad Structure and won't be included in the configurations dictionary
    /// However, ignoring the corrupt configurations allows the user to continue using the rest of the configurations even though
    /// Their IgnoredConfigs property will contain the raw strings of the ignored configurations
    /// </summary>
    FileCorruptConfigIgnored,

    /// <summary>
    /// The configuration file is empty
    /// </summary>
    FileEmpty,

    /// <summary>
    /// Can't find the specified configuration
    /// </summary>
    ConfigNotFound,

    /// <summary>
    /// Can't find the specified section
    /// </summary>
    SectionNotFound,

    /// <summary>
    /// The specified configuration is already available
    /// </summary>
    ConfigExist
}

/// <summary>
/// Contains the name, value, and section of a configuration
/// </summary>
public sealed class ConfigValue
{
  /// <summary>
  /// The section where the configuration value is stored
  /// </summary>
  public string Section { get; set; }

  /// <summary>
  /// The name of the configuration
  /// </summary>
  public string Name { get; set; }

  /// <summary>
  /// The configuration value
  /// </summary>
  public string Value { get; set; }
}

/// <summary>
/// Contains config name, config value, and comment
/// </summary>
internal sealed class ConfigSectionData
{
  /// <summary>
  /// Duplicate names keep their first value, because ProcessFile adds entries with TryAdd.
  /// </summary>
  public IDictionary<string, string> Configs;
  /// <summary>
  /// Lines that failed to parse are written back verbatim on Save, so they are not lost.
  /// </summary>
  public IList<string> IgnoredConfigs;

  public ConfigSectionData()
    {
      Configs = new Dictionary<string, string>();
      IgnoredConfigs = new List<string>();
    }
}

/// <summary>
/// This class provides a comprehensive and (hopefully) easy to use interface for dealing with configuration files.
/// </summary>
/// <example>
/// Sample usage.
/// Where file = the next file we want
/// File.cfg is laid out like this:
/// [Begin]
/// arg1 = 0
/// arg2 = 19.0
/// [Data]
/// arg3 = Hello, World!
/// [End]
/// <code>
/// using ConfigFile cf = new("File.cfg")
/// </code>
/// Since we specified no access mode, the default is ReadOp
/// Also, since there is no "Global" section, it is ignored
/// Automatically the file is opened and the section information is available
/// Get the first argument and output it
/// <code>
/// Console.WriteLine(cf.GetValue("arg1", "Begin"));
/// </code>
/// Get the third argument and output it
/// <code>
/// Console.WriteLine(cf.GetValue("arg3", "Data"));
/// </code>
/// This function does NOT close the file.
/// This isn't really necessary, but it should probably be standard procedure
/// to call it.
/// The file is closed automatically when exiting this block
/// </example>
public sealed class ConfigFile: IDisposable
   {
    /// <summary>
    /// The default separator, except if the user changes it from the constructors.
    /// </summary>
    public const char DefaultConfigSeparator = '=';

    /// <summary>
    /// The reserved section name 'Global'
    /// </summary>
    public const string GlobalSectionName = @"Global";


    /// <summary>
    /// Get or sets if the parser should use the strict rules when saving the file,
    /// which mean for example, failing to save file if the parser couldn't open the file,
    /// and in other cases that could lead to losing the rest of the file information.
    /// </summary>
    public bool StrictParserRulesOnSave { get; set; }

    /// <summary>
    /// Gets or sets whether to save on dispose the configuration file or not.
    /// </summary>
    /// <value> <see langword="true"/> to save on dispose, <see langword="false"/> otherwise. </value>
    public bool SaveOnDispose { get; set; } = true;
    private readonly string _fileName;
    private readonly DetectionResult _fileEncodingDetectionResult;
    private readonly CFAccessMode _accessMode;
    private readonly IDictionary<string, ConfigSectionData> _pConfigs;
    private CFLastError _lastError;
    private CFLastError _openError;
    private bool _isFileOpened;
    
    /// <summary>
    /// This constructor defaults to read only access mode with the '=' separator
    /// </summary>
    /// <param name="fileName">File name</param>
    public ConfigFile(string fileName)
        : this(fileName, CFAccessMode.ReadOp, DefaultConfigSeparator)
      {
      }

    /// <summary>
    /// This constructor defaults to the '=' separator
    /// </summary>
    /// <param name="fileName">File name</param>
    /// <param name="accessMode">Opening mode read/write</param>
    public ConfigFile(string fileName, CFAccessMode accessMode)
        : this(fileName, accessMode, DefaultConfigSeparator)
    {
    }

    /// <summary>
    /// Constructor for the class Configuration File
    /// </summary>
    /// <param name="fileName">File name</param>
    /// <param name="accessMode">Opening mode read/write</param>
    /// <param name="configSeparator">The separator that we use in the configuration file between config and value ex:ip=0.0.0.0 the separator here is '='</param>
    public ConfigFile(string fileName, CFAccessMode accessMode, char configSeparator)
    {
        _fileName = fileName;
        // Global always exists from the start, so lines that come before any header have a section
        // to land in.
        _pConfigs = new Dictionary<string, ConfigSectionData>()
            {
                { GlobalSectionName, new ConfigSectionData() }
            };
        _accessMode = accessMode;
        ConfigSeparator = configSeparator;
        // Detection must run before OpenFile, because reading uses DetectedEncoding; a missing
        // file gives null, which falls back to UTF-8.
        _fileEncodingDetectionResult = DetectEncoding(_fileName);
        OpenFile(accessMode);
    }

    /// <summary>
    /// Let's write the indexer so the user can use it easily
    /// </summary>
    /// <example>
    /// Sample code used for programmers. Where file is the next cfg example.
    /// <code>
    /// Console.WriteLine(cf["arg1", "Begin"]);
    /// </code>
    /// </example>
    public string this[string config, string section = GlobalSectionName]
    {
        get
        {
            _lastError = CFLastError.ErrorOk;
            if (_pConfigs.TryGetValue(section, out ConfigSectionData value)
                && value.Configs.TryGetValue(config, out string result)) return result;
            _lastError = CFLastError.ConfigNotFound;
            return string.Empty;
        }
        set
        {
            _lastError = CFLastError.ErrorOk;
            if (_accessMode == CFAccessMode.ReadOp)
            {
                _lastError = CFLastError.WrongAccessMode;
                return;
            }

            // The setter only updates existing keys and never creates them; use AddConfig to add a
            // new one.
            if (!_pConfigs.TryGetValue(section, out ConfigSectionData configData)
                || !configData.Configs.ContainsKey(config))
            {
                _lastError = CFLastError.ConfigNotFound;
                return;
            }
            configData.Configs[config] = value;
        }
    }

    /// <summary>
    /// Gets last encountered error when interacting with the configuration file
    /// </summary>
    public CFLastError LastError => _lastError;

    /// <summary>
    /// Gets the detection result that initialized when opening the configuration file
    /// Confident,
    /// BOM,
    /// Detected(Encoding + confidence),
    /// Details (BytesLen + HighByteDetected),
    /// More in detail at: https://www.codeproject.com/Articles/1173393/The-Csharp-Port-and-Optimization-of-Universal-Char
    /// </summary>
    public DetectionResult FileEncodingDetectionResult => _fileEncodingDetectionResult;

    /// <summary>
    /// Gets detected encoding when initiating the configuration file
    /// </summary>
    public Encoding DetectedEncoding =>
        _fileEncodingDetectionResult?.Detected?.Encoding ?? Encoding.UTF8;

    /// <summary>
    /// Gets or sets the configuration separator character, ex: '='.
    /// </summary>
    /// <value>
    /// the configuration separator character, ex: '='.
    /// </value>
    public char ConfigSeparator { get; set; }
    
    /// <summary>
    /// Gets or sets whether to surround the configuration separator with spaces or not
    /// </summary>
    /// <value>
    /// <see langword="true"/> if we need to surround separator with spaces for both sides (left and right),
    /// <see langword="false"/> otherwise.
    /// </value>
    public bool SurroundSeparatorWithSpaces { get; set; }


    /// <summary>
    /// This checks _fileName and not the parameter; both are the same value only because the
    /// constructor passes _fileName in.
    /// </summary>
    private DetectionResult DetectEncoding(string fileName)
    {
        if (File.Exists(_fileName))
            return CharsetDetector.DetectFromFile(fileName);
        return null;
    }

    private void OpenFile(CFAccessMode accessMode)
    {
        _lastError = CFLastError.ErrorOk;
        switch (accessMode)
        {
            case CFAccessMode.ReadOp:
            case CFAccessMode.ReadWriteOp:
                // Open the file in read only mode
                // If the file doesn't exist, alert the user
                if (File.Exists(_fileName))
                {
                    try
                    {
                        // Read all lines and parse the sections and configs
                        var lines = File.ReadAllLines(_fileName, DetectedEncoding);
                        ProcessFile(lines);
                    }
                    catch (Exception)
                    {
                        _lastError = CFLastError.FailedToOpenFile;
                    }
                }
                else
                {
                    // In ReadWrite mode a missing file is not an error, so a new file can be
                    // created on Save.
                    if (accessMode == CFAccessMode.ReadOp)
                    {
                        _lastError = CFLastError.FileNotFound;
                    }
                }
                break;
            case CFAccessMode.WriteOp:
                break;
            default:
                _lastError = CFLastError.UnknownAccessMode;
                break;
        }

        // StrictParserRulesOnSave is still at its default of false here, because property
        // initializers run after the constructor; so non-strict rules decide whether the file
        // counts as opened, and Save checks the strict rules again against _openError.
        _openError = _lastError;
        _isFileOpened = _lastError == CFLastError.ErrorOk || IsIgnoreStrictParserRules();
    }

    private bool IsIgnoreStrictParserRules()
    {
        return StrictParserRulesOnSave == false && _lastError switch
        {
            CFLastError.FileNotFound or CFLastError.FailedToOpenFile or CFLastError.WrongAccessMode or CFLastError.BadConfigStructure or CFLastError.UnknownAccessMode => false,
            CFLastError.FileCorruptConfigIgnored => _pConfigs.Keys.Count > 1 || _pConfigs[GlobalSectionName].Configs.Count > 0,
            CFLastError.ErrorOk or CFLastError.FileEmpty or CFLastError.ConfigNotFound or CFLastError.SectionNotFound or CFLastError.ConfigExist => true,
            _ => false,
        };
    }

    private void ProcessFile(string[] configs)
    {
        _lastError = CFLastError.ErrorOk;
        // Do we have information in this file?
        if (configs.Length > 0)
        {
            var currentSection = GlobalSectionName;
            const string globalSection = "[Global]";
            foreach (var rawConfigLine in configs)
            {
                // Trim the line
                var aLine = rawConfigLine.Trim();

                // Empty line or a comment? Skip it
                if (string.IsNullOrEmpty(aLine)
                    || aLine.StartsWith("#", StringComparison.Ordinal)
                    || aLine.StartsWith(";", StringComparison.Ordinal)
                    || aLine.StartsWith("//", StringComparison.Ordinal))
                    continue;
                // Is this a Section header?
                if (aLine.StartsWith("[", StringComparison.Ordinal)
                    && aLine.EndsWith("]", StringComparison.Ordinal))
                {
                    // A "[Global]" header switches back to Global, wherever it stands.
                    if (aLine == globalSection)
                        currentSection = GlobalSectionName;
                    else if (aLine != currentSection)
                    // Make sure we don't erase last info
                    {
                        // Strips the brackets: "[Data]" becomes "Data". TryAdd keeps configs from
                        // an earlier section of the same name.
                        currentSection = aLine.Substring(1, aLine.Length - 2);
                        _pConfigs.TryAdd(currentSection, new ConfigSectionData());
                    }
                }
                else // Parse this config as a regular config
                {
                    // This splits the untrimmed line at the first separator only, so a value that
                    // contains the separator (for example "a=b=c") keeps it: "a" with value "b=c".
                    var configData = rawConfigLine.Split(ConfigSeparator, 2);
                    if (configData.Length != 2)
                    {
                        _lastError = CFLastError.FileCorruptConfigIgnored;
                        _pConfigs[currentSection].IgnoredConfigs.Add(rawConfigLine);
                        // The bad line is kept as ignored and parsing goes on with the next line.
                        continue;
                    }
                    // Both the name and the value are trimmed, so "arg1 = 0" is stored as "arg1"
                    // with value "0".
                    _pConfigs[currentSection].Configs.TryAdd(configData[0].Trim(), configData[1].Trim());
                }
            }
        }
        else
            _lastError = CFLastError.FileEmpty;
    }

    private FileNotOpenedException GenerateFileNotOpenedException([System.Runtime.CompilerServices.CallerMemberName] string methodName = null)
    {
        return new FileNotOpenedException(methodName,_fileName, DetectedEncoding, _lastError);
    }

    /// <summary>
    /// Adds a config to the cfg file
    /// </summary>
    /// <param name="configName">The name of the config</param>
    /// <param name="configValue">The config's value</param>
    /// <param name="section">The name of the config's section</param>
    /// <exception cref="ArgumentNullException"><paramref name="configValue"/> is null</exception>
    /// <exception cref="ArgumentNullException"><paramref name="configName"/> is null</exception>
    /// <exception cref="ArgumentNullException"><paramref name="section"/> is null</exception>
    /// <exception cref="FileNotOpenedException">The file isn't opened</exception>
    public void AddConfig(string configName, int configValue, string section = GlobalSectionName)
    {
        // Numbers are written with the invariant culture, as GetConfigDef reads them back with it.
        AddConfig(configName, configValue.ToString(CultureInfo.InvariantCulture), section);
    }

    /// <inheritdoc cref="AddConfig(string, int, string)" />
    public void AddConfig(string configName, decimal configValue, string section = GlobalSectionName)
    {
        AddConfig(configName, configValue.ToString(CultureInfo.InvariantCulture), section);
    }

    /// <inheritdoc cref="AddConfig(string, int, string)" />
    public void AddConfig(string configName, double configValue, string section = GlobalSectionName)
    {
        AddConfig(configName, configValue.ToString(CultureInfo.InvariantCulture), section);
    }

    /// <inheritdoc cref="AddConfig(string, int, string)" />
    public void AddConfig(string configName, bool configValue, string section = GlobalSectionName)
    {
        AddConfig(configName, $"{configValue}", section);
    }

    /// <inheritdoc cref="AddConfig(string, int, string)" />
    public void AddConfig(string configName, string configValue, string section = GlobalSectionName)
    {
      // Empty values are rejected as well as null, so an entry with an empty value cannot be added
      // through this method.
      if (string.IsNullOrEmpty(configValue))
        throw new ArgumentNullException(nameof(configValue));
      if (string.IsNullOrEmpty(configName))
        throw new ArgumentNullException(nameof(configName));
      if (string.IsNullOrEmpty(section))
        throw new ArgumentNullException(nameof(section));

      if (!_isFileOpened)
            {
              throw GenerateFileNotOpenedException();
            }

            // Create the section if it doesn't exist
            if (!_pConfigs.ContainsKey(section))
                _pConfigs.Add(section, new ConfigSectionData());

            _lastError = CFLastError.ErrorOk;
            switch (_accessMode)
            {
                // If we're only reading, then we can't add configs
                case CFAccessMode.ReadOp:
                    _lastError = CFLastError.WrongAccessMode;
                    break;

                // If we are reading and writing, we will update the config's value
                case CFAccessMode.ReadWriteOp:
                    // Every line break is removed, so the value stays on one saved line.
                    _pConfigs[section].Configs[configName] = configValue.ReplaceLineEndings("");
                    break;

                // If we are only writing, then we can't ignore
                case CFAccessMode.WriteOp:
                    // WriteOp never overwrites an existing key; it reports ConfigExist instead,
                    // while ReadWriteOp replaces the value.
                    bool success = _pConfigs[section].Configs.TryAdd(configName, configValue.ReplaceLineEndings(""));
                    if (!success)
                    {
                        _lastError = CFLastError.ConfigExist;
                    }
                    break;

                // Default is access isn't specified above
                default:
                    _lastError = CFLastError.WrongAccessMode;
                    break;
            }
    }

    /// <summary>
    /// Adds a list of configs to the cfg file
    /// </summary>
    /// <param name="configs">List of configs separated by the indicated configuration separator inside the class</param>
    /// <param name="section">The name of the configs section</param>
    /// Example:
    /// string[] configs = { "arg1=hello", "arg2=1", "arg3=3.5" };
    /// cf.AddConfigs(configs, "SectionName");
    /// <exception cref="ArgumentNullException"><paramref name="configs"/> array is <see langword="null"/> </exception>
    public void AddConfigs(string[] configs, string section = GlobalSectionName)
    {
        var success = true;

        if (configs == null)
            throw new ArgumentNullException(nameof(configs));

        _lastError = CFLastError.ErrorOk;
        if (configs.Length > 0)
        {
            for (var i = 0; i < configs.Length; i++)
            {
                // A null entry is treated as empty, so it fails the two-part check and reports
                // BadConfigStructure.
                var configData = (configs[i] ?? string.Empty).Split(ConfigSeparator, 2);
                if (configData.Length != 2
                    || string.IsNullOrWhiteSpace(configData[0])
                    || string.IsNullOrWhiteSpace(configData[1])
                    || string.IsNullOrEmpty(section))
                {
                    _lastError = CFLastError.BadConfigStructure;
                    // Stops at the first bad entry; entries already added before it stay added.
                    break;
                }
                AddConfig(configData[0].Trim(), configData[1].Trim(), section);
                success = _lastError == CFLastError.ErrorOk;
                if (!success) break;
            }
        }
    }

    /// <summary>
    /// Delete a config from the cfg file (It will delete it from the list, but not the file until save method is called)
    /// </summary>
    /// <param name="configName">The name of the config</param>
    /// <param name="section">The name of the section of the config</param>
    /// <exception cref="FileNotOpenedException">The file isn't opened</exception>
    public void DeleteConfig(string configName, string section = GlobalSectionName)
    {

        if (!_isFileOpened)
        {
            throw GenerateFileNotOpenedException();
        }

        _lastError = CFLastError.ErrorOk;
        switch (_accessMode)
        {
            // we can't delete if we are in read OP
            case CFAccessMode.ReadOp:
                _lastError = CFLastError.WrongAccessMode;
                break;

            // If we can do read/write operations, then we can also delete configs
            case CFAccessMode.ReadWriteOp:
            case CFAccessMode.WriteOp:
                // Since we're here, get the config if we can
                if (_pConfigs.TryGetValue(section, out ConfigSectionData value))
                value.Configs.Remove(configName);
                break;

            // Default is access isn't specified above
            default:
                _lastError = CFLastError.WrongAccessMode;
                break;
        }
    }

    /// <summary>
    /// Deletes a specified section from the config file. (It will delete it from the list, but not the file until Save method is called.)
    /// </summary>
    /// <param name="section">The section to be deleted from the configuration file.</param>
    /// <exception cref="FileNotOpenedException">The file isn't opened</exception>
    public void DeleteSection(string section)
    {
      if (!_isFileOpened)
            {
                throw GenerateFileNotOpenedException();
            }

            _lastError = CFLastError.ErrorOk;
            switch (_accessMode)
            {
                // we can't delete if we are in read OP
                case CFAccessMode.ReadOp:
                    _lastError = CFLastError.WrongAccessMode;
                    break;

                // If we can do read/write operations, then we can also delete sections
                case CFAccessMode.ReadWriteOp:
                case CFAccessMode.WriteOp:
                    if (_pConfigs.ContainsKey(section))
                    {
                        _pConfigs.Remove(section);
                    }
                    else
                        _lastError = CFLastError.SectionNotFound;
                    break;

                // Default is access isn't specified above
                default:
                    _lastError = CFLastError.WrongAccessMode;
                    break;
            }
    }

    /// <summary>
    /// Check whether the cfg file contains a config
    /// </summary>
    /// <param name="configName">The name of the config</param>
    /// <param name="section">The name of the section</param>
    /// <returns><see langword="true"/> if the specified config exists in the file, <see langword="false"/> otherwise</returns>
    public bool ContainsConfig(string configName, string section = GlobalSectionName)
    {
        return _pConfigs.ContainsKey(section) && _pConfigs[section].Configs.ContainsKey(configName);
    }

    /// <summary>
    /// Check if there is a <paramref name="section"/> with that name
    /// </summary>
    /// <param name="section">The name of the section</param>
    /// <returns><see langword="true"/> if there is section with specified name, <see langword="false"/> otherwise</returns>
    public bool ContainsSection(string section)
    {
        return _pConfigs.ContainsKey(section);
    }

    /// <summary>
    /// Get the first config whose value contains the specified string
    /// </summary>
    /// <param name="valueSubStr">Substring contained in the value</param>
    /// <returns>A structure that contains config name, config value, and the section which contains this config</returns>
    public ConfigValue GetConfigThatContains(string valueSubStr)
    {
        string configValueStr;
        foreach (string sectionName in _pConfigs.Keys)
        {
            if (_pConfigs[sectionName].Configs.Count == 0)
                continue;
            foreach (string configNameUnit in _pConfigs[sectionName].Configs.Keys)
            {
                configValueStr = _pConfigs[sectionName].Configs[configNameUnit];
                if (configValueStr.Contains(valueSubStr, StringComparison.Ordinal))
                    return new ConfigValue()
                    {
                        Name = configNameUnit,
                        Value = configValueStr,
                        Section = sectionName
                    };
            }
        }
        return null;
    }

    /// <summary>
    /// Get the specified configuration's value
    /// </summary>
    /// <param name="config">A configuration name</param>
    /// <param name="section">the section name where the config is located on</param>
    /// <param name="defValue">The default value of the configuration value (usually 0 for numbers...)</param>
    /// <returns>Return the specified configuration's value or the default value if config does not exist</returns>
    public T GetConfigDef<T>(string config, string section, T defValue)
    {
        if (_pConfigs.TryGetValue(section, out ConfigSectionData configValue)
            && configValue.Configs.TryGetValue(config, out string result))
        {
            if (string.IsNullOrEmpty(result))
            {
                return defValue;
            }

            try
            {
                // Enum.Parse is case-sensitive here and also accepts numeric strings, so "5" can
                // produce a value the enum never defines.
                if (defValue is Enum)
                {
                    return (T)Enum.Parse(typeof(T), result);
                }
                // The invariant culture reads "19.0" the same under every current culture.
                return (T)Convert.ChangeType(result, typeof(T), CultureInfo.InvariantCulture);
            }

            // if there is an error return default value
            catch (Exception)
            {
                return defValue;
            }
        }

        return defValue;
    }

    /// <summary>
    /// Get all the configs
    /// </summary>
    /// <returns>List of all ConfigValue(Structure)</returns>
    public ConfigValue[] ToArray()
    {
        // The array is sized from all sections first, so the fill loop below exactly fills it.
        var array = new ConfigValue[_pConfigs.Values.Sum(sectionData => sectionData.Configs.Count)];
        int i = 0;
        foreach (string section in _pConfigs.Keys)
        {
            if (_pConfigs[section].Configs.Count == 0)
                continue;
            foreach (string name in _pConfigs[section].Configs.Keys)
            {
                array[i] = new ConfigValue();
                array[i].Section = section;
                array[i].Name = name;
                array[i].Value = _pConfigs[section].Configs[name];
                i++;
            }
        }

        return array;
    }

    /// <summary>
    /// Save the specified configuration file state to disk
    /// </summary>
    /// <remarks>Only works if we are writing to the file</remarks>
    /// <exception cref="FileNotOpenedException">The file isn't opened</exception>
    public void Save()
    {
        if (!_isFileOpened || (StrictParserRulesOnSave && _openError != CFLastError.ErrorOk))
        {
          throw GenerateFileNotOpenedException();
        }

        switch (_accessMode)
        {
            // They can't save... We only read!
            case CFAccessMode.ReadOp:
                // ReadOp makes Save a no-op and leaves the file opened, so Dispose in ReadOp mode
                // never throws.
                break;

            // We can write then!
            case CFAccessMode.ReadWriteOp:
            case CFAccessMode.WriteOp:
                var outputOfLines = new List<string>();
                // We output the section with the configs below it
                foreach (string section in _pConfigs.Keys)
                {
                    outputOfLines.Add($"[{section}]");
                    if (_pConfigs[section].Configs.Count > 0)
                    {
                        foreach (string configNameUnit in _pConfigs[section].Configs.Keys)
                        {
                            // Values are written raw with no escaping; the parser splits at the first
                            // separator, so a value containing it parses back as the same entry.
                            outputOfLines.Add($"{configNameUnit}{(SurroundSeparatorWithSpaces ? $" {ConfigSeparator} " : ConfigSeparator)}{_pConfigs[section].Configs[configNameUnit]}");
                        }
                        
                    }

                    if (_pConfigs[section].IgnoredConfigs.Count > 0)
                    {
                        outputOfLines.AddRange(_pConfigs[section].IgnoredConfigs);
                    }

                    // A blank line separates sections; the parser skips it when the file is read
                    // back.
                    outputOfLines.Add(string.Empty);
                }

                // Write the file and then close it
                File.WriteAllLines(_fileName, outputOfLines, DetectedEncoding);
                // After writing, the state is reset and the file is marked not opened, so a second
                // Save, or Dispose after Save, throws FileNotOpenedException.
                _pConfigs.Clear();
                // reset with global
                _pConfigs.Add(GlobalSectionName, new ConfigSectionData());
                _isFileOpened = false;
                break;
            default:
                _lastError = CFLastError.WrongAccessMode;
                break;
        }
    }

    /// <summary>
    /// Implements IDisposable to automatically save the configuration file if modified
    /// <seealso cref="Save()"/>
    /// </summary>
    public void Dispose()
      {
        // Saves only while the file is still opened, so disposing after Save, or after a file
        // that never opened, does not throw.
        if (SaveOnDispose && _isFileOpened)
          Save();
      }
    }

/// <summary>
/// Used as <see cref="ConfigFile"/> exception, when trying saving while the file never opened
/// </summary>
/// <remarks>
/// Initializes a new instance of the <see cref="FileNotOpenedException"/> class with
/// a specified error message <paramref name="methodName"/> and <paramref name="fileName"/>
/// and <paramref name="detectedEncoding"/> and <paramref name="lastError"/>
/// </remarks>
[Serializable]
public sealed class FileNotOpenedException: Exception
{
    /// <summary>
    /// Initializes a new instance of the <see cref="FileNotOpenedException"/> class.
    /// </summary>
    public FileNotOpenedException() : base() { }

    /// <summary>
    /// Initializes a new instance of the <see cref="FileNotOpenedException"/> class with
    /// a specified error message.
    /// </summary>
    /// <param name="message"></param>
    public FileNotOpenedException(string message) : base(message) { }

    /// <summary>
    /// Initializes a new instance of the <see cref="FileNotOpenedException"/> class with
    /// a specified error message and a reference
    /// to the inner exception that is the cause of this exception.
    /// </summary>
    /// <param name="message"></param>
    /// <param name="innerException"></param>
    public FileNotOpenedException(string message, Exception innerException) : base(message, innerException) { }

    /// <summary>
    /// Initializes a new instance of the <see cref="FileNotOpenedException"/> class with
    /// a specified error message <paramref name="methodName"/> and <paramref name="fileName"/>
    /// and <paramref name="detectedEncoding"/> and <paramref name="lastError"/>
    /// </summary>
    /// <param name="methodName">caller's method name</param>
    /// <param name="fileName">file name that we faild to open</param>
    /// <param name="detectedEncoding">chosen encoding we attemped to open the file with</param>
    /// <param name="lastError">last error when we try to save before opening the file</param>
    public FileNotOpenedException(
      string methodName,
      string fileName,
      Encoding detectedEncoding,
      CFLastError lastError
      ) :
        base($"{methodName} failed, ConfigFile error! LastError: {lastError} for the file at: \"{fileName}\", we are assuming this Encoding {detectedEncoding}")
        {
        MethodName = methodName;
        FileName = fileName;
        DetectedEncoding = detectedEncoding;
        LastError = lastError;
        }

    /// <summary>
    /// the method that threw this exception.
    /// </summary>
    public string MethodName { get; }

    /// <summary>
    /// The file name that we failed to open, and try to save later.
    /// </summary>
    public string FileName { get; }

    /// <summary>
    /// The encoding chosen by the <see cref="ConfigFile"/>
    /// </summary>
    public Encoding DetectedEncoding { get; }

    /// <summary>
    /// The last error value <see cref="CFLastError"/> for the <see cref="ConfigFile"/> when attempting to save the file before opening.
    /// </summary>
    public CFLastError LastError { get; }
    }
