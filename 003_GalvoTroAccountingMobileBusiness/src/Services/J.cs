using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>
/// Reads the wire JSON the generic screens work on. Every reader is tolerant: a missing
/// property, a JSON null, or an element that is not an object gives the empty value (null, 0,
/// false), and a name matches in the server's camelCase or in PascalCase alike. The writers turn
/// typed service results into <see cref="JsonElement"/>s and a form's field object into a typed
/// request.
/// </summary>
public static class J
{
    /// <summary>
    /// camelCase out, any case in, numbers also read from strings, enums as names and dates
    /// from date-times, as the server and the forms write them.
    /// </summary>
    static readonly JsonSerializerOptions Options = new(JsonSerializerDefaults.Web)
    {
        Converters = { new JsonStringEnumConverter(), new DayConverter() },
    };

    /// <summary>
    /// A date field edited from a loaded record still holds the server's date-time
    /// ("2025-04-01T00:00:00"); its calendar date is the value.
    /// </summary>
    sealed class DayConverter : JsonConverter<DateOnly>
    {
        public override DateOnly Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
            reader.GetString() is { Length: >= 10 } s
            && DateOnly.TryParseExact(s[..10], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateOnly d)
                ? d
                : throw new JsonException("Not a date.");

        public override void Write(Utf8JsonWriter writer, DateOnly value, JsonSerializerOptions options) =>
            writer.WriteStringValue(value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Finds a property by its exact name, then ignoring case. False when the element is no
    /// object, the property is absent, or its value is null.
    /// </summary>
    public static bool TryProp(JsonElement e, string name, out JsonElement value)
    {
        value = default;
        if (e.ValueKind != JsonValueKind.Object)
        {
            return false;
        }

        if (!e.TryGetProperty(name, out value))
        {
            foreach (JsonProperty p in e.EnumerateObject())
            {
                if (string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    value = p.Value;
                    break;
                }
            }
        }

        return value.ValueKind is not (JsonValueKind.Undefined or JsonValueKind.Null);
    }

    /// <summary>True when the property is present with a non-null value.</summary>
    public static bool Has(JsonElement e, string name) => TryProp(e, name, out _);

    /// <summary>
    /// The value as text: a string as is, a number or a boolean as written. The fallback stands in
    /// for a missing, null or empty value.
    /// </summary>
    public static string? Str(JsonElement e, string name, string? fallback = null)
    {
        string? s = TryProp(e, name, out JsonElement v) ? Text(v) : null;
        return string.IsNullOrEmpty(s) && fallback is not null ? fallback : s;
    }

    /// <summary>The first of the names with a non-empty value, or null.</summary>
    public static string? First(JsonElement e, params string[] names)
    {
        foreach (string name in names)
        {
            if (Str(e, name) is { Length: > 0 } s)
            {
                return s;
            }
        }

        return null;
    }

    /// <summary>A number, or a string holding one; 0 otherwise.</summary>
    public static decimal Dec(JsonElement e, string name)
    {
        if (!TryProp(e, name, out JsonElement v))
        {
            return 0m;
        }

        return v.ValueKind switch
        {
            JsonValueKind.Number => v.TryGetDecimal(out decimal d) ? d : (decimal)v.GetDouble(),
            JsonValueKind.String => decimal.TryParse(v.GetString(), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal d) ? d : 0m,
            _ => 0m,
        };
    }

    /// <summary>A whole number, or a string holding one; null otherwise.</summary>
    public static int? Int(JsonElement e, string name)
    {
        if (!TryProp(e, name, out JsonElement v))
        {
            return null;
        }

        return v.ValueKind switch
        {
            JsonValueKind.Number => v.TryGetInt32(out int i) ? i
                : v.TryGetDecimal(out decimal d) && d >= int.MinValue && d <= int.MaxValue ? (int)Math.Round(d) : null,
            JsonValueKind.String => int.TryParse(v.GetString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : null,
            _ => null,
        };
    }

    /// <summary>True for JSON true or the string "true"; false otherwise.</summary>
    public static bool Bool(JsonElement e, string name) =>
        TryProp(e, name, out JsonElement v)
        && (v.ValueKind == JsonValueKind.True
            || (v.ValueKind == JsonValueKind.String && bool.TryParse(v.GetString(), out bool b) && b));

    /// <summary>
    /// The calendar date of an ISO date or date-time string ("2025-04-01",
    /// "2025-04-01T00:00:00"); null when absent or unreadable.
    /// </summary>
    public static DateOnly? Date(JsonElement e, string name)
    {
        if (!TryProp(e, name, out JsonElement v) || v.ValueKind != JsonValueKind.String || v.GetString() is not { Length: >= 10 } s)
        {
            return null;
        }

        if (DateOnly.TryParseExact(s[..10], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateOnly d))
        {
            return d;
        }

        return DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTime dt)
            ? DateOnly.FromDateTime(dt)
            : null;
    }

    /// <summary>Any value as a detached element, in the wire's camelCase.</summary>
    public static JsonElement ToEl(object? value) =>
        value is JsonElement e ? e : JsonSerializer.SerializeToElement(value, Options);

    /// <summary>Each item as an element; an absent list gives an empty one.</summary>
    public static List<JsonElement> ToEls<T>(IEnumerable<T>? items) =>
        items is null ? [] : items.Select(i => ToEl(i)).ToList();

    /// <summary>
    /// Builds a typed request from a form's fields. Property names match in any case, numbers
    /// may come as strings and enums as names. A field whose value does not fit its property
    /// (for example an empty value for a number) is left at the request's default rather than
    /// failing the whole request.
    /// </summary>
    public static T To<T>(JsonObject fields)
    {
        try
        {
            return fields.Deserialize<T>(Options)!;
        }
        catch (Exception ex) when (ex is JsonException or NotSupportedException or InvalidOperationException or FormatException)
        {
            JsonObject kept = new();
            foreach ((string key, JsonNode? node) in fields)
            {
                JsonObject one = new() { [key] = node?.DeepClone() };
                try
                {
                    one.Deserialize<T>(Options);
                    kept[key] = node?.DeepClone();
                }
                catch (Exception inner) when (inner is JsonException or NotSupportedException or InvalidOperationException or FormatException)
                {
                    // This field cannot be read into the request; the request default stays.
                }
            }

            return kept.Deserialize<T>(Options)!;
        }
    }

    /// <summary>A typed single result as an element result, with its envelope kept.</summary>
    public static ApiResult<JsonElement> One<T>(ApiResult<T> r) =>
        new()
        {
            Success = r.Success,
            Message = r.Message,
            Errors = r.Errors,
            IsTransient = r.IsTransient,
            TraceId = r.TraceId,
            Data = r.Success && r.Data is not null ? ToEl(r.Data) : default,
        };

    /// <summary>
    /// A typed page as the list screens read it: its rows as elements and the server's paging.
    /// A missing result reads as a failed page.
    /// </summary>
    public static PageData<JsonElement> Page<T>(PagedResult<T>? r) =>
        r is null
            ? new PageData<JsonElement>([], "Could not load data.")
            : new PageData<JsonElement>
            {
                Items = ToEls(r.Data),
                TotalCount = r.TotalCount,
                Page = r.CurrentPage,
                TotalPages = r.TotalPages,
                Success = r.Success,
                Message = r.Message,
            };

    /// <summary>
    /// The text to show for a failed result: its message, else its first error, else the
    /// caller's fallback.
    /// </summary>
    public static string Error<T>(ApiResult<T> r, string fallback = "Something went wrong.") =>
        !string.IsNullOrWhiteSpace(r.Message) ? r.Message
        : r.Errors?.FirstOrDefault(x => !string.IsNullOrWhiteSpace(x)) ?? fallback;

    /// <inheritdoc cref="Error{T}(ApiResult{T}, string)"/>
    public static string Error(IApiEnvelope r, string fallback = "Something went wrong.") =>
        !string.IsNullOrWhiteSpace(r.Message) ? r.Message : fallback;

    static string? Text(JsonElement v) => v.ValueKind switch
    {
        JsonValueKind.String => v.GetString(),
        JsonValueKind.Number => v.GetRawText(),
        JsonValueKind.True => "true",
        JsonValueKind.False => "false",
        _ => null,
    };
}
