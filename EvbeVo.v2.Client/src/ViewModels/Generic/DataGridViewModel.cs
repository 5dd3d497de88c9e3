using System;
using System.Collections.Generic;
using System.ComponentModel;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.Localization;
using Syncfusion.XForms.DataForm;

namespace EvbeVo.v2.Client.ViewModels.Generic
{
    /// <summary>
    /// Edits one object in a data form (DataGridView). The view hands its UpdateEditor action back;
    /// SourceProvider and EditorMappings give the drop-down editors their values.
    /// </summary>
    public class DataGridViewModel<T> : CYSANOScreen
    {
        private T _dataObject;
        private bool _isReadOnly;

        public DataGridViewModel(T dataObject, bool isReadOnly = false)
        {
            DataObject = dataObject;
            IsReadOnly = isReadOnly;

            // Every edit the form commits to the object is passed on as Updated.
            if (DataObject is INotifyPropertyChanged notifying)
                notifying.PropertyChanged += OnDataObjectChanged;
        }

        public override string Title => AppResources.DataGridViewModel__Datagrid;

        /// <summary>
        /// Raised with the name of the property the form changed on DataObject.
        /// </summary>
        public event PropertyChangedEventHandler Updated;

        public T DataObject
        {
            get => _dataObject;
            private set
            {
                if (Equals(_dataObject, value)) return;
                _dataObject = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(DataObject)));
            }
        }

        public bool IsReadOnly
        {
            get => _isReadOnly;
            set
            {
                if (_isReadOnly == value) return;
                _isReadOnly = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsReadOnly)));
            }
        }

        /// <summary>
        /// Set by the view: redraws the editor of the named property, and the whole layout when the
        /// flag is true.
        /// </summary>
        public Action<string, bool> UpdateEditor { get; set; }

        public SourceProvider SourceProvider { get; set; }

        /// <summary>
        /// Property name to editor name, e.g. "Activiteit" to "DropDown".
        /// </summary>
        public Dictionary<string, string> EditorMappings { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// Called by the view for each item the form generates: a read-only grid makes every item
        /// read-only.
        /// </summary>
        public void DataForm_AutoGeneratingDataFormItem(object sender, AutoGeneratingDataFormItemEventArgs e)
        {
            if (e?.DataFormItem != null && IsReadOnly)
                e.DataFormItem.IsReadOnly = true;
        }

        private void OnDataObjectChanged(object sender, PropertyChangedEventArgs e)
        {
            Updated?.Invoke(this, e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && DataObject is INotifyPropertyChanged notifying)
                notifying.PropertyChanged -= OnDataObjectChanged;

            base.Dispose(disposing);
        }
    }
}
