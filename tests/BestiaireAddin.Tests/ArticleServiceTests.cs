using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace BestiaireAddin.Tests
{
    public class ArticleServiceTests : CheckoutTest
    {
        private string PostsPath => BasePath + "\\_posts";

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
            WritePost(3, "Trois", "");
            WritePost(7, "Sept", "3");
            ArticleMetadata article = NewArticle("Chat & chien l'été");

            article.Id = ArticleService.NextId(BasePath);
            string path = ArticleService.CreateArticle(article, BasePath);

            Assert.Equal(8, article.Id);
            Assert.Equal(BasePath + "\\_posts\\2019-03-07-chat-chien-lete.md", path);
            string markdown = File.ReadAllText(path);
            Assert.True(ArticleService.IsBestiaireArticle(markdown));
            ArticleMetadata read = ArticleService.BuildArticleMetadata(markdown, BasePath);
            Assert.Equal(8, read.Id);
            Assert.Equal("Chat & chien l'été", read.Title);
            Assert.Equal(new DateTime(2019, 3, 7), read.Date);
            Assert.Same(ArticleMetadata.Categories[1], read.Category);
            Assert.Equal(new List<string> { "chat", "chien" }, read.SplittedTags);
            Assert.Equal(new List<int> { 3, 7 }, read.SuggestedArticlesIds);
        }
    }
}
