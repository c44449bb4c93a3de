/*
 * Calls the documents service to list documents by primary name, to upload a file as a new
 * document or as a new version of an existing one, and to read the active Excel workbook's bytes.
 * Each request uses a fresh CustomHttpClient, blocks on .Result, and throws a generic exception on
 * a non-success status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;

namespace ExcelAddIn1
{
    public class DocumentService
    {


        public List<MinifiedControllableDTO> GetMyDocuments(string name)
        {
            using (var httpClient = new CustomHttpClient())
            {
                // The name is escaped, so characters such as '&' or '#' stay part of the value.
                var url = "/api/documents/?primaryName=" + Uri.EscapeDataString(name);

                // Blocking on .Result makes the call synchronous, and a network failure surfaces
                // wrapped in an AggregateException.
                HttpResponseMessage response = httpClient.GetAsync(url).Result;

                if (response.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<MinifiedControllableDTO[]>(response.Content.ReadAsStringAsync().Result).ToList();
                }

                throw new Exception("Algo ocurrió");
            }
        }
         
        public void uploadNewFile(string name, byte[] file)
        {

            using (var httpClient = new CustomHttpClient())
            {
                var url = "/api/documents/";


                FileInfoDTO fileInfo = new FileInfoDTO();
                fileInfo.fileName = name;
                // Base64 makes the JSON payload about four thirds the file size; for example, a
                // 3,000-byte workbook becomes 4,000 characters.
                fileInfo.fileContent = Convert.ToBase64String(file);
                fileInfo.tags = new List<string>();

                HttpResponseMessage response = httpClient.PostAsJsonAsync(url, fileInfo).Result;


                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception("Algo ocurrió");
                }
            }
        }

        public void uploadNewVersionFile(string name, byte[] file,Guid docUniqueId)
        {

            using (var httpClient = new CustomHttpClient())
            {
                // Guid.ToString gives the hyphenated 36-character form, so the path is
                // /api/documents/{guid}/version.
                var url = "/api/documents/" +docUniqueId.ToString() + "/version";


                FileInfoDTO fileInfo = new FileInfoDTO();
                fileInfo.fileName = name;
                fileInfo.fileContent = Convert.ToBase64String(file);
                fileInfo.tags = new List<string>();

                HttpResponseMessage response = httpClient.PostAsJsonAsync(url, fileInfo).Result;


                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception("Algo ocurrió");
                }
            }
        }

        public byte[] GetActiveWorkbook(Microsoft.Office.Interop.Excel.Application app)
        {

            // GetTempFileName creates an empty file; both it and the ".xlsx" copy are deleted
            // below.
            String tempFile = System.IO.Path.GetTempFileName();
            // SaveCopyAs writes a copy without changing the open workbook's name or saved state,
            // and the .xlsx suffix gives that copy its own path beside the empty temp file.
            String tempPath = tempFile+".xlsx";
            try
            {

                app.ActiveWorkbook.SaveCopyAs(tempPath);
                return System.IO.File.ReadAllBytes(tempPath);
            }
            finally
            {
                // The existence check covers a SaveCopyAs that failed before writing anything.
                if (System.IO.File.Exists(tempPath))
                    System.IO.File.Delete(tempPath);
                System.IO.File.Delete(tempFile);
            }


        }
    }
}
