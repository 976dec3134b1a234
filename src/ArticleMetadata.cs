/*
 * Holds one article's metadata as it is written to and read from its YAML front matter, along with
 * the fixed list of categories an article can use. Identity rests on Id alone, so two instances
 * with the same Id are equal and hash alike even if their titles or tags differ.
 */
using BestiaireAddin;
using MahApps.Metro.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace BestiaireAddin
{
    public class ArticleMetadata
    {
        public int Id { get; set; }
        public String Title { get; set; }
        public DateTime Date { get; set; }
        public Category Category { get; set; }
        public List<String> SplittedTags
        {
            get
            {
                // Splits the comma-separated Tags text and trims each piece, so "a, b" gives
                // ["a","b"]; an empty Tags gives a list holding one empty string.
                return this.Tags.Split(',').Select(t => t.Trim()).ToList();
            }
        }
        public string Tags { get; set; }= string.Empty;
        public static List<Category> Categories { get; set; } = new List<Category>() {
            new Category("PenseesLyriques","Pensées Lyriques"),
            new Category("IllustrationsIllustres","Illustrations Illustres"),
            new Category("LesSousFiffresDeLArtiste","Les Sous Fiffres de l'artiste")
        };
        public List<int> SuggestedArticlesIds { get; set; } = new List<int>();

        public ArticleMetadata() {
            this.Date = DateTime.Now;
            // A new article is dated now and placed in the first category of the list.
            this.Category = ArticleMetadata.Categories.First();
        }

        public ArticleMetadata(List<int> suggestedArticlesIds):this()
        {
            this.SuggestedArticlesIds = suggestedArticlesIds;
        }

        public override bool Equals(object obj)
        {
            return obj is ArticleMetadata && (obj as ArticleMetadata).Id == Id;
        }

        public override int GetHashCode()
        {
            return Id;
        }

        public static Category GetCategoryById(String categoryId)
        {
            // First throws when no category has the given id.
            return ArticleMetadata.Categories.Where(c => c.Id.Equals(categoryId)).First();
        }
    }
}
