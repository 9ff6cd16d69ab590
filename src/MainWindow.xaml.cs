/*
 * Runs the keyword-suggestion window, which expands a base term into letter variations and queues
 * them on a shared Scanner. A two-second dispatcher timer drains that queue, running one scan per
 * tick on a background worker. AddMasterResult merges results into a static master list, and
 * ResultsView shows a filtered projection of that list. Stop and clear requests only set flags,
 * and the next tick acts on them, when no scan is running. Copy, export and delete work on either
 * the filtered view or the current list selection.
 */
using KeywordResearchNinja.Concrete;
using KeywordResearchNinja.Entities;
using KeywordResearchNinja.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace KeywordResearchNinja
{    
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Each tick stops the timer and restarts it only once that tick's work is done, so at most
        /// one background scan runs at a time.
        /// </summary>
        DispatcherTimer ScanMonitor;
        public static Scanner Scanner = new Scanner();
        /// <summary>
        /// This is the unfiltered store of all results. ResultsView only shows what FilterPosts or
        /// NotifyNewResult has pushed to it, so a direct change here needs one of those calls to
        /// appear on screen.
        /// </summary>
        public static List<SearchResult> MasterResults;
        public static ResultsPanelViewModel ResultsView;

        /// <summary>
        /// Clearing the filter box and TextFilter before FilterPosts makes the emptied list show
        /// with no leftover filter.
        /// </summary>
        public void ClearMasterResults()
        {
            MasterResults.Clear();
            PostsFilterBox.Text = "";
            ResultsView.TextFilter = "";
            ResultsView.FilterPosts();
        }

        /// <summary>
        /// Keywords are matched case-insensitively. A new keyword is appended and announced to the
        /// view. A repeat, such as "Shoes" arriving after "shoes", only copies its base terms for
        /// each engine into the existing entry, so the list keeps one row per keyword.
        /// </summary>
        public static void AddMasterResult(SearchResult Result)
        {                        
            var existing = (from x in MasterResults where x.Keyword.ToLower() == Result.Keyword.ToLower() select x).FirstOrDefault();            
            if (existing == null)
            {
                MasterResults.Add(Result);
                ResultsView.NotifyNewResult(Result);
            }
            else
            {
                foreach (var a in Result.GoogleBaseTerms)
                    existing.AddGoogleBaseTerm(a);
                foreach (var a in Result.YouTubeBaseTerms)
                    existing.AddYouTubeBaseTerm(a);
                foreach (var a in Result.BingBaseTerms)
                    existing.AddBingBaseTerm(a);
                foreach (var a in Result.YahooBaseTerms)
                    existing.AddYahooBaseTerm(a);
                foreach (var a in Result.AmazonBaseTerms)
                    existing.AddAmazonBaseTerm(a);
                foreach (var a in Result.EbayBaseTerms)
                    existing.AddEbayBaseTerm(a);
            }
        }

        /// <summary>
        /// Set by the clear button, or by a clear-before-search request made during a scan; it is
        /// consumed at the next timer tick.
        /// </summary>
        bool ResetScanner = false;
        /// <summary>
        /// Only used together with ResetScanner. After Scanner.Reset, the tick calls
        /// QueueSearchButton_Click again so the deferred search is queued on the emptied scanner.
        /// </summary>
        bool AutoStartNextQuery = false;

        public MainWindow()
        {
            // The statics are created before the controls are built. Constructing another window
            // replaces the shared list and view model.
            MasterResults = new List<SearchResult>();                        
            ResultsView = new ResultsPanelViewModel(this.Dispatcher);
            
            InitializeComponent();                                    

            ScanMonitor = new DispatcherTimer();
            ScanMonitor.Tick += ScanMonitor_Tick;            
            // The timer polls every two seconds; a scan may take longer, because the next tick is
            // only scheduled after the scan completes.
            ScanMonitor.Interval = new TimeSpan(0, 0, 2);
            ScanMonitor.Start();
            ResultsList.ItemsSource = ResultsView.ResultsViewList;
            DisplayPanel.DataContext = ResultsView.ResultsViewList;
        }

        
        /// <summary>
        /// Each tick takes exactly one branch: a pending reset (with an optional re-queue), one
        /// scan off the UI thread, or nothing. Every branch restarts the timer, and the scan branch
        /// does so only in RunWorkerCompleted.
        /// </summary>
        private void ScanMonitor_Tick(object sender, EventArgs e)
        {
            ScanMonitor.Stop();
            if (ResetScanner)
            {
                ResetScanner = false;
                Scanner.Reset();
                if (AutoStartNextQuery)
                {
                    AutoStartNextQuery = false;
                    // Null event args are enough here, because QueueSearchButton_Click never reads
                    // its args.
                    QueueSearchButton_Click(sender, null);
                }
                ScanMonitor.Start();
            }
            else if (Scanner.Count > 0 && Scanner.Enabled)
            {
                // DoNextScan runs on a worker thread. RunWorkerCompleted is raised back on the
                // dispatcher thread, which is where the timer is restarted.
                var Worker = new BackgroundWorker();
                Worker.DoWork += (x, y) =>
                {
                    Scanner.DoNextScan();
                };
                Worker.RunWorkerCompleted += (x, y) =>
                {
                    ScanMonitor.Start();
                };
                Worker.RunWorkerAsync();          
            }
            else
            {
                ScanMonitor.Start();
            }
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {   
            // The title is built from the App constants, for example "Keyword Ninja v 1.0.1".
            Title = App.AppName + " v " + App.AppVersion;
            // Both option panels bind to the shared Scanner instance.
            ScannerPanel.DataContext = Scanner;
            ResultOptionsPanel.DataContext = Scanner;
            BaseSearchTermTextBox.Focus();            
        }

        private void ResumeScannerButton_Click(object sender, RoutedEventArgs e)
        {
            Scanner.Enabled = true;
        }

        private void PauseScannerButton_Click(object sender, RoutedEventArgs e)
        {
            Scanner.Enabled = false;
        }

        private void ClearScannerButton_Click(object sender, RoutedEventArgs e)
        {            
            // This only requests a stop; the reset happens at the next tick, and the status text
            // shows it is pending until then.
            ResetScanner = true;
            Scanner.ScanText = "Stopping...";
        }

        private void QueueSearchButton_Click(object sender, RoutedEventArgs e)
        {
            // A '*' in the term while any non-Google engine is checked rewrites the check boxes to
            // Google only. The items built below then read that corrected state.
            if (BaseSearchTermTextBox.Text.Contains("*") && (SearchAmazonCheckBox.IsChecked == true || SearchBingCheckBox.IsChecked == true || SearchYouTubeCheckBox.IsChecked == true || SearchYahooCheckBox.IsChecked == true || SearchEbayCheckBox.IsChecked == true))
            {
                MessageBox.Show("Wildcard searches (*) are only valid for Google, only Google will be searched for the current term.", "Invalid Selection", MessageBoxButton.OK, MessageBoxImage.Warning);
                SearchYahooCheckBox.IsChecked = false;
                SearchYouTubeCheckBox.IsChecked = false;
                SearchBingCheckBox.IsChecked = false;
                SearchEbayCheckBox.IsChecked = false;
                SearchAmazonCheckBox.IsChecked = false;
                SearchGoogleCheckBox.IsChecked = true;
            }
            if (ClearPreviousCheckBox.IsChecked.Value)
            {
                // During an active scan the clear is deferred. The flags make the next tick reset
                // the scanner and re-enter this method, which then clears the results and queues
                // the term.
                if (Scanner.Active)
                {
                    AutoStartNextQuery = true;
                    ResetScanner = true;
                    Scanner.ScanText = "Stopping...";                    
                    return;
                }                   
                ClearMasterResults();
            }
            // Checking no engine at all queues nothing and only shows the warning.
            if (SearchGoogleCheckBox.IsChecked != true && SearchYahooCheckBox.IsChecked != true && SearchYouTubeCheckBox.IsChecked != true && SearchBingCheckBox.IsChecked != true && SearchAmazonCheckBox.IsChecked != true && SearchEbayCheckBox.IsChecked != true)
            {                                
                MessageBox.Show("Please select at least one suggestion option to continue with this search!", "Invalid Selection", MessageBoxButton.OK, MessageBoxImage.Warning);            
            }
            else
            {
                // Index 0 queues the term once per letter a to z (codes 97 to 122), which is 26
                // items. Any other index queues every two-letter pair from aa to zz, which is 26 ×
                // 26 = 676 items.
                if (DepthSelector.SelectedIndex == 0)
                {
                    for (int i = 97; i < 123; i++)
                    {
                        var searchItem = new BaseSearchItem();
                        searchItem.Variation = ((char)i).ToString();
                        // Every item gets the lower-cased, trimmed term, so " Dog " is queued as
                        // "dog" with variations "a", "b" and so on.
                        searchItem.SearchTerm = BaseSearchTermTextBox.Text.ToLower().Trim();
                        searchItem.SearchGoogle = SearchGoogleCheckBox.IsChecked.GetValueOrDefault();
                        searchItem.SearchYouTube = SearchYouTubeCheckBox.IsChecked.GetValueOrDefault();
                        searchItem.SearchBing = SearchBingCheckBox.IsChecked.GetValueOrDefault();
                        searchItem.SearchYahoo = SearchYahooCheckBox.IsChecked.GetValueOrDefault();
                        searchItem.SearchAmazon = SearchAmazonCheckBox.IsChecked.GetValueOrDefault();
                        searchItem.SearchEbay = SearchEbayCheckBox.IsChecked.GetValueOrDefault();
                        System.Diagnostics.Debug.Print("Adding: " + searchItem.SearchTerm + "(" + searchItem.Variation + ")");
                        Scanner.AddQueueItem(searchItem);
                    }
                }
                else
                {
                    for (int i = 97; i < 123; i++)
                    {
                        for (int j = 97; j < 123; j++)
                        {
                            var searchItem = new BaseSearchItem();
                            searchItem.SearchTerm = BaseSearchTermTextBox.Text.ToLower().Trim();
                            searchItem.Variation = ((char)i).ToString() + ((char)j).ToString();
                            searchItem.SearchGoogle = SearchGoogleCheckBox.IsChecked.GetValueOrDefault();
                            searchItem.SearchYouTube = SearchYouTubeCheckBox.IsChecked.GetValueOrDefault();
                            searchItem.SearchBing = SearchBingCheckBox.IsChecked.GetValueOrDefault();
                            searchItem.SearchYahoo = SearchYahooCheckBox.IsChecked.GetValueOrDefault();
                            searchItem.SearchAmazon = SearchAmazonCheckBox.IsChecked.GetValueOrDefault();
                            searchItem.SearchEbay = SearchEbayCheckBox.IsChecked.GetValueOrDefault();
                            System.Diagnostics.Debug.Print("Adding: " + searchItem.SearchTerm + "(" + searchItem.Variation + ")");
                            Scanner.AddQueueItem(searchItem);
                        }
                    }
                }
            }
        }

        private void PostsFilterBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Each keystroke copies the box text into the view model's filter.
            ResultsView.TextFilter = PostsFilterBox.Text;
        }

        private void ClearFilterButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting Text raises TextChanged, which clears ResultsView.TextFilter through
            // PostsFilterBox_TextChanged.
            PostsFilterBox.Text = "";
            PostsFilterBox.Focus();
        }

        private void BaseSearchTermTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter queues a search exactly as the button does.
                QueueSearchButton_Click(sender, e);
            }
        }

        private void BaseSearchTermTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            BaseSearchTermTextBox.SelectAll();
        }

        private void DeleteAllButton_Click(object sender, RoutedEventArgs e)
        {
            // The empty check counts displayed rows, so a filter that hides every row reports "no
            // results" even while MasterResults still holds entries.
            if (ResultsList.Items.Count == 0)
            {
                MessageBox.Show("There are no results in your list.", "No Results", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(ResultsView.TextFilter))
                    MessageBox.Show("You currently have a filter applied.  This action will be applied only to the filtered results shown above. To work with ALL records, first clear your filter, then select an action.", "Filtered Action", MessageBoxButton.OK, MessageBoxImage.Warning);
                
                // With no filter this clears everything. With a filter, only the rows currently
                // shown are removed, and then the filter box is emptied.
                if (string.IsNullOrWhiteSpace(ResultsView.TextFilter))
                {
                    ClearMasterResults();
                }
                else
                {
                    // The visible rows are copied before RemoveAll changes MasterResults, and
                    // matching relies on SearchResult equality.
                    var VisibleItems = ResultsView.ResultsViewList.ToList();
                    MasterResults.RemoveAll(x => VisibleItems.Contains(x));
                    MessageBox.Show("All filtered results have been deleted.  Your current filter has been removed.", "Filtered Action", MessageBoxButton.OK, MessageBoxImage.Warning);
                    ClearFilterButton_Click(sender, e);
                }
            }
        }

        private void DeleteSelectedButton_Click(object sender, RoutedEventArgs e)
        {
            if (ResultsList.Items.Count == 0)
            {
                MessageBox.Show("There are no results in your list.", "No Results", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                var SelectedItems = new List<SearchResult>();
                // The 'as' cast turns any selected item that is not a SearchResult into null.
                foreach (var item in ResultsList.SelectedItems)
                    SelectedItems.Add(item as SearchResult);                
                MasterResults.RemoveAll(x => SelectedItems.Contains(x));
                // FilterPosts refreshes the view so the deleted rows disappear.
                ResultsView.FilterPosts();
            }
        }

        private void CopyAllButton_Click(object sender, RoutedEventArgs e)
        {
            if (ResultsList.Items.Count == 0)
            {
                MessageBox.Show("There are no results in your list.", "No Results", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(ResultsView.TextFilter))
                    MessageBox.Show("You currently have a filter applied.  This action will be applied only to the filtered results shown above. To work with ALL records, first clear your filter, then select an action.", "Filtered Action", MessageBoxButton.OK, MessageBoxImage.Warning);
                // Only rows the view currently shows are copied, so a filter leaves hidden results
                // out.
                var list = ResultsView.ResultsViewList.ToList();
                SendToClipboard(list);
            }
        }

        private void CopySelectedButton_Click(object sender, RoutedEventArgs e)
        {
            if (ResultsList.Items.Count == 0)
            {
                MessageBox.Show("There are no results in your list.", "No Results", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {                
                var SelectedItems = new List<SearchResult>();
                foreach (var item in ResultsList.SelectedItems)
                    SelectedItems.Add(item as SearchResult);                
                SendToClipboard(SelectedItems);
            }
        }

        /// <summary>
        /// Writes one keyword per line. Any exception while clearing or setting the clipboard is
        /// reported with a message box instead of propagating.
        /// </summary>
        private void SendToClipboard(List<SearchResult> Items)
        {
            try
            {
                System.Windows.Clipboard.Clear();
                StringBuilder outText = new StringBuilder();
                foreach (var r in Items)
                    outText.AppendLine(r.Keyword);
                System.Windows.Clipboard.SetText(outText.ToString());
                // The count reported is the number of items passed in, not the number of lines
                // written.
                System.Windows.MessageBox.Show(Items.Count + " items have been copied to the clipboard!", "Copy Complete", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch
            {
                System.Windows.MessageBox.Show("Unable to copy to the clipboard!", "Error Copying", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        private void ExportAllButton_Click(object sender, RoutedEventArgs e)
        {
            if (ResultsList.Items.Count == 0)
            {
                MessageBox.Show("There are no results in your list.", "No Results", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(ResultsView.TextFilter))
                    MessageBox.Show("You currently have a filter applied.  This action will be applied only to the filtered results shown above. To work with ALL records, first clear your filter, then select an action.", "Filtered Action", MessageBoxButton.OK, MessageBoxImage.Warning);
                var list = ResultsView.ResultsViewList.ToList();
                SendToFile(list);
            }
        }

        private void ExportSelectedButton_Click(object sender, RoutedEventArgs e)
        {
            if (ResultsList.Items.Count == 0)
            {
                MessageBox.Show("There are no results in your list.", "No Results", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                var SelectedItems = new List<SearchResult>();
                foreach (var item in ResultsList.SelectedItems)
                    SelectedItems.Add(item as SearchResult);
                SendToFile(SelectedItems);
            }
        }

        private void SendToFile(List<SearchResult> Items)
        {
            // The save dialog is a Windows Forms dialog that offers only .txt files and asks
            // before overwriting an existing file.
            var save = new System.Windows.Forms.SaveFileDialog();
            save.Filter = "Text Files|*.txt";
            save.OverwritePrompt = true;
            save.Title = "Export Keyword List";            

            // Cancel returns before any text is built or written.
            if (save.ShowDialog() == System.Windows.Forms.DialogResult.Cancel) return;

            try
            {
                StringBuilder outText = new StringBuilder();
                foreach (var r in Items)
                    outText.AppendLine(r.Keyword);
                // The text has the same one-keyword-per-line format as the clipboard copy. Any
                // exception from the write is caught and shown as an error.
                System.IO.File.WriteAllText(save.FileName, outText.ToString());
                MessageBox.Show(Items.Count + " items have been exported!", "Export Complete", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch
            {
                System.Windows.MessageBox.Show("Unable to export to that location!", "Error Writing File", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

    }
}
