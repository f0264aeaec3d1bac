/*
 * Reads XML request bodies for MVC model binding with YAXLib. The whole body is decoded with the
 * encoding MVC negotiated from SupportedEncodings and then deserialized into the action's model
 * type. Every deserialization failure is logged and rethrown as ApiBadRequestException. Only a
 * missing-element error carries the serializer's message back to the caller.
 */
using Microsoft.AspNetCore.Mvc.Formatters;
using Jalvavik.Api.Core.Exceptions;
using Jalvavik.Monitoring;
using System.Text;
using YAXLib;
using YAXLib.Exceptions;
namespace Jalvavik.Api.Core.MediaFormatters;

public class ApiXmlSerializerInputFormatter : TextInputFormatter
{
    public ApiXmlSerializerInputFormatter()
    {
        SupportedEncodings.Add(Encoding.UTF8);
        SupportedEncodings.Add(Encoding.Unicode);

        SupportedMediaTypes.Add(ApiMediaTypeHeaderValues.ApplicationXml);
        SupportedMediaTypes.Add(ApiMediaTypeHeaderValues.TextXml);
        SupportedMediaTypes.Add(ApiMediaTypeHeaderValues.ApplicationAnyXmlSyntax);
    }

    public override async Task<InputFormatterResult> ReadRequestBodyAsync(InputFormatterContext context, Encoding selectedEncoding)
    {
        var request = context.HttpContext.Request;
        using var sr = new StreamReader(request.Body, selectedEncoding);
        // The body is buffered fully as a string, so the serializer sees the complete document
        // rather than a stream.
        var requestBody = await sr.ReadToEndAsync();
        try
        {
            // A new serializer is built per request from context.ModelType, which is the parameter
            // type being bound.
            var serializer = new YAXSerializer(context.ModelType);
            return await InputFormatterResult.SuccessAsync(serializer.Deserialize(requestBody));
        }
        catch (YAXElementMissingException ex)
        {
            MonitoringService.Instance.LogException(ex);
            throw new ApiBadRequestException("Invalid xml input, please check case and required props. error: " + ex.Message);
        }
        catch (Exception ex)
        {
            MonitoringService.Instance.LogException(ex);
            throw new ApiBadRequestException("Invalid xml input, please check case and required props.");
        }
    }
}
