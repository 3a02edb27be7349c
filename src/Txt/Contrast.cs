/*
 * Separates a page's own content from the site template by comparing it with a second page.
 * GetText cleans both pages alike, splits them into lines, treats each main-page line also found
 * in the other page as template, and returns the unique block with the most visible text; GetTitle
 * strips the longer shared prefix or suffix from the two titles. The cleanup methods rewrite both
 * HTML fields in place, so GetText changes what later calls see.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Tellaria.Txt
{
    public class Contrast
    {
        private string main_html;
        private string contrast_html;
        private const string TITLE_REGULAR = @"<title>(?<title>[\s\S]*?)</title>";
        /// <summary>
        /// Number of shared lines in a row that closes a block of unique lines; defaults to 3.
        /// </summary>
        private int threshold;

        public Contrast(string main_html, string contrast_html, int threshold = 3)
        {
            this.main_html = main_html;
            this.contrast_html = contrast_html;
            this.threshold = threshold;
        }

        //字符串反转
        private string Reverse(string str)
        {
            char[] arr = str.ToCharArray();
            Array.Reverse(arr);
            return new string(arr);
        }

        public string GetTitle()
        {
            string title = string.Empty;
            Regex reg = new Regex(TITLE_REGULAR, RegexOptions.IgnoreCase);
            // Both pages need a literal <title> element without attributes, or an empty string is
            // returned.
            Match m = reg.Match(main_html);
            if (!m.Success)
            {
                return title;
            }

            Match mTwo = new Regex(TITLE_REGULAR, RegexOptions.IgnoreCase).Match(contrast_html);
            if (!mTwo.Success)
            {
                return title;
            }
            string mainTitle = m.Groups["title"].Value;
            string contrastTitle = mTwo.Groups["title"].Value;

            // The loops below stop at this length, so neither index runs past either title.
            string shorterTitle = mainTitle.Length > contrastTitle.Length ? contrastTitle : mainTitle;

            int starts = 0;//前缀相同的长度
            int endWiths = 0;//后缀相同的长度

            //利用for循环从前往后遍历，找到遇到的第一个不相等的位置——前缀相同的长度；

            for (int i = 0; i < shorterTitle.Length; i++)
            {
                char mainStart = mainTitle[i];
                char contrastStart = contrastTitle[i];
                if (mainStart == contrastStart)
                {
                    starts++;
                }
                else
                {
                    break;
                }
            }

            mainTitle = Reverse(mainTitle);
            contrastTitle = Reverse(contrastTitle);

            //利用for循环从后往前遍历，找到遇到的第一个不相等的位置——后缀相同的长度；
            for (int i = 0; i < shorterTitle.Length; i++)
            {
                char mainStart = mainTitle[i];
                char contrastStart = contrastTitle[i];
                if (mainStart == contrastStart)
                {
                    endWiths++;
                }
                else
                {
                    break;
                }
            }
            //如果前缀相同的长度大于后缀相同的长度
            if (starts > endWiths)
            {
                // mainTitle is still reversed here, so it is turned back before the prefix is cut.
                mainTitle = Reverse(mainTitle).Substring(starts);
            }
            else
            {
                mainTitle = mainTitle.Substring(endWiths);
                mainTitle = Reverse(mainTitle);
            }

            title = mainTitle;

            return title;
        }

        private void ClearJavascriptLabel()
        {
            string reg = @"<script([\s\S]*?)</script>";
            main_html = Regex.Replace(main_html, reg, "", RegexOptions.IgnoreCase);
            contrast_html = Regex.Replace(contrast_html, reg, "", RegexOptions.IgnoreCase);
        }

        private void ClearStyleLabel()
        {
            string reg = @"<style([\s\S]*?)</style>";
            main_html = Regex.Replace(main_html, reg, "", RegexOptions.IgnoreCase);
            contrast_html = Regex.Replace(contrast_html, reg, "", RegexOptions.IgnoreCase);
        }

        private void ClearMeta()
        {
            string reg = @"<meta([\s\S]*?)>";
            main_html = Regex.Replace(main_html, reg, "", RegexOptions.IgnoreCase);
            contrast_html = Regex.Replace(contrast_html, reg, "", RegexOptions.IgnoreCase);
        }

        private void ClearLinkLabel()
        {
            string reg = @"<link([\s\S]*?)>";
            main_html = Regex.Replace(main_html, reg, "", RegexOptions.IgnoreCase);
            contrast_html = Regex.Replace(contrast_html, reg, "", RegexOptions.IgnoreCase);
        }

        private void ClearCommentLabel()
        {
            string reg = @"<!--([\s\S]*?)-->";
            main_html = Regex.Replace(main_html, reg, "", RegexOptions.IgnoreCase);
            contrast_html = Regex.Replace(contrast_html, reg, "", RegexOptions.IgnoreCase);
        }

        private void ClearTitleAttibute()
        {
            string reg = @"title=[\s\S]+?(""|'|>)";
            main_html = Regex.Replace(main_html, reg, "", RegexOptions.IgnoreCase);
            contrast_html = Regex.Replace(contrast_html, reg, "", RegexOptions.IgnoreCase);
        }

        private void ClearAltAttibute()
        {
            string reg = @"alt=[\s\S]+?(""|'|>)";
            main_html = Regex.Replace(main_html, reg, "", RegexOptions.IgnoreCase);
            contrast_html = Regex.Replace(contrast_html, reg, "", RegexOptions.IgnoreCase);
        }

        private void ClearValueAttibute()
        {
            string reg = @"value=[\s\S]+?(""|'|>)";
            main_html = Regex.Replace(main_html, reg, "", RegexOptions.IgnoreCase);
            contrast_html = Regex.Replace(contrast_html, reg, "", RegexOptions.IgnoreCase);
        }

        private void ClearSelectLabel()
        {
            string reg = @"<select([\s\S]*?)</select>";
            main_html = Regex.Replace(main_html, reg, "", RegexOptions.IgnoreCase);
            contrast_html = Regex.Replace(contrast_html, reg, "", RegexOptions.IgnoreCase);
        }

        private void ReplaceRN()
        {
            main_html = main_html.Replace("\r\n", "\n");
            contrast_html = contrast_html.Replace("\r\n", "\n");
        }

        private void ClearALabel()
        {
            string rex = @"<a.*?>.*?</a>";
            main_html = Regex.Replace(main_html, rex, "", RegexOptions.IgnoreCase);
            contrast_html = Regex.Replace(contrast_html, rex, "", RegexOptions.IgnoreCase);
        }

        private void ClearH1Label()
        {
            string rex = @"<h1.*?>.*?</h1>";
            main_html = Regex.Replace(main_html, rex, "", RegexOptions.IgnoreCase);
            contrast_html = Regex.Replace(contrast_html, rex, "", RegexOptions.IgnoreCase);
        }

        private void ClearAllLabel()
        {
            string rex = @"<[\s\S]*?>";
            main_html = Regex.Replace(main_html, rex, "", RegexOptions.IgnoreCase);
            contrast_html = Regex.Replace(contrast_html, rex, "", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// A line counts as shared when its trimmed text equals some trimmed line of the other
        /// page, so a blank main line is shared whenever the other page has a blank line too.
        /// </summary>
        private bool FindIn(string find, string[] lines)
        {
            bool ok = false;
            foreach (string l in lines)
            {
                if (find.Trim() == l.Trim())
                {
                    ok = true;
                    break;
                }
            }
            return ok;
        }

        /// <summary>
        /// Orders by the share of characters in the range U+4E00 to U+9FA5, then by
        /// culture-sensitive string order; "中文ab" (0.5) sorts after "abcd" (0). An empty string
        /// gives 0/0, NaN, which float.CompareTo puts below every number.
        /// </summary>
        public int CompareDinosByChineseLength(string x, string y)
        {
            Regex reg = new Regex(@"[一-龥]");
            float rateX = (float)reg.Matches(x).Count / x.Length;
            float rateY = (float)reg.Matches(y).Count / y.Length;
            int result = rateX.CompareTo(rateY);
            if (result != 0)
            {
                return result;
            }
            else
            {
                return x.CompareTo(y);
            }
        }

        public string GetText()
        {
            string text = string.Empty;
            // text without links and tags, measured the same way as each new block.
            string text_pure = string.Empty;

            ClearJavascriptLabel();
            ClearStyleLabel();
            ClearMeta();
            ClearLinkLabel();
            ClearCommentLabel();
            ClearTitleAttibute();
            ClearAltAttibute();
            ClearValueAttibute();
            ClearSelectLabel();
            ReplaceRN();
            ClearH1Label();

            // Lines still carry their remaining tags, so matching across pages compares markup as
            // well as text.
            string[] main_lines = main_html.Split(new string[] { "\n" }, StringSplitOptions.None);
            string[] contrast_lines = contrast_html.Split(new string[] { "\n" }, StringSplitOptions.None);
            int total = main_lines.Length;
            int shared_run = 0;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < total; i++)
            {
                string main_line = main_lines[i];
                bool shared = FindIn(main_line, contrast_lines);
                // Shared lines never enter sb; fewer than threshold of them in a row interrupt a
                // block without ending it. With threshold 3, lines U1 U2 S1 U3 S2 S3 S4 close one
                // block "U1 U2 U3" at S4.
                if (shared)
                {
                    shared_run += 1;
                }
                if (shared_run >= threshold)
                {

                    string current_blk = sb.ToString();
                    if (string.Empty != current_blk)
                    {
                        // The block is measured without its links and tags but stored raw; spaces
                        // are ignored and a tie keeps the earlier block.
                        string current_pure = Regex.Replace(current_blk, @"<a.*?>.*?</a>", "", RegexOptions.IgnoreCase);
                        current_pure = Regex.Replace(current_pure, @"<[\s\S]*?>", "", RegexOptions.IgnoreCase);
                        if (current_pure.Replace(" ", "").Length > text_pure.Replace(" ", "").Length)
                        {
                            text = current_blk;
                            text_pure = current_pure;
                        }
                        sb.Clear();
                    }
                    // Reset even when sb was empty, so the next shared lines start a fresh count.
                    shared_run = 0;

                }
                if (!shared)
                {
                    shared_run = 0;
                    sb.AppendLine(main_line);
                }
            }
            // Empty when no block was closed by threshold shared lines; lines still in sb after
            // the loop are not considered.
            return text;
        }
    }


}
