// Part of the stand-in for the POS back-end (which can't be had here): how replies are written.
// The client reads them with Newtonsoft into its Root... classes (keys matched ignoring case,
// lists named like DataSet tables), so property names are written exactly as declared.
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace PosServer.Wire
{
    /// <summary>A row of ERROR_TABLE, as the client's ERROR_TABLEModel reads it.</summary>
    public sealed class ErrorRow
    {
        public string ErrorCode { get; set; } = string.Empty;

        public string ErrorMessage { get; set; } = string.Empty;

        public bool Retry { get; set; }
    }

    public static class Replies
    {
        /// <summary>Names kept as declared, nulls written (the client expects the keys).</summary>
        public static readonly JsonSerializerOptions Output = new JsonSerializerOptions
        {
            PropertyNamingPolicy = null,
            DefaultIgnoreCondition = JsonIgnoreCondition.Never,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        };

        /// <summary>Used for seed.json: lenient about case, comments, numbers in strings.</summary>
        public static readonly JsonSerializerOptions Input = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            ReadCommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true,
            NumberHandling = JsonNumberHandling.AllowReadingFromString,
        };

        public static string Serialize(object value)
        {
            return JsonSerializer.Serialize(value, value.GetType(), Output);
        }

        public static List<ErrorRow> Errors(string code, string message, bool retry = false)
        {
            return new List<ErrorRow> { new ErrorRow { ErrorCode = code, ErrorMessage = message, Retry = retry } };
        }

        /// <summary>A reply that carries only an ERROR_TABLE.</summary>
        public static Dictionary<string, object?> Error(string code, string message, bool retry = false)
        {
            return new Dictionary<string, object?> { ["ERROR_TABLE"] = Errors(code, message, retry) };
        }
    }
}
