/*
 * Holds Extract's result: the escaped page regex and numbered links sorted by number.
 */
using System.Collections.Generic;

namespace Tellaria.IntelligentExtractor
{
    public class PaginationInfo
    {
        public string PaginationRegex { get; set; }
        public List<KeyValuePair<int, string>> UrlList { get; set; }
    }
}
