/*
 * Maps the "error" string of a JSON error body to a property.
 */
using System.Text.Json.Serialization;

namespace Электронная_Фармация.Classes
{
    public class ErrorResponse
    {
        [JsonPropertyName("error")]
        public string Error { get; set; }
    }
}
