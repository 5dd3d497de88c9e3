/*
 * Lists the sync operations still waiting in the local `__operations` store, grouped by the table
 * they belong to. On the first activation, `OnActivateAsync` creates an empty list and calls
 * `Load`. `Load` reads each distinct table name from `__operations` and passes it to `AddToList`.
 * `AddToList` picks a query for that table, joins the table's rows to their operations and appends
 * one `OperationsItem` per result row. The view binds to `OperationItemList`.
 */
using EvbeVo.v2.Client.Localization;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Caliburn.Micro;
using System.Threading;
using Microsoft.WindowsAzure.MobileServices.Sync;
using System.Threading.Tasks;
using EvbeVo.v2.Client.BusinessLogic;
using EvbeVo.v2.Client.Domain.Entities;

namespace EvbeVo.v2.Client.ViewModels.Misc
{
    public class OperationsViewModel : CYSANOScreen
    {
        private global::EvbeVo.v2.Client.Extensions.Collections.AsyncObservableCollection<OperationsItem> _operationsItemList;

        /// <summary>
        /// The setter skips assigning the same instance, so a notification goes out only when a
        /// different collection is assigned.
        /// </summary>
        public global::EvbeVo.v2.Client.Extensions.Collections.AsyncObservableCollection<OperationsItem> OperationItemList
        {
            get => _operationsItemList;
            set
            {
                if (Equals(_operationsItemList, value))
                    return;
                _operationsItemList = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(OperationItemList)));
            }
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            // A non-null list means an earlier activation already loaded it. Returning here stops
            // the rows being added twice, and `base.OnActivateAsync` is not awaited on this path.
            if (OperationItemList != null)
                return;

            // The list must exist before `Load` runs, because `AddToList` appends straight into
            // it.
            OperationItemList = new global::EvbeVo.v2.Client.Extensions.Collections.AsyncObservableCollection<OperationsItem>();

            // `Load` runs synchronously, so all queries finish before the base activation is
            // awaited.
            Load();
            await base.OnActivateAsync(cancellationToken);
        }

        private void Load()
        {
            // Returns one row per table that has pending operations. Sorting by name fixes the
            // order of the table groups in the list.
            var sql = "SELECT DISTINCT tableName FROM  __operations WHERE 1=1 ORDER BY tableName;";

            var tableMap = DataService.ExecuteQuery(sql).ToList();

            // Each table's rows are appended in turn, so the list ends up grouped by table in
            // alphabetical order.
            foreach (var row in tableMap)
            {
                var tableName = row.Value<string>("tableName");

                AddToList(tableName);
            }
        }

        private void AddToList(string tablename)
        {
            string sql;

            // Known tables get a query that shows a readable key, and sometimes a description. Any
            // other table falls to the generic query, which uses its `id` as the key.
            switch (tablename)
            {
                case nameof(ServiceOrder):
                    {
                        sql = @"SELECT so.nummer as key, _o.kind, _o.state, '' as desc FROM ServiceOrder so 
                                LEFT JOIN __operations _o ON so.id = _o.itemId
                               WHERE so.id IN (SELECT itemId FROM __operations WHERE tableName = 'ServiceOrder')
                               ORDER BY so.nummer";
                        break;
                    }
                case nameof(KeuringsObject):
                    {
                        sql = @"SELECT ko.nummmer as key, _o.kind, _o.state, '' as desc FROM KeuringsObject  ko
                                LEFT JOIN __operations _o ON ko.id = _o.itemId                                
                                WHERE ko.id IN (SELECT itemId FROM __operations WHERE tableName = 'KeuringsObject')
                                ORDER BY ko.nummmer";
                        break;
                    }
                case nameof(KeuringsResultaat):
                    {
                        // The description joins the linked object's number with the result status.
                        // The object comes from a `LEFT JOIN` on `KeuringsObjectId`.
                        sql = @"SELECT kr.Nummer as key,  _o.kind, _o.state, 'Object:' || ko.nummmer || 'status:' || kr.Status  as desc FROM KeuringsResultaat  kr
                                LEFT JOIN KeuringsObject ko ON kr.KeuringsObjectId = ko.KeuringsObjectId
                                LEFT JOIN __operations _o ON kr.id = _o.itemId
                                WHERE kr.id IN (SELECT itemId FROM __operations WHERE tableName = 'KeuringsResultaat')
                                ORDER BY kr.nummer";
                        break;
                    }
                case nameof(KeuringsResultaatCheckList):
                    {
                        sql = @"SELECT chl.id as key, _o.kind, _o.state , chl.Vraag as desc FROM KeuringsResultaatCheckList  chl
                                LEFT JOIN __operations _o ON chl.id = _o.itemId   
                                WHERE chl.id IN (SELECT itemId FROM __operations WHERE tableName = 'KeuringsResultaatCheckList')
                                ORDER BY chl.vraag";
                        break;
                    }
                default:
                    {
                        // The table name is written into the SQL text. Double quotes are doubled
                        // inside the quoted identifier and single quotes inside the string
                        // literal, so a name stays within its quotes. A null name becomes empty.
                        // For example, `O'X` is written as `'O''X'`.
                        var safeTable = (tablename ?? string.Empty).Replace("\"", "\"\"");
                        var safeLiteral = (tablename ?? string.Empty).Replace("'", "''");
                        sql = $@"SELECT t.id as key,  _o.kind, _o.state, '' as desc FROM ""{safeTable}"" t 
                                LEFT JOIN __operations _o ON t.id = _o.itemId 
                                WHERE t.id IN (SELECT itemId FROM __operations WHERE tableName = '{safeLiteral}')
                                ORDER BY t.id";
                        break;
                    }
            }

            // Retrieve data from storage.
            var results = DataService.ExecuteQuery(sql).ToList();
            // Each result row becomes one item tagged with the table name. The join on `itemId`
            // yields one row for each matching operation. `kind` and `state` are read as `long`,
            // narrowed to `int` and cast to the enums.
            OperationItemList.AddRange(results.Select(row =>
                new OperationsItem
                {
                    Key = row.Value<string>("key"),
                    Table = tablename,
                    Description = row.Value<string>("desc"),
                    Kind = (MobileServiceTableOperationKind)(int)row.Value<long>("kind"),
                    State = (MobileServiceTableOperationState)(int)row.Value<long>("state")
                }));
        }

        /// <summary>
        /// The screen title is read from the localized resources.
        /// </summary>
        public override string Title => AppResources.OperationsViewModel__Sync_operations;
    }

    /// <summary>
    /// One display row of the operations list. `Key` and `Description` hold whatever the table's
    /// query selected.
    /// </summary>
    public class OperationsItem
    {
        public string Key { get; set; }
        public string Table { get; set; }
        public string Description { get; set; }
        public MobileServiceTableOperationKind Kind { get; set; }
        public MobileServiceTableOperationState State { get; set; }
    }

}
