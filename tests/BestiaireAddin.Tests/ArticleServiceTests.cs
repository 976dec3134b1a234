using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace BestiaireAddin.Tests
{
    public class ArticleServiceTests : CheckoutTest
    {
        private string PostsPath => BasePath + "\\_posts";

        /// <summary>
        /// The id also fills the day and file name, so it must be a single digit for 2019-01-0{id}
        /// to be a valid date.
        /// </summary>
        private void WritePost(int id, string title, string suggested)
        {
            Directory.CreateDirectory(PostsPath);
            File.WriteAllText(Path.Combine(PostsPath, $"2019-01-0{id}-post-{id}.md"),
                $"---\r\narticle_id: {id}\r\nlayout: post\r\ntitle: '{title}'\r\ndate: 2019-01-0{id}\r\ncategories: article\r\n" +
                $"tags:\r\n  - 'chat'\r\ncustom-categories: 'PenseesLyriques'\r\nsuggested: [{suggested}]\r\n---\r\nTexte {id}");
        }

        private ArticleMetadata NewArticle(string title)
        {
            return new ArticleMetadata(new List<int> { 3, 7 })
            {
                Title = title,
                Date = new DateTime(2019, 3, 7),
                Category = ArticleMetadata.Categories[1],
                Tags = "chat, chien"
            };
        }

        [Fact]
        public void NewArticleTakesTheNextIdAndIsReadBackWhole()
        {
            // Existing ids 3 and 7 must give NextId 8, one past the highest; the post count plus
            // one would be 3.
            WritePost(3, "Trois", "");
            WritePost(7, "Sept", "3");
            ArticleMetadata article = NewArticle("Chat & chien l'été");

            article.Id = ArticleService.NextId(BasePath);
            string path = ArticleService.CreateArticle(article, BasePath);

            Assert.Equal(8, article.Id);
            // The slug drops the ampersand and apostrophe and folds é, giving chat-chien-lete
            // after the date prefix.
            Assert.Equal(BasePath + "\\_posts\\2019-03-07-chat-chien-lete.md", path);
            string markdown = File.ReadAllText(path);
            Assert.True(ArticleService.IsBestiaireArticle(markdown));
            ArticleMetadata read = ArticleService.BuildArticleMetadata(markdown, BasePath);
            Assert.Equal(8, read.Id);
            Assert.Equal("Chat & chien l'été", read.Title);
            Assert.Equal(new DateTime(2019, 3, 7), read.Date);
            // Same, not Equal: the category read back must be the very instance held in
            // Categories.
            Assert.Same(ArticleMetadata.Categories[1], read.Category);
            Assert.Equal(new List<string> { "chat", "chien" }, read.SplittedTags);
            Assert.Equal(new List<int> { 3, 7 }, read.SuggestedArticlesIds);
        }

        [Fact]
        public void MarkdownWithoutFrontMatterIsNotAnArticle()
        {
            // Every key name is present but there is no --- block, so the key names alone must not
            // count.
            Assert.False(ArticleService.IsBestiaireArticle("# Chat\r\n\r\narticle_id: 3, title: date: tags: custom-categories: suggested: "));
        }

        [Fact]
        public void UpdatedTitleMovesTheFileAndKeepsTheBody()
        {
            ArticleMetadata article = NewArticle("Chat");
            article.Id = 8;
            string oldPath = ArticleService.CreateArticle(article, BasePath);
            // The appended body holds its own --- line; the update must stop at the front matter's
            // closing line and keep the rest.
            File.AppendAllText(oldPath, "\r\nPremier paragraphe\r\n---\r\nSuite");

            article.Title = "Chien";
            string newPath = ArticleService.UpdateArticle(article, BasePath, oldPath);

            Assert.Equal(BasePath + "\\_posts\\2019-03-07-chien.md", newPath);
            Assert.False(File.Exists(oldPath));
            string markdown = File.ReadAllText(newPath);
            Assert.Equal("Chien", ArticleService.BuildArticleMetadata(markdown, BasePath).Title);
            Assert.EndsWith("---\r\nPremier paragraphe\r\n---\r\nSuite", markdown);
            Assert.DoesNotContain("'Chat'", markdown);
        }

        [Fact]
        public void FindAllReadsEveryPost()
        {
            WritePost(3, "Trois", "");
            // The title is HTML-encoded and suggests 4, which has no post; both must still read
            // back.
            WritePost(7, "Sept &amp; huit", "3,4");

            List<ArticleMetadata> articles = ArticleService.FindAll(BasePath);
            // FindAll order is not asserted, so sort by id before comparing.
            articles.Sort((a, b) => a.Id.CompareTo(b.Id));

            Assert.Equal(new[] { 3, 7 }, articles.ConvertAll(a => a.Id));
            Assert.Equal(new[] { "Trois", "Sept & huit" }, articles.ConvertAll(a => a.Title));
            Assert.Empty(articles[0].SuggestedArticlesIds);
            Assert.Equal(new List<int> { 3, 4 }, articles[1].SuggestedArticlesIds);
        }

        [Fact]
        public void TitleSlugDropsReservedCharactersAndFoldsAccents()
        {
            // Outer spaces are trimmed, <, > and the apostrophe are dropped, repeated hyphens
            // collapse to one, and ç and à fold.
            Assert.Equal("lile-du-chateau-ete-ca-u", ArticleService.NormalizeTitle(" L'île <du> Château -- été çà ù "));
        }
    }
}
