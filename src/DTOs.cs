/*
 * Plain data holders that DocumentService sends and receives as JSON, where each public field name
 * is the JSON key.
 */
using System;
using System.Collections.Generic;

namespace ExcelAddIn1
{
    public class ExportConfigDTO
    {
        public Guid uniqueId;
        public string name;
        public Guid ownerUniqueId;

        public ExportConfigDTO()
        {
        }
    }
    public class FilterDTO
    {
        public string uniqueId;
        public string name;
        public string dateTo;
        public string dateFrom;
        public string primaryName;
        public FilterDTO()
        {
        }
    }

    public class MinifiedControllableDTO
    {
        public Guid uniqueId;
        public string name;
        public DateTime creationDate;

        public MinifiedControllableDTO()
        {
        }
    }

    public class FileInfoDTO
    {
        public string fileName;
        /// <summary>
        /// Holds the file bytes as a Base64 string, filled in by DocumentService before upload.
        /// </summary>
        public string fileContent; 
        /// <summary>
        /// Both upload methods send this as an empty list.
        /// </summary>
        public List<string> tags; 
        public FileInfoDTO()
        {
        }
    }
}
