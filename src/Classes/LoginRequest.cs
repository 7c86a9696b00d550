/*
 * Carries the username and password under lowercase JSON keys for login.
 */
using System.Text.Json.Serialization;

namespace Электронная_Фармация.Classes
{
    public class LoginRequest
    {
        [JsonPropertyName("username")]
        public string Username { get; set; }

        [JsonPropertyName("password")]
        public string Password { get; set; }
    }
}
