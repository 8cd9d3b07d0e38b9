/*
 * Holds progress counters for an OCR run and turns them into display strings and a percentage. The
 * setters also raise PropertyChanged for derived texts such as PagesText and PercentsText, so
 * bound labels refresh without separate calls. Clear resets the counters to zero and the file name
 * to empty.
 */
namespace ZonalOCR.Models
{
    using System.ComponentModel;

    public class OcrProcessView : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		string filename;
		public string FileName
		{
			get { return this.filename; }
			set
			{
				this.filename = value;
				NotifyPropertyChanged("FileName");
			}
		}
		int pagesCount;
		public int PagesCount
		{
			get { return this.pagesCount; }
			set
			{
				this.pagesCount = value;
				NotifyPropertyChanged("PagesCount");
				NotifyPropertyChanged("PagesText");
				NotifyPropertyChanged("Percents");
				NotifyPropertyChanged("PercentsText");
			}
		}
		int currentPage;
		public int CurrentPage
		{
			get { return this.currentPage; }
			set
			{
				this.currentPage = value;
				NotifyPropertyChanged("CurrentPage");
				NotifyPropertyChanged("PagesText");
				NotifyPropertyChanged("Percents");
				NotifyPropertyChanged("PercentsText");
			}
		}
		int formsCount;
		public int FormsCount
		{
			get { return this.formsCount; }
			set
			{
				this.formsCount = value;
				NotifyPropertyChanged("FormsCount");
				NotifyPropertyChanged("FormsText");
			}
		}
		int currentForm;
		public int CurrentForm
		{
			get { return this.currentForm; }
			set
			{
				this.currentForm = value;
				NotifyPropertyChanged("CurrentForm");
				NotifyPropertyChanged("FormsText");
			}
		}
		/// <summary>
		/// This is the numerator of Percents, measured against PagesCount × FormsCount as the
		/// total.
		/// </summary>
		int processedFormsCount;
		public int ProcessedFormsCount
		{
			get { return this.processedFormsCount; }
			set
			{
				this.processedFormsCount = value;
				NotifyPropertyChanged("Percents");
				NotifyPropertyChanged("PercentsText");
			}
		}

        public string FormsText { get { return string.Format("{0}/{1} forms", CurrentForm, FormsCount); } }
		public string PagesText { get { return string.Format("{0}/{1} pages", CurrentPage, PagesCount); } }
        public int Percents
        {
            get
            {
                // A run with no pages or no forms reports 0% instead of dividing by zero.
                if ((PagesCount * FormsCount) == 0)
                    return 0;

                // Integer arithmetic truncates. With 3 pages, 2 forms and 3 processed, 300 / 6
                // gives 50; with 1 processed, 100 / 6 gives 16.
                return (ProcessedFormsCount * 100) / (PagesCount * FormsCount);
            }
        }
        public string PercentsText { get { return string.Format("{0}%", Percents); } }

		private void NotifyPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

        /// <summary>
        /// Each property is reset through its setter, so bindings receive the notifications,
        /// including 0% and the emptied file name.
        /// </summary>
        public void Clear()
        {
            this.CurrentForm = 0;
            this.CurrentPage = 0;
            this.FormsCount = 0;
            this.PagesCount = 0;
            this.FileName = string.Empty;
            this.ProcessedFormsCount = 0;
        }
    }
}
