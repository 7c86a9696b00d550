/*
 * Holds the token read from a login response's "token" field.
 */
using System.Text.Json.Serialization;

namespace Электронная_Фармация.Classes
{
    public class LoginResponse
    {
        [JsonPropertyName("token")]
        public string Token { get; set; }
    }
}
