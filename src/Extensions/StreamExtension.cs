/*
 * Copies a memory stream into a new one, rewinding both afterwards.
 */
using System.IO;

namespace Jalvavik.Api.Core.Extensions;

public static class StreamExtension
{
	public static MemoryStream Clone(this MemoryStream sourceStream)
	{
		MemoryStream targetStream = new MemoryStream();

		sourceStream.Seek(0, SeekOrigin.Begin);
		sourceStream.CopyTo(targetStream);

		// Both stay readable from position zero.
		sourceStream.Seek(0, SeekOrigin.Begin);
		targetStream.Seek(0, SeekOrigin.Begin);

		return targetStream;
	}
}
