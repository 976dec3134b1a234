/*
 * Extends Markdown Monster with commands for a Jekyll site kept under the user profile. Its menu
 * items open windows, and those windows call back into the public methods here to create or update
 * articles, insert HTML snippets at the editor selection, or drive the site's tools. The preview
 * path starts jekyll.bat serve and reads its output asynchronously; on the "Server running" line
 * it marks the preview window ready and opens the browser once. The deploy path runs a Ruby script
 * whose "STEP n" lines move a progress bar. Shutdown settles the deploy, stops the preview tree
 * and closes the tracked windows.
 */
using FontAwesome.WPF;
using MahApps.Metro.Controls;
using MarkdownMonster;
using MarkdownMonster.AddIns;
using Serilog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace BestiaireAddin
{
    /// <summary>
    /// Markdown Monster add-in that registers the bestiary menu items and owns two child processes:
    /// the local Jekyll preview server and the Ruby deploy script. Each runs at most once at a
    /// time. A non-null deploy field means the script is treated as running; a preview process
    /// that has exited by itself is started again on the next launch.
    /// </summary>
    public class BestiaireAddin : MarkdownMonsterAddin
    {
        /// <summary>
        /// Number of the last STEP line the deploy script prints; the progress window treats
        /// reaching it as completion and closes itself.
        /// </summary>
        private static readonly int FINAL_STEP = 6;
        /// <summary>
        /// Root of the Jekyll site. The serve arguments, the deploy script path, the assets folder
        /// for images and sounds, the article service calls and the parser's site.url substitution
        /// are built from it.
        /// </summary>
        public string BestiairePath { get; set; } = $"{Environment.GetFolderPath(Environment.SpecialFolder.UserProfile)}\\bestiaire_reborn";
        /// <summary>
        /// Opened by StartBrowserForPreview. It is not passed to Jekyll, so it only reaches the
        /// preview if the server actually listens at this address.
        /// </summary>
        public string BestiairePreviewUrl { get; set; } = "http://localhost:4000";
        /// <summary>
        /// Windows closed at shutdown. Only the article, preview and deploy windows are added here,
        /// and entries are not removed when a window closes.
        /// </summary>
        private List<MetroWindow> _openedWindows = new List<MetroWindow>();
        /// <summary>
        /// The current or last Jekyll server process; null before the first launch and after
        /// StopPreview.
        /// </summary>
        private Process _previewProcess = null;
        /// <summary>
        /// Non-null while a deployment is treated as in progress. Deploy sets it; the waiting task
        /// or CancelDeployment clears it.
        /// </summary>
        private Process _deployProcess = null;
        /// <summary>
        /// Collects stderr lines from the preview server until Jekyll's closing error line arrives;
        /// it is then shown as one message and emptied.
        /// </summary>
        private StringBuilder _errorBuffer = new StringBuilder();
        /// <summary>
        /// Preview log with a Debug minimum, so each stdout line of the server is written; stderr
        /// lines go here at Error level.
        /// </summary>
        private ILogger _previewLogger = new LoggerConfiguration()
           .MinimumLevel.Debug()
           .WriteTo.File($"{Environment.GetFolderPath(Environment.SpecialFolder.UserProfile)}\\_BestiairePreviewLog.txt",
               outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level}] {Message}{NewLine}{Exception}")
           .CreateLogger();

        /// <summary>
        /// Deploy log left at Serilog's default Information minimum, which still covers every
        /// Information, Warning and Error message this class writes to it.
        /// </summary>
        private ILogger _deployLogger = new LoggerConfiguration()
           .WriteTo.File($"{Environment.GetFolderPath(Environment.SpecialFolder.UserProfile)}\\_BestiaireDeployLog.txt",
               outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level}] {Message}{NewLine}{Exception}")
           .CreateLogger();

        /// <summary>
        /// True until the browser has been opened for the current preview server; StopPreview sets
        /// it back so the next server opens the browser again.
        /// </summary>
        private bool _canStartBrowserForPreview = true;
        /// <summary>
        /// Builds and registers the eight menu items. Each Execute creates a fresh window bound to
        /// this add-in, so repeated clicks share only the add-in's own fields.
        /// </summary>
        public override void OnApplicationStart()
        {
            base.OnApplicationStart();
            Id = "BestiaireAddin";
            Name = "BestiaireAddin";

            var newArticleMenuItem = new AddInMenuItem()
            {
                Caption = "Ajouter un article",
                FontawesomeIcon = FontAwesomeIcon.Plus,
                CanExecute = (sender) => { return true; },
                Execute = (sender) =>
                {
                    ArticleMetadataWindow window = new ArticleMetadataWindow(this);
                    _openedWindows.Add(window);
                    window.Show();
                },
                ExecuteConfiguration = null
            };

            var editMetadataMenuItem = new AddInMenuItem()
            {
                Caption = "Modifier l'article courant",
                FontawesomeIcon = FontAwesomeIcon.Pencil,
                CanExecute = (sender) => { return true; },
                Execute = (sender) =>
                {
                    // The raw markdown of the active editor decides whether editing is allowed;
                    // both the check and the metadata parsing are left to ArticleService.
                    var md = GetMarkdown();
                    if (ArticleService.IsBestiaireArticle(md))
                    {
                        // Metadata is rebuilt from the document text and the site path, and the
                        // window opens with these values filled in.
                        ArticleMetadata existingArticle = ArticleService.BuildArticleMetadata(md, BestiairePath);

                        ArticleMetadataWindow window = new ArticleMetadataWindow(this, existingArticle);
                        _openedWindows.Add(window);
                        window.Show();
                    }
                    else
                    {
                        // A document that is not an article only gets this warning; no window
                        // opens.
                        MessageBox.Show($"Le document courant ({GetMarkdownDocument().Filename}) n'est pas un article du bestiaire illustré",
                            "Incapable de modifier les meta-données", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                },
                ExecuteConfiguration = null
            };

            var previewMenuItem = new AddInMenuItem()
            {
                Caption = "Aperçu du bestiaire",
                FontawesomeIcon = FontAwesomeIcon.Eye,
                CanExecute = (sender) => { return true; },
                Execute = (sender) =>
                {
                    // Each click opens a new status window, even when the server is already
                    // running.
                    PreviewWindow window = new PreviewWindow(this);
                    _openedWindows.Add(window);
                    window.Show();

                    // This callback runs on the output-reading thread when Jekyll reports "Server
                    // running". If the preview server is already up, it runs immediately instead.
                    LaunchPreview(() =>
                    {
                        // Both calls may run off the UI thread: ShowLoaded marshals through its
                        // Dispatcher, and StartBrowserForPreview opens the browser only once per
                        // server unless forced.
                        window.ShowLoaded();
                        StartBrowserForPreview();
                    });
                },
                ExecuteConfiguration = null
            };

            var deployMenuItem = new AddInMenuItem()
            {
                Caption = "Déployer le bestiaire illustré",
                FontawesomeIcon = FontAwesomeIcon.CloudUpload,
                CanExecute = (sender) => { return true; },
                Execute = (sender) =>
                {
                    // FinalStep is set before the script can report anything, so the window can
                    // recognise the last step when it arrives.
                    DeployProgressWindow window = new DeployProgressWindow(this) { FinalStep = FINAL_STEP };
                    _openedWindows.Add(window);
                    window.Show();
                    // The callback runs on the deploy output thread for every STEP line, and
                    // UpdateProgress dispatches to the UI itself. If a deployment is already
                    // running, Deploy only shows a warning and this window stays open without
                    // progress.
                    Deploy((stepCount) =>
                    {
                        window.UpdateProgress(stepCount);
                    });
                },
                ExecuteConfiguration = null
            };

            var insertQuoteMenuItem = new AddInMenuItem()
            {
                Caption = "Insérer une citation",
                FontawesomeIcon = FontAwesomeIcon.QuoteLeft,
                CanExecute = (sender) => { return true; },
                Execute = (sender) =>
                {
                    // This window is not added to _openedWindows, so shutdown does not close it;
                    // the same holds for the embed, image and sound windows.
                    QuoteWindow window = new QuoteWindow(this);
                    window.Show();
                },
                ExecuteConfiguration = null
            };

            var embedMenuItem = new AddInMenuItem()
            {
                Caption = "Insérer du contenu externe",
                FontawesomeIcon = FontAwesomeIcon.Code,
                CanExecute = (sender) => { return true; },
                Execute = (sender) =>
                {
                    EmbedWindow window = new EmbedWindow(this);
                    window.Show();
                },
                ExecuteConfiguration = null
            };

            var imageMenuItem = new AddInMenuItem()
            {
                Caption = "Insérer une image",
                FontawesomeIcon = FontAwesomeIcon.FileImageOutline,
                CanExecute = (sender) => { return true; },
                Execute = (sender) =>
                {
                    ImageWindow window = new ImageWindow(this);
                    window.Show();
                },
                ExecuteConfiguration = null
            };

            var soundMenuItem = new AddInMenuItem()
            {
                Caption = "Insérer du son",
                FontawesomeIcon = FontAwesomeIcon.Music,
                CanExecute = (sender) => { return true; },
                Execute = (sender) =>
               {
                   SoundWindow window = new SoundWindow(this);
                   window.Show();
               }
            };

            MenuItems.Add(newArticleMenuItem);
            MenuItems.Add(editMetadataMenuItem);
            MenuItems.Add(insertQuoteMenuItem);            
            MenuItems.Add(imageMenuItem);
            MenuItems.Add(soundMenuItem);
            MenuItems.Add(embedMenuItem);            
            MenuItems.Add(previewMenuItem);
            MenuItems.Add(deployMenuItem);
        }

        /// <summary>
        /// The deploy is settled before the preview stops and the windows close, so a running
        /// script can keep the user waiting here.
        /// </summary>
        public override void OnApplicationShutdown()
        {
            base.OnApplicationShutdown();
            if (_deployProcess != null)
            {
                // Yes waits for the script; No kills it and its children through CancelDeployment.
                if (MessageBox.Show("La fermeture de l'application causera l'annulation du déploiement EN COURS.\r\nSouhaitez-vous attendre la fin du déploiment avant de quitter l'application?", "Déploiment", MessageBoxButton.YesNo, MessageBoxImage.Warning).Equals(MessageBoxResult.Yes))
                {
                    // Blocks the UI thread for at most 180000 ms (three minutes). The
                    // null-conditional handles the waiting task clearing the field between the
                    // check above and this call.
                    _deployProcess?.WaitForExit(180000);
                }
                else
                {
                    CancelDeployment();
                }
            }
            // Kills the whole Jekyll process tree; does nothing when no preview is held.
            StopPreview();
            // Closes each window recorded in _openedWindows.
            foreach (var window in _openedWindows)
            {
                window.Close();
            }
        }

        /// <summary>
        /// Markdown Monster renders through this parser, which swaps Liquid site.url tags for the
        /// local site path before Markdig runs.
        /// </summary>
        public override IMarkdownParser GetMarkdownParser()
        {
            return new BestiaireMarkdownParser(BestiairePath);
        }

        /// <summary>
        /// The add-in's commands are enabled unconditionally.
        /// </summary>
        public override bool OnCanExecute(object sender)
        {
            return true;
        }
        //   Preview code:
        private void LaunchPreview(Action notifyLaunched)
        {
            // Serves the site from BestiairePath into its _site folder, using a config file kept
            // beside the sources. Each path is quoted so that a profile path with spaces stays one
            // argument.
            string jekyllParam = $"serve -s \"{BestiairePath}\" -d \"{BestiairePath}\\_site\" --config \"{BestiairePath}\\_config_no_optimization.yml\"";
            // A second launch reuses the running server instead of starting another one. A server
            // that has exited by itself is started again.
            if (_previewProcess == null || _previewProcess.HasExited)
            {
                // Releases the handle of a server that has exited before replacing it; the
                // null-conditional covers the first launch.
                _previewProcess?.Dispose();
                // UseShellExecute must be false for the output redirection to work; CreateNoWindow
                // hides the console of jekyll.bat.
                _previewProcess = new Process()
                {
                    StartInfo = new ProcessStartInfo
                    {
                        CreateNoWindow = true,
                        FileName = "jekyll.bat",
                        Arguments = jekyllParam,
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true,
                        RedirectStandardInput = true
                    }
                };
                // Output handlers run on a reader thread, once per line. A null or empty Data,
                // which includes the end-of-stream event, is skipped.
                _previewProcess.OutputDataReceived += (sendingProcess, outLine) =>
                {
                    if (!string.IsNullOrEmpty(outLine.Data))
                    {
                        _previewLogger.Debug(outLine.Data);
                        // Every line containing the marker calls the notifyLaunched captured at
                        // this launch. Later menu clicks that reuse the server are notified
                        // through the else branch instead.
                        if (outLine.Data.Contains("Server running"))
                        {
                            notifyLaunched();
                        }
                    }
                };
                // Stderr lines accumulate in _errorBuffer until Jekyll prints its final "run
                // jekyll build --trace" line, which closes one build error.
                _previewProcess.ErrorDataReceived += (sendingProcess, outLine) =>
                {
                    if (!string.IsNullOrEmpty(outLine.Data))
                    {
                        _previewLogger.Error($"ERROR: {outLine.Data}");
                        _errorBuffer.AppendLine(outLine.Data);
                        if (outLine.Data.Contains("Error: Run jekyll build --trace for more information."))
                        {
                            // The whole accumulated error is shown and logged together. The
                            // message box holds this stderr reader thread until it is dismissed.
                            MessageBox.Show(_errorBuffer.ToString(), "Erreur au niveau du document");
                            _previewLogger.Error(_errorBuffer.ToString());
                            // Emptied so that the next build error is reported on its own.
                            _errorBuffer.Clear();
                        }
                    }
                };
                // The handlers are attached before Start, and they only fire once the
                // Begin…ReadLine calls that follow Start are made.
                _previewProcess.Start();
                _previewProcess.BeginOutputReadLine();
                _previewProcess.BeginErrorReadLine();
                _previewLogger.Information("Preview Started");
            }
            else
            {
                // The server is already held, so the callback runs at once on the calling thread.
                // If the browser was already opened for this server, StartBrowserForPreview does
                // nothing and only the window is marked ready.
                notifyLaunched();
                _previewLogger.Information("Preview was already started");
            }
        }

        /// <summary>
        /// Stops the server and everything it spawned, then resets state so the next LaunchPreview
        /// starts a new server and opens the browser again.
        /// </summary>
        public void StopPreview()
        {
            if (_previewProcess != null)
            {
                // Kills by tree, so processes started by jekyll.bat end too, not just the batch
                // process.
                KillProcessAndChildren(_previewProcess.Id);
                _previewProcess.Dispose();
                _previewProcess = null;
                _canStartBrowserForPreview = true;
                _previewLogger.Information("Preview Stopped");
            }
        }

        /// <summary>
        /// force bypasses the once-per-server flag; the preview window's double-click uses it to
        /// reopen the browser.
        /// </summary>
        public void StartBrowserForPreview(bool force = false)
        {
            if (_canStartBrowserForPreview || force)
            {
                _canStartBrowserForPreview = false;
                // The URL is passed as the file name, so the shell opens it with the default
                // browser.
                Process.Start(BestiairePreviewUrl);
                _previewLogger.Information("Browser for preview started");
            }
        }

        /// <summary>
        /// Walks the tree depth first through WMI (children looked up by ParentProcessID) and kills
        /// children before their parent. A process that has already exited, or exits or is
        /// terminating when it is killed, is logged and ignored.
        /// </summary>
        private void KillProcessAndChildren(int pid)
        {
            // WMI query for the direct children of pid; the recursion below reaches deeper
            // descendants.
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher
                    ("Select * From Win32_Process Where ParentProcessID=" + pid))
            using (ManagementObjectCollection moc = searcher.Get())
            {
                foreach (ManagementObject mo in moc)
                {
                    KillProcessAndChildren(Convert.ToInt32(mo["ProcessID"]));
                }
            }
            try
            {
                using (Process proc = Process.GetProcessById(pid))
                {
                    proc.Kill();
                }
            }
            catch (Exception e) when (e is ArgumentException || e is InvalidOperationException || e is Win32Exception)
            {
                _previewLogger.Error($"Preview process or one of its children already closed, pid: {pid}");
                // Process already exited.
            }
        }

        //   Deploy code:
        public void Deploy(Action<int> updateProgress)
        {
            // A second call while the field is set only shows the warning below; the request is
            // refused rather than queued.
            if (_deployProcess == null)
            {
                // Runs _win_deploy.rb from the site root through ruby, with output redirected so
                // that the STEP lines can be read.
                _deployProcess = new Process()
                {
                    StartInfo = new ProcessStartInfo
                    {
                        CreateNoWindow = true,
                        FileName = "ruby",
                        Arguments = $"\"{BestiairePath}\\_win_deploy.rb\"",
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true,
                        RedirectStandardInput = true
                    }
                };
                _deployProcess.OutputDataReceived += (sendingProcess, outLine) =>
                {
                    if (!string.IsNullOrEmpty(outLine.Data))
                    {
                        // Progress protocol: "STEP 3" splits on spaces into "STEP" and "3", so
                        // updateProgress(3) is called. The token after STEP must parse as an
                        // integer. STEP lines are not logged; all other lines are.
                        if (outLine.Data.StartsWith("STEP"))
                        {
                            updateProgress(int.Parse(outLine.Data.Split(' ')[1]));
                        }
                        else
                        {
                            _deployLogger.Information(outLine.Data);
                        }
                    }
                };
                _deployProcess.ErrorDataReceived += (sendingProcess, outLine) =>
                {
                    if (!string.IsNullOrEmpty(outLine.Data))
                    {
                        // Stderr is only logged; it neither stops the deployment nor reaches the
                        // progress window.
                        _deployLogger.Error(outLine.Data);
                    }
                };
                _deployProcess.Start();
                _deployProcess.BeginOutputReadLine();
                _deployProcess.BeginErrorReadLine();
                _deployLogger.Information("Deployment started");
                // Waits on a pool thread so the UI stays responsive. The field is cleared after
                // exit or after 180000 ms, whichever comes first, unless it already holds a later
                // deployment, and that allows Deploy to run again.
                Process deployProcess = _deployProcess;
                // The local copy keeps the task bound to this process even if the field is cleared
                // or replaced in the meantime.
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        bool exited = deployProcess.WaitForExit(180000);
                        Interlocked.CompareExchange(ref _deployProcess, null, deployProcess);
                        if (exited)
                        {
                            // The wait without a timeout returns once the redirected output has
                            // been read too, so no last STEP line is lost when the handles go.
                            deployProcess.WaitForExit();
                            deployProcess.Dispose();
                        }
                        _deployLogger.Information("Deployment finished");
                    }
                    catch(Exception e)
                    {
                        // Failures in the wait are logged rather than rethrown, because nothing
                        // observes this task.
                        _deployLogger.Error(e.Message);
                    }
                });
            }
            else
            {
               MessageBox.Show("Un processus de déploiment est déja en cours", "Déploiment", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Kills the script and its children and clears the field at once, so Deploy can run again.
        /// The waiting task's compare-exchange then finds null and leaves the field alone.
        /// </summary>
        public void CancelDeployment()
        {
            if (_deployProcess != null)
            {
                // Kill failures are written to the preview log, because KillProcessAndChildren
                // logs there.
                KillProcessAndChildren(_deployProcess.Id);
                _deployProcess = null;
                _deployLogger.Warning("Deployment Process Canceled");
            }
        }

        //   Articles code:
        public void CreateArticle(ArticleMetadata article)
        {
            // The id is assigned here, from the articles already under the site, before the
            // service writes the file; the new file then opens in a tab.
            article.Id = ArticleService.NextId(BestiairePath);
            string articlePath = ArticleService.CreateArticle(article, BestiairePath);
            OpenTab(articlePath);
        }

        public List<ArticleMetadata> GetAllArticles()
        {
            return ArticleService.FindAll(BestiairePath);
        }

        public void UpdateArticle(ArticleMetadata article)
        {
            // The file name can change along with the metadata, so ArticleService returns the path
            // the article now has.
            string newArticlePath = ArticleService.UpdateArticle(article, BestiairePath, GetMarkdownDocument().Filename);
            // When the path changed, the old file's tab is closed before the new path opens;
            // otherwise OpenTab receives the unchanged path.
            if (!newArticlePath.Equals(GetMarkdownDocument().Filename))
            {
                CloseTab(GetMarkdownDocument().Filename);
            }
            OpenTab(newArticlePath);
        }

        //   Citation code:
        public void InsertQuote(string citation, string credit)
        {
            // Text is inserted as given, with no HTML encoding, so any markup typed in the quote
            // window reaches the page.
            string html = $"<blockquote><p>{citation}</p><p class=\"credit\">{credit}</p></blockquote>";
            SetSelection(html);
        }

        public void InsertEmbededContent(string code)
        {
            // The pasted embed code is wrapped unchanged in the same element-caption container
            // used for images and sounds.
            string content = $"<div class=\"element-caption\">{code}</div>";
            SetSelection(content);
        }

        //   Image code:
        public async Task InsertImage(string path, string caption, bool includeLink, string floatingDirection = null)
        {
            // A missing source path only shows an error, and nothing is inserted.
            if (File.Exists(path))
            {
                // Copies the image into the site's assets folder and returns the path of the copy;
                // the copy is resized and recompressed unless it is a GIF.
                string imagePath = ImageUtility.Optimize(path, $"{BestiairePath}\\assets");
                string html="";
                // Orientation is read from the optimized copy on a worker thread. Awaiting brings
                // the continuation back to the caller's context before SetSelection runs.
                if (await ImageUtility.IsPortrait(imagePath))
                {
                    // Portrait images get a float class from the combo box: "Gauche" gives
                    // element-caption-portrait-left.
                    html = $"<div class=\"element-caption element-caption-portrait-{getFloating(floatingDirection)}\">\r\n{getImage(path, includeLink)}\r\n<br/>\r\n{getCaption(caption)}\r\n</div>";
                }
                else
                {
                    // Landscape images use the plain container and ignore floatingDirection.
                    html = $"<div class=\"element-caption\">\r\n{getImage(path, includeLink)}\r\n<br/>\r\n{getCaption(caption)}\r\n</div>";
                }
                SetSelection(html);
            }
            else
            {
                MessageBox.Show($"Le fichier {path} n'existe pas", "Ajout d'image", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Maps the UI label: "Gauche" gives left, any other non-empty value gives right, and null
        /// or empty gives an empty class suffix.
        /// </summary>
        private string getFloating(string floatingFromUI)
        {
            if (!string.IsNullOrEmpty(floatingFromUI))
            {
                if (floatingFromUI.Equals("Gauche"))
                {
                    return "left";
                }
                else
                {
                    return "right";
                }
            }
            else
            {
                return "";
            }
        }

        private string getImage(string path, bool includeLink)
        {
            // The doubled braces in the interpolated string produce a literal {{ site.url }}
            // Liquid tag. Jekyll resolves that tag, and BestiaireMarkdownParser replaces it in the
            // editor preview. Only the file name is used because Optimize writes the copy under
            // the same name in assets.
            string imageHtml = $"<img src=\"{{{{ site.url }}}}/assets/{Path.GetFileName(path)}\" alt=\"{Path.GetFileName(path)}\" />";
            if (includeLink)
            {
                // With includeLink the image is wrapped in a link to the same asset, so a click
                // opens the asset file itself.
                return $"<a href=\"{{{{ site.url }}}}/assets/{Path.GetFileName(path)}\">{imageHtml}</a>";
            }
            else
            {
                return imageHtml;
            }
        }

        /// <summary>
        /// An empty caption leaves an empty line between the &lt;br/&gt; and the closing div.
        /// </summary>
        private string getCaption(string caption)
        {
            if (!string.IsNullOrEmpty(caption))
            {
                return $"<div class=\"caption img-caption\">\r\n{caption}\r\n</div>";
            }
            else
            {
                return "";
            }
        }

        //   Sound code:
        public void InsertSound(string soundPath, string caption)
        {
            if (File.Exists(soundPath))
            {
                // A file of the same name already in assets is reused.
                string assetPath = $"{BestiairePath}\\assets\\{Path.GetFileName(soundPath)}";
                if (!File.Exists(assetPath))
                {
                    // The copy keeps the original file name, which the source URL below relies on.
                    File.Copy(soundPath, assetPath);
                }
                // The source is declared as audio/mpeg, matching the MP3-only filter in the sound
                // window; the French text is what browsers without audio support display.
                string html = $"<div class=\"element-caption\">" +
                        $"\r\n<audio controls class=\"audio-player\">\r\n" +
                        $"<source src=\"{{{{ site.url }}}}/assets/{Path.GetFileName(soundPath)}\" type=\"audio/mpeg\">" +
                        $"\r\nVotre navigateur ne supporte pas les élements audio" +
                        $"\r\n</audio><br/> " +
                        $"\r\n{getSoundCaption(caption)}" +
                        $"\r\n</div>";
                SetSelection(html);
            }
            else
            {
                MessageBox.Show($"Le fichier spécifier {soundPath} n'existe pas", "Ajout de son", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Unlike the image caption, this one carries no img-caption class and stays on one line.
        /// </summary>
        private string getSoundCaption(string caption)
        {
            if (!string.IsNullOrEmpty(caption))
            {
                return $"<div class=\"caption\">{caption}</div>";
            }
            else
            {
                return "";
            }
        }
    }
}
