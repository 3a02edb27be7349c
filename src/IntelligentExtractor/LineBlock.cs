/*
 * Extracts the main body and the headline from one HTML page using regular expressions. GetText
 * strips scripts, styles, meta, link, comments, some attributes and select boxes, snapshots the
 * lines, then strips the remaining tags, finds the first window of block_size lines dense enough
 * in text and the first later line followed by blank lines, and returns the snapshot lines between
 * them with their markup. GetTitle reads the title element and looks for the longest page line
 * that begins or ends it. Both methods rewrite the shared html field in place, so each call sees
 * what earlier calls left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Tellaria.IntelligentExtractor
{
    public class LineBlock
    {
        private string html;
        private const string TITLE_REGULAR = @"<title>(?<title>[\s\S]*?)</title>";
        /// <summary>
        /// Minimum count of non-whitespace characters a window of block_size lines needs before it
        /// can mark the start of the body.
        /// </summary>
        private int length_threshold;
        /// <summary>
        /// Number of consecutive lines joined into one window; the look-ahead checks twice as many.
        /// </summary>
        private int block_size;

        public LineBlock(string html, int length_threshold = 100, int block_size = 3)
        {
            this.html = html;
            this.length_threshold = length_threshold;
            this.block_size = block_size;
        }

        private void ClearJavascriptLabel()
        {
            string reg = @"<script([\s\S]*?)</script>";
            html = Regex.Replace(html, reg, "", RegexOptions.IgnoreCase);
        }

        private void ClearStyleLabel()
        {
            string reg = @"<style([\s\S]*?)</style>";
            html = Regex.Replace(html, reg, "", RegexOptions.IgnoreCase);
        }

        private void ClearMeta()
        {
            string reg = @"<meta([\s\S]*?)>";
            html = Regex.Replace(html, reg, "", RegexOptions.IgnoreCase);
        }

        private void ClearLinkLabel()
        {
            string reg = @"<link([\s\S]*?)>";
            html = Regex.Replace(html, reg, "", RegexOptions.IgnoreCase);
        }

        private void ClearCommentLabel()
        {
            string reg = @"<!--([\s\S]*?)-->";
            html = Regex.Replace(html, reg, "", RegexOptions.IgnoreCase);
        }


        /// <summary>
        /// Removes from title= up to the first quote, apostrophe or '&gt;' after at least one
        /// character, so title="a b" goes with its closing quote; the alt and value cleaners below
        /// work the same way.
        /// </summary>
        private void ClearTitleAttibute()
        {
            string reg = @"title=[\s\S]+?(""|'|>)";
            html = Regex.Replace(html, reg, "", RegexOptions.IgnoreCase);
        }

        private void ClearAltAttibute()
        {
            string reg = @"alt=[\s\S]+?(""|'|>)";
            html = Regex.Replace(html, reg, "", RegexOptions.IgnoreCase);
        }

        private void ClearValueAttibute()
        {
            string reg = @"value=[\s\S]+?(""|'|>)";
            html = Regex.Replace(html, reg, "", RegexOptions.IgnoreCase);
        }

        private void ClearSelectLabel()
        {
            string reg = @"<select([\s\S]*?)</select>";
            html = Regex.Replace(html, reg, "", RegexOptions.IgnoreCase);
        }

        private void ReplaceRN()
        {
            html = html.Replace("\r\n", "\n");
        }

        private void ClearALabel()
        {
            string rex = @"<a.*?>.*?</a>";
            html = Regex.Replace(html, rex, "", RegexOptions.IgnoreCase);

        }

        private void ClearH1Label()
        {
            string rex = @"<h1.*?>.*?</h1>";
            html = Regex.Replace(html, rex, "", RegexOptions.IgnoreCase);

        }

        private void ClearTitleLabel()
        {
            string rex = @"<title.*?>.*?</title>";
            html = Regex.Replace(html, rex, "", RegexOptions.IgnoreCase);

        }


        /// <summary>
        /// Keeps the newlines inside a tag, so the lines still match the snapshot in GetText.
        /// </summary>
        private void ClearAllLabel()
        {
            string rex = @"<[\s\S]*?>";
            html = Regex.Replace(html, rex, m => new string('\n', m.Value.Count(c => c == '\n')), RegexOptions.IgnoreCase);
        }

        private void ReplaceHtmlEntity()
        {
            html = Regex.Replace(html, @"&.*?;", " ", RegexOptions.IgnoreCase);
        }

        private void ClearSomeWords()
        {
            // Removes two fixed phrases and both the full-width and the ASCII colon.
            html = html.Replace("上一篇", "").Replace("下一篇", "").Replace("：", "").Replace(":", "");
        }

        public string GetText()
        {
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

            // Every step from here to the second split must keep the number of '\n' characters,
            // since start and end found in lines index before_lines; the h1, a, title and entity
            // patterns cannot cross a newline because '.' skips it, and ClearAllLabel keeps them.
            string[] before_lines = html.Split(new string[] { "\n" }, StringSplitOptions.None);

            ClearH1Label();
            ClearALabel();
            ClearTitleLabel();
            ClearAllLabel();
            ReplaceHtmlEntity();
            ClearSomeWords();

            //行块分布算法开始

            int start = 0, end = 0;
            string[] lines = html.Split(new string[] { "\n" }, StringSplitOptions.None);
            int len = lines.Length;
            StringBuilder current_block = new StringBuilder();
            string block_text;
            // Stops three lines before the end, and earlier for a larger block_size, so lines[i + j]
            // stays in range.
            for (int i = 0; i < len - 3 && i + block_size <= len; i++)
            {
                current_block.Clear();
                for (int j = 0; j < block_size; j++)
                {
                    // Whitespace is dropped before measuring, so indentation and blank lines add
                    // nothing; with the defaults a window counts when lines i to i+2 together hold
                    // 100 or more visible characters.
                    current_block.Append(Regex.Replace(lines[i + j], @"\s*", ""));
                }
                block_text = current_block.ToString();
                if (0 == start)
                {
                    if (block_text.Length >= length_threshold)
                    {
                        //找到文本起始位置
                        current_block.Clear();
                        for (int j = i + 1; j < block_size * 2 + i + 1 && j < len - 3; j++)
                        {
                            current_block.Append(lines[j]);
                        }
                        block_text = current_block.ToString();
                        // Passes unless the next 2 * block_size raw lines join to exactly one
                        // non-whitespace character; an empty or blank look-ahead also passes.
                        if (block_text.Length > 1 || string.Empty == Regex.Replace(block_text, @"\s*", ""))
                            start = i;
                    }
                }
                else
                {
                    if (0 == end)
                    {
                        current_block.Clear();
                        for (int j = i + 1; j < block_size * 2 + i + 1 && j < len - 3; j++)
                        {
                            current_block.Append(lines[j]);
                        }
                        block_text = current_block.ToString();
                        // end is the first line after start whose look-ahead is empty or blank;
                        // the look-ahead stops short of the last three lines, so near the end it
                        // is empty and end is set there, while an end still 0 makes GetText return
                        // an empty string.
                        if (block_text.Length < 1 || string.Empty == Regex.Replace(block_text, @"\s*", ""))
                            end = i;
                    }
                }
            }
            current_block.Clear();

            if (0 != start && 0 != end)
            {
                // Copies before_lines, which still carry their tags, from start through end
                // inclusive.
                for (int i = start; i <= end; i++)
                {
                    current_block.AppendLine(before_lines[i]);
                }
            }
            return current_block.ToString();
        }

        public string GetTitle()
        {
            string title = string.Empty;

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

            // Saved after the first cleanup, so restoring it at the end undoes the title and tag
            // removal below but keeps scripts, styles and the rest stripped.
            string html_temp = html;

            Regex reg = new Regex(TITLE_REGULAR, RegexOptions.IgnoreCase);
            Match m = reg.Match(html);
            if (!m.Success)
            {
                return title;
            }
            title = m.Groups["title"].Value.Trim();
            ClearTitleLabel();
            // Each tag on a line becomes a newline, so text between tags lands on its own line; a
            // tag spanning several lines stays as text.
            html = Regex.Replace(html, @"<.*?>", "\n");
            string target = title;
            string[] lines = html.Split(new string[] { "\n" }, StringSplitOptions.None);
            List<string> candi = new List<string>();
            foreach (string l in lines)
            {
                string tl = l.Trim();
                if (tl.Length < 1)
                {
                    continue;
                }
                // Keeps trimmed lines that begin or end the title; for the title "Foo bar - Site"
                // a heading line "Foo bar" qualifies.
                if (title.StartsWith(tl) || title.EndsWith(tl))
                {
                    candi.Add(tl);
                }
            }
            title = string.Empty;
            foreach (string can in candi)
            {
                if (can == target) continue;
                // Takes the longest candidate other than the whole title; the strict > keeps the
                // first of equal lengths.
                if (can.Length > title.Length) title = can;
            }
            
            if (title == string.Empty)
            {
                // With no candidate the title is cut at its first '|', then '-', then '_':
                // "A-B_C|D" becomes "A-B_C", then "A"; the result is not trimmed.
                if (target.IndexOf("|") > -1) target = target.Substring(0, target.IndexOf("|"));
                if (target.IndexOf("-") > -1) target = target.Substring(0, target.IndexOf("-"));
                if (target.IndexOf("_") > -1) target = target.Substring(0, target.IndexOf("_"));
                title = target;
            }
            html = html_temp;
            return title;
        }
    }

}
