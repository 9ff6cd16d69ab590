/*
 * Keeps the observable list that a results view binds to, holding the subset of
 * MainWindow.MasterResults whose keyword contains the text filter. New results arrive one at a
 * time through NotifyNewResult, while changing the filter rebuilds the whole list from the master
 * collection. Both paths use the same case-insensitive substring test, and an empty or whitespace
 * filter lets every result through.
 */
using KeywordResearchNinja.Concrete;
using KeywordResearchNinja.Entities;
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Threading;

namespace KeywordResearchNinja.ViewModels
{
    public class ResultsPanelViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// May be null, in which case results are added on the calling thread.
        /// </summary>
        private Dispatcher Dispatcher { get; set; }

        private string _TextFilter;
        
        public ResultsPanelViewModel(Dispatcher Dispatcher)
        {
            this.Dispatcher = Dispatcher;
            ResultsViewList = new ObservableCollection<SearchResult>();
        }

        public ObservableCollection<SearchResult> ResultsViewList { get; set; }

        /// <summary>
        /// Adds through the Dispatcher when one is given, so scans running on another thread do not
        /// change the bound collection directly. A result that the filter hides is not added.
        /// </summary>
        internal void NotifyNewResult(SearchResult Result)
        {
            if (!string.IsNullOrWhiteSpace(TextFilter) && !Result.Keyword.ToLower().Contains(TextFilter.ToLower())) return;
            if (Dispatcher != null)
            {
                Dispatcher.BeginInvoke((Action)(() => { ResultsViewList.Add(Result); }));
            }
            else
            {
                ResultsViewList.Add(Result);
            }
        }

        public string TextFilter 
        {
            get {
                return _TextFilter;
            }
            set
            {
                // Setting the filter rebuilds the list immediately and raises no change event for
                // TextFilter itself.
                _TextFilter = value;
                FilterPosts();
            }
        }

        /// <summary>
        /// Clears and refills the list on the calling thread, not through the Dispatcher. ToList
        /// makes a copy, so RemoveAll leaves the master collection untouched. Both sides are
        /// lowercased, so the filter "Shoe" keeps "running shoes".
        /// </summary>
        public void FilterPosts()
        {
            ResultsViewList.Clear();
            var FilteredList = MainWindow.MasterResults.ToList();

            if (!string.IsNullOrWhiteSpace(TextFilter)) FilteredList.RemoveAll(x => !x.Keyword.ToLower().Contains(TextFilter.ToLower()));

            foreach (var Result in FilteredList) ResultsViewList.Add(Result);                      
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string PropertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
        }
    }
}
