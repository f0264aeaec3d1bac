using Jalvavik.Api.Core.Environment;

namespace Jalvavik.Api.Core.Filters;
/// <summary>
/// This attribute is used to enable loging of request body, can be set on a controller or an action
/// This overrules the CoreApiSettings settings so regardless of that settings this action/controller will be logged
/// This attribute can be used to set stricter or looser settings on log request/response behavour
/// </summary>
[AttributeUsage(validOn: AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false)]
public class LogRequestInputOutputFilterAttribute : Attribute
{
    /// <summary>
    /// Constructing this attribute writes the static CoreApiSettings values, which apply to every
    /// request rather than to the attributed controller or action only.
    /// </summary>
    public LogRequestInputOutputFilterAttribute(bool addToLogs)
    {
        CoreApiSettings.DoLogRequestInputOutput = true;
        CoreApiSettings.AddLogRequestInputOutputAsLogs = addToLogs;
    }
}
