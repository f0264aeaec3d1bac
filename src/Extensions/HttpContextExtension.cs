using Microsoft.AspNetCore.Http;
using Jalvavik.Api.Core.Model;

namespace Jalvavik.Api.Core.Extensions;

public static class HttpContextExtension
{
	/// <summary>
	/// Returns only the host of Referer, falling back to Origin when Referer is blank; an empty
	/// string when both are missing or the value is not an absolute URI, such as "null".
	/// </summary>
	public static string GetOrigin(this HttpContext httpContext)
	{
		var referer = httpContext.Request.Headers["Referer"].ToString();

		// There are situations in which Referer header does not exist, scenario of Visual Studio REST client requests for example.
		// in that case we can use Origin header
		if (string.IsNullOrWhiteSpace(referer))
			referer = httpContext.Request.Headers["Origin"].ToString();

		// Normalize the referr to be just Uri.Host value.
		if (!string.IsNullOrWhiteSpace(referer))
		{
			// Create URI to get just host value
			referer = Uri.TryCreate(referer, UriKind.Absolute, out var uri) ? uri.Host : string.Empty;
		}

		return referer;
	}

    /// <summary>
    /// Store any arbitrary about request, that needs to be accessed later in the pipeline, just like response.
    /// </summary>
    /// <param name="httpContext"></param>
    /// <param name="metaData"></param>
    public static void SetContextMetaData(this HttpContext httpContext, object metaData)
    {
		// Later pipeline code reads this back under the same "ContextMetaData" key, and each call
		// replaces the previous value.
		httpContext.Items["ContextMetaData"] = metaData;
	}

	/// <summary>
	/// Stores the request metadata under the key that BaseContextController reads.
	/// </summary>
	public static void SetRequestMetaData(this HttpContext httpContext, RequestMetaData metaData)
	{
		httpContext.Items["RequestMetaData"] = metaData;
	}

	/// <summary>
	/// The header's value, or a new GUID when the request has none.
	/// </summary>
	public static string GetOrGenerateId(this HttpContext httpContext, string header)
	{
		var id = httpContext.GetHeaderValueDef(header, string.Empty);
		return id.Length > 0 ? id : Guid.NewGuid().ToString();
	}

	public static string GetHeaderValueDef(this HttpContext httpContext, string header, string defaultValue)
	{
		var value = httpContext.Request.Headers[header].ToString();
		return string.IsNullOrWhiteSpace(value) ? defaultValue : value;
	}

	/// <summary>
	/// Writes the body as JSON, camel-cased like the controllers' answers, with the given status.
	/// </summary>
	public static Task SetResponseAsync(this HttpContext httpContext, int statusCode, object body)
	{
		httpContext.Response.StatusCode = statusCode;
		return httpContext.Response.WriteAsJsonAsync(body, body.GetType());
	}
}
