/*
 * Dialog for creating or editing an article. It binds an ArticleMetadata as its DataContext and
 * lists every known article so the user can pick suggested ones. On Create or Update, it copies
 * the ids of the selected articles into the model, hands the model to the add-in and hides itself.
 * The one-argument constructor chains to the two-argument one with a fresh model, then swaps which
 * action button is shown and changes the title.
 */
using BestiaireAddin;
using MahApps.Metro.Controls;
using MarkdownMonster;
using MarkdownMonster.AddIns;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace BestiaireAddin
{
    /// <summary>
    /// Logique d'interaction pour ArticleMetadataWindow.xaml
    /// </summary>
    public partial class ArticleMetadataWindow : MetroWindow
    {
        private ArticleMetadata _model;
        private BestiaireAddin _bestiaireAddin;

        public ArticleMetadataWindow(BestiaireAddin addin, ArticleMetadata model)
        {
            this.InitializeComponent();
            this._bestiaireAddin = addin;
            this._model = model;

            this.DataContext = this._model;

            // Both culture settings belong to the current thread, so they stay in force for its
            // later work as well as for this window.
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture("fr-FR");
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.CreateSpecificCulture("fr-FR");
            this.CreateButton.Visibility = Visibility.Hidden;
            this.Title = "Modifier l'article courant";
            this.SuggestedListBox.ItemsSource = this._bestiaireAddin.GetAllArticles();
            // Pre-selects the listed articles whose ids the model already holds. Matching is by
            // Id, so the listed objects need not be the instances that supplied those ids.
            foreach (Object item in this.SuggestedListBox.Items)
            {
                ArticleMetadata article = item as ArticleMetadata;
                if (this._model.SuggestedArticlesIds.Contains(article.Id))
                {
                    this.SuggestedListBox.SelectedItems.Add(item);
                }
            }
        }

        public ArticleMetadataWindow(BestiaireAddin addin) : this(addin, new ArticleMetadata())
        {
            this.CreateButton.Visibility = Visibility.Visible;
            this.UpdateButton.Visibility = Visibility.Hidden;
            this.Title = "Ajouter un article au Bestiaire Illustré";
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Hides rather than closes, so the window object remains usable and nothing is passed
            // to the add-in.
            this.Hide();
        }

        private void CreateButton_Click(object sender, RoutedEventArgs e)
        {
            this.populateSuggestedArticles(_model);
            this._bestiaireAddin.CreateArticle(_model);
            this.Hide();
        }

        private void UpdateButton_Click(object sender, RoutedEventArgs e)
        {
            this.populateSuggestedArticles(_model);
            this._bestiaireAddin.UpdateArticle(_model);
            this.Hide();
        }

        private void populateSuggestedArticles(ArticleMetadata model)
        {
            // Replaces the model's list with the current selection, so deselected articles drop
            // out. It runs before Create or Update so the saved front matter matches the list box.
            model.SuggestedArticlesIds = this.SuggestedListBox.SelectedItems.Cast<ArticleMetadata>().Select(a => a.Id).ToList();
        }
    }
}
