/*
 * Stores blog posts as markdown files under basePath\_posts, with each article's metadata in a
 * YAML front matter block. Writing builds that block by string formatting and escapes the title
 * and tags into HTML entities. Reading splits the text on "---", parses the second part with
 * YamlDotNet and turns the entities back into characters. The file name comes from the date and a
 * normalized title, so UpdateArticle moves the file when either changes and then swaps only the
 * front matter, keeping the body. FindAll parses every file in the folder, and FindById and NextId
 * build on it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using YamlDotNet.Core;
using YamlDotNet.Core.Events;
using YamlDotNet.Serialization;

namespace BestiaireAddin
{
    public static class ArticleService
    {
        private static Encoding _utf8NoBOM()
        {
            // Passing false leaves out the byte order mark, so written files begin directly with
            // the opening dashes.
            return new UTF8Encoding(false);
        }

        public static string CreateArticle(ArticleMetadata article, string basePath)
        {
            string articlePath = ArticleService.getArticlePath(article, basePath);
            string fm = ArticleService.getYmlFrontMatter(article);

            // WriteAllText overwrites any existing post with the same date and normalized title.
            File.WriteAllText(articlePath, fm, _utf8NoBOM());
            return articlePath;
        }

        public static string NormalizeTitle(string title)
        {
            string reservedChar = "#<>$+%!`&*'|{}\"?=:/\\@";
            // Lowercases, strips reserved characters, trims, turns spaces into dashes, folds the
            // listed accents to plain letters, then collapses runs of dashes. For example, "L'Été
            // à Paris!" becomes "lete-a-paris".
            return Regex.Replace(Regex.Replace(Regex.Replace(Regex.Replace(Regex.Replace(Regex.Replace(Regex.Replace(title.ToLower(), String.Format("[{0}]", reservedChar), "").Trim().Replace(" ", "-"),
                "[àâ]", "a"), "[éèê]", "e"), "[î]", "i"), "[ç]", "c"), "[ù]", "u"), "-+", "-");
        }

        private static string renderTags(List<String> tags)
        {
            StringBuilder tagsYML = new StringBuilder();
            foreach (string tag in tags)
            {
                // Tags are single-quoted, and convertHtmlEntity turns ' into &prime;, so a tag
                // cannot close its quotes early.
                tagsYML.AppendLine(String.Format("  - '{0}'", convertHtmlEntity(tag)));
            }
            // TrimEnd removes the newline after the last tag, because the front matter template
            // supplies its own line break.
            return tagsYML.ToString().TrimEnd();
        }

        public static ArticleMetadata BuildArticleMetadata(string content, string basePath)
        {
            // here we only parse article metadata from the YML Front Matter.
            string[] splittedContent = content.Split(new string[] { "---" }, StringSplitOptions.None);
            Dictionary<string, object> ymlFrontMatter;
            using (TextReader input = new StringReader(splittedContent[1]))
            {
                var deserializer = new Deserializer();
                var parser = new Parser(input);
                // Consumes the stream-start event before Deserialize reads the mapping.
                parser.Expect<StreamStart>();
                ymlFrontMatter = deserializer.Deserialize<Dictionary<string, object>>(parser);
            }
            int articleId = int.Parse(ymlFrontMatter["article_id"] as String);
            // The date value is split on dashes into year, month and day in that order, matching
            // the yyyy-MM-dd form written by getYmlFrontMatter.
            int[] articleDate = (ymlFrontMatter["date"] as string).Split(new char[] { '-' }).Select(d => int.Parse(d)).ToArray();
            // Rejoins the tags into the comma-separated form that the window edits.
            String articleTags = String.Join(", ", (ymlFrontMatter["tags"] as List<object>).Cast<String>().Select(t => convertToNormalChars(t)));
            // The suggested flow sequence, written as "[3,7]", comes back as a list of strings,
            // and each one is parsed to an int.
            List<int> suggestedArticlesId = (ymlFrontMatter["suggested"] as List<object>).Cast<string>().Select(aId => int.Parse(aId)).ToList();

            ArticleMetadata article = new ArticleMetadata() {
                Id = articleId,
                Title = convertToNormalChars(ymlFrontMatter["title"] as String),
                Date = new DateTime(articleDate[0], articleDate[1], articleDate[2]),
                Category = ArticleMetadata.GetCategoryById(ymlFrontMatter["custom-categories"] as String),
                Tags = articleTags,
                SuggestedArticlesIds = suggestedArticlesId
            };

            return article;
        }

        public static string UpdateArticle(ArticleMetadata article, string basePath, string oldFilePath)
        {
            string articlePath = ArticleService.getArticlePath(article, basePath);
            // A change of date or title gives a new path, so the old file is moved first;
            // File.Move throws if the target already exists.
            if (!articlePath.Equals(oldFilePath))
            {
                File.Move(oldFilePath, articlePath);
            }
            string ymlFrontMatter = ArticleService.getYmlFrontMatter(article);
            
            // A limit of 3 keeps any later "---" in the body inside part 2. Part 0 is the empty
            // text before the opening marker and part 1 is the old front matter, and both are
            // dropped.
            string[] splittedContent = File.ReadAllText(articlePath, _utf8NoBOM()).Split(new string[] { "---" }, 3, StringSplitOptions.None);
            StringBuilder newContent = new StringBuilder(ymlFrontMatter);
            newContent.Append(splittedContent[2]);

            File.WriteAllText(articlePath, newContent.ToString(), _utf8NoBOM());
            return articlePath;
        }

        private static string getYmlFrontMatter(ArticleMetadata article)
        {
            // Uses CRLF line endings and single-quotes the title and category. No line break
            // follows the closing "---", so the body appended by UpdateArticle keeps its own
            // leading newline.
            return String.Format("---\r\narticle_id: {0}\r\nlayout: post\r\ntitle: '{1}'\r\ndate: {2}\r\ncategories: article\r\ntags:\r\n{3}\r\ncustom-categories: '{4}'\r\n{5}\r\n---", article.Id, convertHtmlEntity(article.Title), article.Date.ToString("yyyy-MM-dd"),
            ArticleService.renderTags(article.SplittedTags), article.Category.Id,
            ArticleService.getSuggestedArticlesYML(article));
        }

        private static string getSuggestedArticlesYML(ArticleMetadata article)
        {
            // Ids are joined without spaces, giving [3,7], or [] when there are none.
            return String.Format("suggested: [{0}]",string.Join<int>(",",article.SuggestedArticlesIds));
        }

        public static string getArticlePath(ArticleMetadata article, string basePath)
        {
            // Builds a backslash-separated path of the form basePath\_posts\date-title.md.
            return String.Format("{0}\\_posts\\{1}-{2}.md", basePath, article.Date.ToString("yyyy-MM-dd"), ArticleService.NormalizeTitle(article.Title));
        }

        public static bool IsBestiaireArticle(string content)
        {
            // The first check needs content to start with "---" followed by more text on that
            // line. The others are plain substring searches anywhere in content, including the
            // body.
            bool hasDashes = Regex.Match(content, "^---.+").Success;
            bool hasId = Regex.Match(content, "article_id: ").Success;
            bool hasTitle = Regex.Match(content, "title: ").Success;
            bool hasDate = Regex.Match(content, "date: ").Success;
            bool hasTags = Regex.Match(content, "tags:").Success;
            bool hasCategory = Regex.Match(content, "custom-categories: ").Success;
            bool hasSuggested = Regex.Match(content, "suggested: ").Success;

            return hasDashes && hasId && hasTitle && hasDate && hasTags && hasCategory && hasSuggested;
        }

        private static string convertHtmlEntity(string content)
        {
            Dictionary<char, string> regexExpr = new Dictionary<char, string>()
            {
                {'&',"&amp;" },
                { '\'',"&prime;"},
                { '"',"&Prime;"},
                { ':',"&#58;"},
                { '<',"&lt;"},
                { '>',"&gt;"}
            };
            foreach (char expr in regexExpr.Keys)
            {
                // Each key is a single character that is not a regex metacharacter, so each
                // pattern matches only that literal character.
                content = Regex.Replace(content, expr.ToString(), regexExpr[expr]);
            }
            return content;
        }

        private static string convertToNormalChars(string content)
        {
            Dictionary<string, string> regexExpr = new Dictionary<string, string>()
            {
                { "&prime;","'"},
                { "&Prime;","\""},
                { "&#58;",":"},
                { "&lt;","<"},
                { "&gt;",">"},
                {"&amp;","&" }
            };
            foreach (string expr in regexExpr.Keys)
            {
                // Reverses convertHtmlEntity, turning each entity back into the character it
                // replaced.
                content = Regex.Replace(content, expr, regexExpr[expr]);
            }
            return content;
        }

        public static List<ArticleMetadata> FindAll(string basePath)
        {
            // Every file in _posts is parsed with no extension filter, and one file without valid
            // front matter makes the whole call throw.
            var filesToFind = Directory.GetFiles(string.Format("{0}\\_posts", basePath));
            List<ArticleMetadata> result = new List<ArticleMetadata>();

            foreach (string file in filesToFind)
            {
                result.Add(BuildArticleMetadata(File.ReadAllText(file), basePath));
            }
            return result;
        }

        public static ArticleMetadata FindById(int postId, string basePath)
        {
            // First throws when no article has the given id.
            return ArticleService.FindAll(basePath).Where(p => p.Id == postId).First();
        }

        public static int NextId(string basePath)
        {
            // Ids 3 and 7 give 8, and gaps are never reused. With no file in _posts, the first id
            // is 1.
            return ArticleService.FindAll(basePath).Select(p => p.Id).DefaultIfEmpty().Max() + 1;
        }
    }
}
