using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Formatters;
using Jalvavik.Api.Core.Exceptions;
using System.Text;
using YAXLib;

namespace Jalvavik.Api.Core.MediaFormatters;

/// <summary>
/// Writes action results as XML using YAXLib for the media types the input formatter also accepts.
/// The serializer is built from the object's runtime type, not the declared return type.
/// </summary>
public class ApiXmlSerializerOutputFormatter : TextOutputFormatter
{
    public ApiXmlSerializerOutputFormatter()
    {
        SupportedEncodings.Add(Encoding.UTF8);
        SupportedEncodings.Add(Encoding.Unicode);

        SupportedMediaTypes.Add(ApiMediaTypeHeaderValues.ApplicationXml);
        SupportedMediaTypes.Add(ApiMediaTypeHeaderValues.TextXml);
        SupportedMediaTypes.Add(ApiMediaTypeHeaderValues.ApplicationAnyXmlSyntax);
    }
    public override Task WriteResponseBodyAsync(OutputFormatterWriteContext context, Encoding selectedEncoding)
    {
        // Serializing null is treated as fatal rather than producing an empty body.
        if (context.Object == null)
            throw new ApiFatalException("Can not parse null xml object");

        var type = context.Object.GetType();
        var serializer = new YAXSerializer(type);
        // The whole document is produced in memory and then written once with the negotiated
        // encoding.
        var content = serializer.Serialize(context.Object);
        return context.HttpContext.Response.WriteAsync(content, selectedEncoding);

    }
}
