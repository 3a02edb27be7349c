/*
 * Finds a page's pagination from its HTML. Extract walks every anchor with an href, keeps links
 * under the current page's directory, records those whose text is a positive number as number and
 * URL pairs, and, when get_regex is set, builds a regex with a pn group for the page number from
 * the current URL and the first previous or next page link, or failing that from the first two
 * numbered links. GetRegex picks between a prefix-based pattern and one built around the positions
 * where two URLs differ.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using HtmlAgilityPack;

namespace Tellaria.IntelligentExtractor
{
    public static class PaginationExtract
    {
        /// <summary>
        /// Returns the first differing index counted from the left and from the right (0 meaning
        /// the last character), or -1 where none differs; "a/list_3.html" and "a/list_4.html" give
        /// {7, 5}.
        /// </summary>
        private static int[] DifferencePosition(string s1, string s2)
        {
            int[] d = new int[2] { -1, -1 };
            char[] c1 = s1.ToCharArray();
            char[] c2 = s2.ToCharArray();
            int len = c1.Length;
            //从左开始搜索
            for (int i = 0; i < len; i++)
            {
                if (c1[i] != c2[i])
                {
                    d[0] = i;
                    break;
                }
            }
            //从右开始搜索
            Array.Reverse(c1);
            Array.Reverse(c2);
            for (int i = 0; i < len; i++)
            {
                if (c1[i] != c2[i])
                {
                    d[1] = i;
                    break;
                }
            }
            return d;
        }

        /// <summary>
        /// Widens the difference to the whole digit run around it and puts (?&lt;pn&gt;\d+) there:
        /// with {7, 5} on "a/list_3.html", startIndex stops at '_' (6) and endIndex at '.' (8),
        /// giving "a/list_(?&lt;pn&gt;\d+).html". The result is unescaped, and empty when
        /// startIndex passes endIndex.
        /// </summary>
        private static string GetRegexByPos(string url, int left_p, int right_p)
        {
            string reg = string.Empty;
            Regex num_reg = new Regex(@"^\d+$");
            int len = url.Length;
            int startIndex = 0;
            int endIndex = len;
            // The loop stops before index 0, so a digit run reaching the first character leaves
            // startIndex at 0.
            for (int i = left_p - 1; i > 0; i--)
            {
                char c = url[i];
                if (!num_reg.IsMatch(c.ToString()))
                {
                    startIndex = i;
                    break;
                }
            }
            // right_p counts from the end, so len - right_p is the first index after the
            // difference, read from the right; digits running to the end leave endIndex at len.
            for (int i = len - right_p; i < len; i++)
            {
                char c = url[i];
                if (!num_reg.IsMatch(c.ToString()))
                {
                    endIndex = i;
                    break;
                }
            }
            if (startIndex <= endIndex)
            {
                reg = url.Substring(0, startIndex + 1) + @"(?<pn>\d+)" + url.Substring(endIndex);
            }
            return reg;
        }

        private static string GetRegexByStartsWith(string prefix, string middle, string suffix)
        {
            // Every digit run in middle becomes a pn group: prefix "p", middle "_2" and suffix
            // ".html" give "p_(?<pn>\d+).html".
            return prefix + Regex.Replace(middle, @"\d+", @"(?<pn>\d+)") + suffix;
        }

        /// <summary>
        /// Both URLs need a '.', or Substring with -1 throws. The suffix is taken from url1 alone.
        /// Where one whole URL extends the other, the extension already holds the rest, so no
        /// suffix is added.
        /// </summary>
        private static string GetRegex(string url1, string url2)
        {
            string reg = string.Empty;
            string stem1 = url1.Substring(0, url1.LastIndexOf("."));
            string stem2 = url2.Substring(0, url2.LastIndexOf("."));
            string suffix = url1.Substring(url1.LastIndexOf("."));
            if (url1.StartsWith(url2))
            {
                reg = GetRegexByStartsWith(url2, url1.Replace(url2, ""), string.Empty);
            }
            else if (url2.StartsWith(url1))
            {
                reg = GetRegexByStartsWith(url1, url2.Replace(url1, ""), string.Empty);
            }
            // Covers a first page with no number, such as "x.html" next to "x_2.html". Equal stems
            // differ only after their last '.', which the general extraction below handles.
            else if (stem1 != stem2 && stem1.StartsWith(stem2))
            {
                reg = GetRegexByStartsWith(stem2, stem1.Replace(stem2, ""), suffix);
            }
            else if (stem1 != stem2 && stem2.StartsWith(stem1))
            {
                // For "x.html" and "x_2.html", stem "x" starts stem "x_2", so the middle "_2"
                // gives "x_(?<pn>\d+).html".
                reg = GetRegexByStartsWith(stem1, stem2.Replace(stem1, ""), suffix);
            }
            //常规提取
            else
            {
                int[] pos = DifferencePosition(url1, url2);
                reg = GetRegexByPos(url1, pos[0], pos[1]);
            }
            return reg;
        }

        /// <param name="get_regex">是否提取正则</param>
        public static PaginationInfo Extract(Uri current_uri, string html, bool get_regex = true)
        {
            PaginationInfo result = null;
            // Found afresh on each call, so one site's regex never stands for another's.
            string pn_regex = string.Empty;
            Regex regxPreNext = new Regex("(上一页|上页|前一页|下一页|下页|后一页)");
            //处理a.innerText数字的情况
            Regex regxNum = new Regex(@"^\d+$");
            //得到当前页的目录
            string cur = current_uri.ToString();
            string str_base = cur.Substring(0, cur.LastIndexOf("/"));
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(html);
            // SelectNodes returns null rather than an empty collection when nothing matches, hence
            // the check below.
            HtmlNodeCollection anchors = doc.DocumentNode.SelectNodes(@"//a[@href]");
            List<KeyValuePair<int, string>> pagination_urls = new List<KeyValuePair<int, string>>();
            if (null != anchors)
            {
                foreach (HtmlNode item in anchors)
                {
                    string href = item.Attributes["href"].Value;
                    //清除HTML标记场景:&nbsp;
                    string text = item.InnerText.Trim();
                    // Together these steps turn "[3]" into "3" and "&nbsp;2" into "2", and drop
                    // dots, so numbered links are recognized.
                    text = Regex.Replace(text, "&.*?;", "");
                    text = Regex.Replace(text, @"(\[|\])", "");
                    text = text.Replace(".", "").Trim();
                    Uri uri = null;
                    string url = string.Empty;
                    if (href.StartsWith("http://") || href.StartsWith("https://"))
                    {
                        if (!Uri.TryCreate(href, UriKind.Absolute, out uri))
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (!Uri.TryCreate(current_uri, href, out uri))
                        {
                            continue;
                        }
                    }
                    url = uri.ToString();
                    if (!url.StartsWith(str_base))
                    {
                        continue;
                    }
                    else
                    {
                        //去除首页
                        if (url == current_uri.Scheme + "://" + current_uri.Host + "/")
                        {
                            continue;
                        }
                        //过滤js和非法的url
                        if (url.StartsWith("javascript"))
                        {
                            continue;
                        }
                        //过滤站内链接
                        if (url.IndexOf("#") > -1)
                        {
                            continue;
                        }
                        //处理a.innerText数字的情况
                        if (regxNum.IsMatch(text))
                        {
                            int n = -1;
                            // TryParse rejects digit strings too large for int, and page 0 is
                            // dropped below.
                            if (!int.TryParse(text, out n))
                            {
                                continue;
                            }
                            if (n < 1)
                            {
                                continue;
                            }
                            KeyValuePair<int, string> kv = new KeyValuePair<int, string>(n, url);
                            // KeyValuePair equality compares both number and URL, so a repeated
                            // link is stored once while the same number with another URL is kept
                            // twice.
                            if (!pagination_urls.Contains(kv))
                                pagination_urls.Add(kv);
                        }
                        if (get_regex)
                        {
                            // Only the first usable previous or next link sets the regex; if
                            // GetRegex returns an empty string, a later link gets another try.
                            if (string.Empty == pn_regex)
                            {
                                Match ma = regxPreNext.Match(text);
                                if (ma.Success)
                                {
                                    // A link to the current page gives no second URL to compare.
                                    if (cur == url)
                                    {
                                        continue;
                                    }
                                    pn_regex = GetRegex(cur, url);
                                }
                            }
                        }
                    }
                }
            }
            if (get_regex)
            {
                if (string.Empty == pn_regex && pagination_urls.Count > 0)
                {
                    // Read before the sort below, so these are the first numbered links in
                    // document order; with a single link the current URL serves as the second.
                    string page1 = pagination_urls[0].Value;
                    string page2 = pagination_urls.Count > 1 ? pagination_urls[1].Value : cur;
                    pn_regex = GetRegex(page1, page2);
                }
            }
            // OrderBy is stable, so links sharing a number keep document order.
            pagination_urls = pagination_urls.OrderBy(kv => kv.Key).ToList();
            // Without get_regex no regex is sought, so the numbered links alone make a result.
            if (string.Empty != pn_regex || (!get_regex && pagination_urls.Count > 0))
            {
                result = new PaginationInfo();
                // Escapes '.', '/' and '?', then undoes the escape inside the group:
                // "a/list_(?<pn>\d+).html" becomes "a\/list_(?<pn>\d+)\.html".
                result.PaginationRegex = get_regex ? pn_regex.Replace(".", @"\.").Replace("/", @"\/").Replace("?", @"\?").Replace("\\?<pn>", "?<pn>") : "";
                result.UrlList = pagination_urls;
            }
            // Null when get_regex is set and no regex came out, or when it is not set and no
            // numbered link was found.
            return result;
        }
    }
}
