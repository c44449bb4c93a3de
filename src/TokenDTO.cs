/*
 * Holds an access-token response, with JsonProperty mapping the dot-prefixed ".issued" and
 * ".expires" JSON keys, which aren't valid C# names, onto issued and expires.
 */
using Newtonsoft.Json;

namespace ExcelAddIn1
{
    public class TokenDTO
    {
        public string access_token { get; set; }
        public string token_type { get; set; }
        public int expires_in { get; set; }
        public string userName { get; set; }
        [JsonProperty(".issued")]
        public string issued{ get; set; }
        [JsonProperty(".expires")]
        public string expires { get; set; }
        public TokenDTO()
        {

        }
    }
}
