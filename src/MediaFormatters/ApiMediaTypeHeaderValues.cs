/*
 * Shared XML media types, parsed once, including the +xml suffix wildcard; CopyAsReadOnly makes
 * each static instance read-only so no caller can change it.
 */
using Microsoft.Net.Http.Headers;

namespace Jalvavik.Api.Core.MediaFormatters;

internal static class ApiMediaTypeHeaderValues
{
    public static readonly MediaTypeHeaderValue ApplicationXml = MediaTypeHeaderValue.Parse("application/xml").CopyAsReadOnly();

    public static readonly MediaTypeHeaderValue TextXml = MediaTypeHeaderValue.Parse("text/xml").CopyAsReadOnly();

    public static readonly MediaTypeHeaderValue ApplicationAnyXmlSyntax = MediaTypeHeaderValue.Parse("application/*+xml").CopyAsReadOnly();
}
