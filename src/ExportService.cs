/*
 * Fetches export definitions and export data from an HTTP API as JSON, blocking on each
 * asynchronous call until it completes. GetExports returns the list of export configurations.
 * GetData builds a request URL from an export id and an optional filter, then reads the rows into
 * a DataTable through TypeInferringDataTableConverter. Both methods throw a generic Exception on
 * any non-success status code.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System;

namespace ExcelAddIn1
{
    public class ExportService
    {
        public List<ExportConfigDTO> GetExports()
        {
            using (var client = new CustomHttpClient())
            {
                var response = client.GetAsync("/api/export").Result;
                if (response.IsSuccessStatusCode)
                {
                    var json = response.Content.ReadAsStringAsync().Result;
                    return JsonConvert.DeserializeObject<ExportConfigDTO[]>(json).ToList();
                }
                else
                {
                    throw new Exception("Algo ocurrió");
                }
            }
        }

        /// <summary>
        /// Returns the rows of one export, with column types taken from the JSON values rather than
        /// from a schema.
        /// </summary>
        public DataTable GetData(System.Guid exportId, FilterDTO filter)
        {

            using (var client = new CustomHttpClient())
            {
               // Allows a single data request up to five minutes before it times out.
               client.Timeout = TimeSpan.FromMinutes(5);
            var apiurl = "/api/export/" + exportId.ToString();

            // The filter segment is added only when the filter has a non-empty uniqueId, so a
            // filter without one still contributes its dates.
            if (filter != null && !string.IsNullOrEmpty(filter.uniqueId))
                apiurl = apiurl + "/filter/" + filter.uniqueId;
            
                // For exportId G, uniqueId "u", dateTo "b" and dateFrom "a", the finished URL is
                // "/api/export/G/filter/u/data?&dateTo=b&dateFrom=a".
                apiurl = apiurl + "/data?";
                if (filter != null)
                {
                    if (!string.IsNullOrEmpty(filter.dateTo))
                        apiurl = apiurl + "&dateTo=" + filter.dateTo;

                    // dateFrom is appended whenever a filter is given, even if it is null or
                    // empty, while dateTo is skipped when it is empty.
                    apiurl = apiurl + "&dateFrom=" + filter.dateFrom;
                }
                
                var response = client.GetAsync(apiurl).Result;
                if (response.IsSuccessStatusCode)
                {
                    JsonSerializerSettings settings = new JsonSerializerSettings { Converters = new TypeInferringDataTableConverter[] { new TypeInferringDataTableConverter() } };
                    var json = response.Content.ReadAsStringAsync().Result;
                    return JsonConvert.DeserializeObject<DataTable>(json, settings);
                }
                else
                {
                    throw new Exception("Algo ocurrió");
                }
            }
        }
    }
}
