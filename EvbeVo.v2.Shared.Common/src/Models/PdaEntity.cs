/*
 * Base class for synced entities. The Azure Mobile Services client attributes mark the system
 * columns, and Column attributes give their lowercase names. Ids are read back in upper case.
 * Derived classes raise change notifications through several helpers that all lead to
 * InvokePropertChanged. SetProperty combines the equality check, the assignment and the
 * notification.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EvbeVo.v2.Shared.Common.Models
{
    public class PdaEntity : IPdaEntity, IComparable, INotifyPropertyChanged
    {
        /// <summary>
        /// Starts as an empty string. Null is accepted and read back as null.
        /// </summary>
        private string _id = string.Empty;

        [Key, Column("id")]
        public string Id
        {
            get { return _id?.ToUpper(); }
            set
            {
                // Compares the raw incoming value, before upper-casing, with the stored upper-case
                // text.
                if (_id == value) return;

                _id = value?.ToUpper();
            }
        }

        [CreatedAt, Column("createdAt")]
        public DateTimeOffset? CreatedAt { get; set; }

        [UpdatedAt, Column("updatedAt")]
        public DateTimeOffset? UpdatedAt { get; set; }

        [Deleted, Column("deleted")]
        public bool? Deleted { get; set; }

        [Version, Column("version")]
        public byte[] Version { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;


        public int CompareTo(object obj)
        {
            // Gives 0 for a PdaEntity with an equal Id and -1 for anything else, including null.
            // It never returns a positive value.
            if (!(obj is PdaEntity pdaEntity) || pdaEntity.Id != Id) return -1;
            return 0;
        }

        public void InvokePropertChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        // The entities report their changes under several helper names; each one ends in
        // InvokePropertChanged.
        protected void OnPropertyChanged(string propertyName) => InvokePropertChanged(propertyName);

        /// <summary>
        /// The lambda body must be a plain member access such as () =&gt; Name, or the cast throws.
        /// </summary>
        protected void OnPropertyChanged<T>(Expression<Func<T>> property) => InvokePropertChanged(((MemberExpression)property.Body).Member.Name);

        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = "") => InvokePropertChanged(propertyName);

        protected void RaisePropertyChanged(string propertyName) => InvokePropertChanged(propertyName);

        protected void SendPropertyChanged(string propertyName) => InvokePropertChanged(propertyName);

        protected void RaiseReportablePropertyChanged(string propertyName) => InvokePropertChanged(propertyName);

        protected bool SetProperty<T>(ref T field, T value, params string[] propertyNames)
        {
            // Equal values return false and raise nothing. Otherwise each name passed gets one
            // event, and passing no names raises none.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;

            field = value;
            foreach (var propertyName in propertyNames) InvokePropertChanged(propertyName);
            return true;
        }

        public JObject ToJObject(JsonSerializer serializer)
        {
            // Round-trips through text, so the returned JObject is rebuilt from the serialized
            // JSON.
            return JObject.Parse(JObject.FromObject(this, serializer).ToString());
        }
    }
}
