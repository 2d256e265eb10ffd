/*
 * A remembered email and its token; local storage keeps at most one entry per email.
 */
using Newtonsoft.Json;

namespace BackOfficeSDK
{
    [JsonObject(MemberSerialization.OptIn)]
    internal class SavedEmail
    {
        [JsonProperty(PropertyName = "email")]
        public string email;

        [JsonProperty(PropertyName = "tk")]
        public string token;
    }
}
