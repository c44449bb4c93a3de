/*
 * Fetches the list of filters from the server's /api/Filter endpoint through a CustomHttpClient,
 * blocking on the async calls, and turns the JSON array in the response into a list of FilterDTO.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace ExcelAddIn1
{
    public class FilterService
    {
        public List<FilterDTO> GetFilters()
        {
            FilterDTO[] result;
            using (CustomHttpClient customHttpClient = new CustomHttpClient())
            {
                HttpResponseMessage httpResponseMessage = customHttpClient.GetAsync("/api/Filter").Result;
                if (httpResponseMessage.IsSuccessStatusCode)
                {
                    result = JsonConvert.DeserializeObject<FilterDTO[]>(httpResponseMessage.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    // Any non-success status ends here; the ribbon's data button catches and
                    // ignores this exception.
                    throw new Exception("Algo ocurrió");
                }
            }
            return result.ToList();
        }
    }
}
