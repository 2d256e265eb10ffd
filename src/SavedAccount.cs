/*
 * Serialized account record. With OptIn, only the marked fields are written, under short JSON
 * names, so changing a name breaks reading files that already exist.
 */
using Newtonsoft.Json;

namespace BackOfficeSDK
{
    [JsonObject(MemberSerialization.OptIn)]
    public class SavedAccount
    {
        [JsonProperty(PropertyName = "id")]
        public long id;

        [JsonProperty(PropertyName = "tk")]
        public string token;

        [JsonProperty(PropertyName = "on")]
        public bool isRegistered;
    }
}
