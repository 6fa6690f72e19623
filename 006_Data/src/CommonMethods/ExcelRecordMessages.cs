/*
 * Holds state for a row-by-row run: the current row number, two untyped objects, and a table with
 * a file name for rows not processed. Of these, only CurrentRow raises PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Data;

namespace Data.CommonMethods
{
    public class ExcelRecordMessages
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private int _currentRow;

        public int CurrentRow
        {
            get { return _currentRow; }
            set
            {
                // Setting the same row number again raises no event, so listeners see only real
                // changes.
                if (_currentRow != value)
                {
                    _currentRow = value;
                    OnPropertyChanged("CurrentRow");
                }
            }
        }
        public object List { get; set; }
        public object ExcelObj { get; set; }

        protected virtual void OnPropertyChanged(String propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public string UnProcessRecordsExcelFileName = string.Empty;
        public DataTable UnProcessRecords;
    }
}
