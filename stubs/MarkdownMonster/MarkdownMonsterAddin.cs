// Stand-in for the host editor, which can't be had here: the add-in base class with the members
// that the add-in calls. The editor part holds one open document in memory.
using System;
using System.Collections.Generic;
using System.IO;

namespace MarkdownMonster.AddIns
{
    public class MarkdownMonsterAddin
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public List<AddInMenuItem> MenuItems { get; } = new List<AddInMenuItem>();

        private MarkdownDocument _document = new MarkdownDocument();

        public virtual void OnApplicationStart()
        {
        }

        public virtual void OnApplicationShutdown()
        {
        }

        /// <summary>
        /// Null leaves the editor's own parser in place.
        /// </summary>
        public virtual IMarkdownParser GetMarkdownParser()
        {
            return null;
        }

        public virtual bool OnCanExecute(object sender)
        {
            return true;
        }

        public string GetMarkdown()
        {
            return _document.CurrentText;
        }

        public MarkdownDocument GetMarkdownDocument()
        {
            return _document;
        }

        /// <summary>
        /// Inserts the text at the caret and leaves the caret after it.
        /// </summary>
        public void SetSelection(string text)
        {
            _document.CurrentText = _document.CurrentText.Insert(_document.Caret, text);
            _document.Caret += text.Length;
        }

        /// <summary>
        /// Reads the file into the current document, with the caret at the end of its text.
        /// </summary>
        public void OpenTab(string filename)
        {
            string text = File.ReadAllText(filename);
            _document = new MarkdownDocument { Filename = filename, CurrentText = text, Caret = text.Length };
        }

        public void CloseTab(string filename)
        {
            if (filename.Equals(_document.Filename, StringComparison.OrdinalIgnoreCase))
            {
                _document = new MarkdownDocument();
            }
        }
    }

    public class AddInMenuItem
    {
        public string Caption { get; set; }
        public FontAwesome.WPF.FontAwesomeIcon FontawesomeIcon { get; set; }
        public Func<object, bool> CanExecute { get; set; }
        public Action<object> Execute { get; set; }
        public Action<object> ExecuteConfiguration { get; set; }
    }
}
