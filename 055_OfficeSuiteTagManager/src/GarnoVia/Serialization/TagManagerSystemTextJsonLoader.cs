/*
 * Loads a container configuration: reads the file as bytes, strips one leading UTF-8 byte order
 * mark, and deserializes through the source-generated JSON context. Null lists on the container,
 * its triggers, filters and variables are then replaced with empty ones. Every failure surfaces as
 * TagManagerLoadingException. Read and parse errors wrap their cause, and a JSON null gets its own
 * message.
 */
using System.IO;
using System;
using System.Text.Json;
using OfficeSuite.TagManager.GarnoVia.Fetch;

namespace OfficeSuite.TagManager.GarnoVia.Serialization;

public class TagManagerSystemTextJsonLoader : ITagManagerLoader, ITagManagerJsonParser
{
    private const string LoadFailedMessage = "Tag manager configuration load failed (System.Text.Json).";

    private const string NullContainerMessage =
        "Tag manager configuration load failed (System.Text.Json): the JSON is null, not a container.";

    /// <summary>
    /// The UTF-8 byte order mark; System.Text.Json rejects it at the start of a span.
    /// </summary>
    private static ReadOnlySpan<byte> Utf8ByteOrderMark => [0xEF, 0xBB, 0xBF];

    public TagManagerConfigJson Load(string fileName)
    {
        byte[] utf8Json;

        try
        {
            utf8Json = File.ReadAllBytes(fileName);
        }
        catch (Exception ex)
        {
            // Missing files, access errors and other read failures all surface as the same loading
            // exception, with the cause inside.
            throw new TagManagerLoadingException(LoadFailedMessage, ex);
        }

        return Parse(utf8Json);
    }

    public TagManagerConfigJson Parse(byte[] utf8Json)
    {
        ArgumentNullException.ThrowIfNull(utf8Json);

        try
        {
            ReadOnlySpan<byte> json = utf8Json;
            if (json.StartsWith(Utf8ByteOrderMark))
            {
                // Only one mark is removed; a second copy would still reach the parser and fail.
                json = json[Utf8ByteOrderMark.Length..];
            }

            TagManagerConfigJson? config = JsonSerializer.Deserialize(
                json,
                TagManagerJsonContext.Default.TagManagerConfigJson);

            // A document that is just the JSON literal null deserializes to null instead of
            // throwing.
            if (config == null)
            {
                throw new TagManagerLoadingException(NullContainerMessage);
            }

            EnsureCollectionsNotNull(config);
            return config;
        }
        catch (Exception ex) when (ex is not TagManagerLoadingException)
        {
            throw new TagManagerLoadingException(LoadFailedMessage, ex);
        }
    }

    /// <summary>
    /// Null elements inside the lists stay in place; only the lists themselves are filled in, and
    /// the rules compiler skips the null elements later.
    /// </summary>
    private static void EnsureCollectionsNotNull(TagManagerConfigJson config)
    {
        config.Trigger ??= [];
        config.Variable ??= [];

        foreach (Types.Trigger trigger in config.Trigger)
        {
            if (trigger == null)
            {
                continue;
            }

            trigger.Filters ??= [];

            foreach (Types.Filter filter in trigger.Filters)
            {
                if (filter == null)
                {
                    continue;
                }

                filter.Parameters ??= [];
            }
        }

        foreach (Types.Variable variable in config.Variable)
        {
            if (variable == null)
            {
                continue;
            }

            variable.Parameters ??= [];
            variable.EnablingTriggers ??= [];
            variable.DisablingTriggers ??= [];
        }
    }
}
