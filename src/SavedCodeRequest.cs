/*
 * Pending email-code request kept in local storage, serialized with OptIn under the JSON names
 * listed.
 */
using Newtonsoft.Json;

namespace BackOfficeSDK
{
    [JsonObject(MemberSerialization.OptIn)]
    internal class SavedCodeRequest
    {
        [JsonProperty(PropertyName = "req")]
        public string requestId;

        [JsonProperty(PropertyName = "email")]
        public string email;

        /// <summary>
        /// Ignore leaves "ltk" out of the JSON when linkToken is null.
        /// </summary>
        [JsonProperty(PropertyName = "ltk", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string linkToken;
    }
}
