using System.Collections.Generic;
using Newtonsoft.Json;

namespace BackOfficeSDK
{
    /// <summary>
    /// A struct, so the storage's field starts usable before any data is read or migrated.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    internal struct DorberoIdLocalData
    {
        [JsonProperty(PropertyName = "acc")]
        public SavedAccount account;

        [JsonProperty(PropertyName = "emails")]
        public List<SavedEmail> savedEmails;

        [JsonProperty(PropertyName = "code")]
        public SavedCodeRequest codeRequest;
    }
}
