/*
 * Wipes transactional data from the database with a fixed sequence of bulk NHibernate updates and
 * deletes, and separately derives a delete order in which referencing tables come before the
 * tables they reference, using SQL Server foreign-key metadata. DeleteAllDataAsync moves the work
 * to the thread pool. There, DeleteAllData opens its own session, runs each named step in list
 * order and reports progress before and after each one. BuildDeleteTables computes the table order
 * once per process under a lock, combining the fixed names from GetAllTables with the
 * relationships from GetRelationships. It caches the ordered names and a matching SQL script in
 * static fields, and GetTables hands out the names.
 */
using Data.VO.Accounts;
using NHibernate;
using NHibernate.Linq;
using System;
using System.Threading.Tasks;
using System.Threading;
using System.Linq;
using System.Collections.Generic;

namespace Data.DAO.Commons
{
    /// <summary>
    /// Inherits from RepositoryBase, whose Session supplies the SessionFactory that DeleteAllData
    /// uses to open a separate session of its own.
    /// </summary>
    public class DatabaseDeleter : RepositoryBase
    {
        /// <summary>
        /// Session factory that only BuildDeleteTables uses, to open the session for reading schema
        /// metadata; DeleteAllData goes through the repository's factory instead.
        /// </summary>
        private readonly ISessionFactory _configuration;
        /// <summary>
        /// The lock object and the flag guard the one-time build in BuildDeleteTables. Because they
        /// are static, every DatabaseDeleter in the process shares one computed table order.
        /// </summary>
        private static object _lockObj = new object();
        /// <summary>
        /// Table names in dependency order, where a referencing table comes before the table it
        /// references. It stays null until BuildDeleteTables has run, and GetTables returns it as
        /// is.
        /// </summary>
        private static string[] _tablesToDelete;
        /// <summary>
        /// One SQL Server batch of delete statements in the same order as _tablesToDelete, produced
        /// by BuildTableSql.
        /// </summary>
        private static string _deleteSql;
        private static bool _initialized;

        private static readonly string[] _ignoredTables = new string[]
        {
            "sysdiagrams",                          // Diagrams
            "usd_AppliedDatabaseScript"
        };

        /// <summary>
        /// One foreign key as read by GetRelationships: PrimaryKeyTable is the referenced table and
        /// ForeignKeyTable is the table holding the key. The property names match the query's
        /// column aliases, and AliasToBean fills them by those names through the private setters.
        /// </summary>
        private class Relationship
        {
            public string PrimaryKeyTable { get; private set; }
            public string ForeignKeyTable { get; private set; }
        }

        public DatabaseDeleter()
        {

        }

        /// <summary>
        /// If the token is already cancelled when Task.Run is called, the delegate never runs and
        /// the task ends cancelled. A cancellation seen later inside DeleteAllData throws
        /// OperationCanceledException for the same token, which also ends the task as cancelled
        /// rather than faulted. Any other exception from a step faults the returned task.
        /// </summary>
        public Task DeleteAllDataAsync(IProgress<DeleteProgressInfo> progress = null, CancellationToken cancellationToken = default)
        {
            return Task.Run(() =>
            {
                DeleteAllData(progress, cancellationToken);
            }, cancellationToken);
        }

        /// <summary>
        /// Runs every step against one session and reports progress along the way. A null progress
        /// only suppresses the reports; the steps run the same.
        /// </summary>
        private void DeleteAllData(IProgress<DeleteProgressInfo> progress, CancellationToken cancellationToken)
        {
            // A fresh session rather than the repository's own Session, so the bulk statements run
            // on their own connection. The finally block disposes it even when a step or the
            // cancellation check throws.
            var session = Session.SessionFactory.OpenSession();
            try
            {
                // Order matters: the update steps first null out cross-references (cheques,
                // recurring entry vouchers, teacher, invoice and salary links) so the delete steps
                // that follow do not fail on foreign keys that point both ways. Each delete step
                // removes child rows before their parents, e.g. voucher items before vouchers and
                // invoice items before invoices.
                var steps = new List<(string, Action)>
                {
                    ("Reset item balances", () =>
                    {
                        // NHibernate.Linq bulk DML: each Update or Delete is sent as a single
                        // statement over the whole table. Entities are not loaded, so objects
                        // already held by this or another session do not see the change.
                        session.Query<VO.Store.ItemVO>().Update(i => new VO.Store.ItemVO()
                        {
                            AveragePrice = 0,
                            TotalBalance = 0
                        });
                    }),

                    ("Reset fixed assets", () =>
                    {
                        session.Query<VO.FixedAsset.FixedAssetVO>().Update(i => new VO.FixedAsset.FixedAssetVO()
                        {
                            PreviousdepreciatedAmount = 0,
                            AutoCalculation = false,
                            ScheduleRecurring = null
                        });
                    }),

                    ("Reset customer/supplier balances", () =>
                    {
                        session.Query<VO.Accounts.CustomerSupplierVO>().Update(i => new VO.Accounts.CustomerSupplierVO()
                        {
                            OpeningBalance = 0
                        });
                    }),

                    ("Reset amortization links", () =>
                    {
                        session.Query<VO.FixedAsset.AmortizationVO>().Update(i => new VO.FixedAsset.AmortizationVO()
                        {
                            ScheduleRecurring = null,
                            PreviousdepreciatedAmount = 0,
                            AutoCalculation = false,
                            Lease = null,
                            RealEstate = null
                        });
                    }),

                    ("Clear voucher cheques", () =>
                    {
                        session.Query<VoucherVO>().Where(i => i.Cheque != null).Update(i => new VO.Accounts.VoucherVO()
                        {
                            Cheque = null
                        });
                    }),

                    ("Clear recurring entry voucher links", () =>
                    {
                        session.Query<VO.Commons.ScheduleRecurringVO>().Where(i => i.EntryVoucher != null).Update(i => new VO.Commons.ScheduleRecurringVO()
                        {
                            EntryVoucher = null
                        });
                    }),

                    ("Clear teacher links", () =>
                    {
                        // Nulls the teachers' voucher, invoice and cost center references so that
                        // the voucher and invoice deletes further down are not blocked by teacher
                        // rows. The teacher rows themselves go in the later Delete teachers step.
                        session.Query<VO.Accounts.TeacherVO>().Update(i => new VO.Accounts.TeacherVO()
                        {
                            Voucher = null,
                            Invoice = null,
                            CostCenter = null
                        });
                    }),

                    ("Clear invoice links", () =>
                    {
                        // Invoice items and their movements, subscriptions and returns reference
                        // each other, and so do vouchers and invoices, so the items' and the
                        // vouchers' side is cleared before the rows they point to are deleted.
                        session.Query<VO.Store.InvoiceItemVO>().Update(i => new VO.Store.InvoiceItemVO()
                        {
                            InvoiceItemMovement = null,
                            InvoiceItemSubscription = null,
                            InvoiceItemReturn = null
                        });

                        session.Query<VoucherVO>().Where(i => i.Invoice != null).Update(i => new VO.Accounts.VoucherVO()
                        {
                            Invoice = null
                        });
                    }),

                    ("Clear salary links", () =>
                    {
                        // The two salary tables point at each other, so both sides are nulled
                        // here. This lets the later SalaryElementCalcEmployeeVO and
                        // SalaryCalcEmployeeVO deletes run one after the other without either
                        // being blocked by the other.
                        session.Query<VO.HR.Salary.SalaryElementCalcEmployeeVO>().Update(i => new VO.HR.Salary.SalaryElementCalcEmployeeVO()
                        {
                            SalaryCalcEmployee = null,
                        });

                        session.Query<VO.HR.Salary.SalaryCalcEmployeeVO>().Update(i => new VO.HR.Salary.SalaryCalcEmployeeVO()
                        {
                            SalaryElementCalcEmployee = null
                        });
                    }),

                    ("Clear salary element links", () =>
                    {
                        session.Query<VO.HR.Salary.SalaryCalcEmployeeVO>().Update(i => new VO.HR.Salary.SalaryCalcEmployeeVO()
                        {
                            SalaryElementCalcEmployee = null
                        });
                    }),

                    ("Delete conditions", () =>
                    {
                        // The delete phase starts here. Each step must come after every step that
                        // removes rows referring to its table; moving a step earlier than such a
                        // table makes that delete fail on a foreign key.
                        session.Query<VO.Commons.ConditionVO>().Delete();
                    }),

                    ("Delete depreciations", () =>
                    {
                        session.Query<VO.FixedAsset.DepreciationVO>().Delete();
                    }),

                    ("Delete reconciliation teachers", () =>
                    {
                        session.Query<VO.BankReconciliation.ReconciliationTeacherVO>().Delete();
                    }),

                    ("Delete reconciliations", () =>
                    {
                        session.Query<VO.BankReconciliation.ReconciliationVO>().Delete();
                    }),

                    ("Delete voucher items", () =>
                    {
                        session.Query<VO.Accounts.VoucherItemVO>().Delete();
                    }),

                    ("Delete voucher cheques", () =>
                    {
                        session.Query<VO.Accounts.VoucherChequeVO>().Delete();
                    }),

                    ("Delete teachers", () =>
                    {
                        session.Query<VO.Accounts.TeacherVO>().Delete();
                    }),

                    ("Delete maintenance stage items", () =>
                    {
                        session.Query<VO.Maintenance.MaintenanceStageItemVO>().Delete();
                    }),

                    ("Delete maintenance job details", () =>
                    {
                        session.Query<VO.Maintenance.MaintenanceJobDetailsVO>().Delete();
                    }),

                    ("Delete maintenance job invoices", () =>
                    {
                        session.Query<VO.Maintenance.MaintenanceJobInvoiceVO>().Delete();
                    }),

                    ("Delete maintenance job stages", () =>
                    {
                        session.Query<VO.Maintenance.MaintenanceJobStageVO>().Delete();
                    }),

                    ("Delete maintenance job vouchers", () =>
                    {
                        session.Query<VO.Maintenance.MaintenanceJobVoucherVO>().Delete();
                    }),

                    ("Delete maintenance jobs", () =>
                    {
                        session.Query<VO.Maintenance.MaintenanceJobVO>().Delete();
                    }),

                    ("Delete maintenance request kinds", () =>
                    {
                        session.Query<VO.Maintenance.MaintenanceRequestKindVO>().Delete();
                    }),
                            
                    ("Delete maintenance contract vouchers", () =>
                    {
                        session.Query<VO.Maintenance.MaintenanceContractVoucherVO>().Delete();
                    }),

                    ("Delete maintenance contract invoices", () =>
                    {
                        session.Query<VO.Maintenance.MaintenanceContractInvoiceVO>().Delete();
                    }),

                    ("Delete maintenance contract orders", () =>
                    {
                        session.Query<VO.Maintenance.MaintenanceContractOrderVO>().Delete();
                    }),

                    ("Delete maintenance contracts", () =>
                    {
                        session.Query<VO.Maintenance.MaintenanceContractVO>().Delete();
                    }),

                    ("Delete maintenance contract kinds", () =>
                    {
                        session.Query<VO.Maintenance.MaintenanceContractKindVO>().Delete();
                    }),

                    ("Delete maintenance contract conditions", () =>
                    {
                        session.Query<VO.Maintenance.MaintenanceContractConditionVO>().Delete();
                    }),

                    ("Delete maintenance requests", () =>
                    {
                        session.Query<VO.Maintenance.MaintenanceRequestVO>().Delete();
                    }),

                    ("Delete item serial numbers", () =>
                    {
                        session.Query<VO.Store.ItemSerialNumberVO>().Delete();
                    }),

                    ("Delete invoice item subscriptions", () =>
                    {
                        session.Query<VO.Store.InvoiceItemSubscriptionVO>().Delete();
                    }),

                    ("Delete invoice item sources", () =>
                    {
                        session.Query<VO.Store.InvoiceItemSourceVO>().Delete();
                    }),

                    ("Delete invoice item movements", () =>
                    {
                        session.Query<VO.Store.InvoiceItemMovementVO>().Delete();
                    }),

                    ("Delete invoice item returns", () =>
                    {
                        session.Query<VO.Store.InvoiceItemReturnVO>().Delete();
                    }),

                    ("Delete item expiry out details", () =>
                    {
                        session.Query<VO.Store.ItemExpiryDateOutDetailVO>().Delete();
                    }),

                    ("Delete item expiry out headers", () =>
                    {
                        session.Query<VO.Store.ItemExpiryDateOutVO>().Delete();
                    }),

                    ("Delete item expiry in headers", () =>
                    {
                        session.Query<VO.Store.ItemExpiryDateInVO>().Delete();
                    }),

                    ("Delete invoice items", () =>
                    {
                        // Invoice items are deleted only after their subscriptions, sources,
                        // movements and returns have gone. They must also go before the invoice
                        // vouchers and invoices they belong to.
                        session.Query<VO.Store.InvoiceItemVO>().Delete();
                    }),

                    ("Delete invoice vouchers", () =>
                    {
                        session.Query<VO.Store.InvoiceVoucherVO>().Delete();
                    }),

                    ("Delete invoices", () =>
                    {
                        session.Query<VO.Store.InvoiceVO>().Delete();
                    }),

                    ("Delete cash ups", () =>
                    {
                        session.Query<VO.Accounts.Cashup.CashUpVO>().Delete();
                    }),

                    ("Delete user trackers", () =>
                    {
                        session.Query<UserTrackerVO>().Delete();
                    }),

                    ("Delete time sheet logs", () =>
                    {
                        session.Query<VO.HR.Attendance.TimeSheetEmployeeLogVO>().Delete();
                    }),

                    ("Delete recurring tasks", () =>
                    {
                        session.Query<VO.Commons.RecurringTaskVO>().Delete();
                    }),

                    ("Delete schedule recurrences", () =>
                    {
                        session.Query<VO.Commons.ScheduleRecurringVO>().Delete();
                    }),

                    ("Delete stock transfer items", () =>
                    {
                        session.Query<VO.Store.StockTransfer.StockTransferItemVO>().Delete();
                    }),

                    ("Delete stock transfers", () =>
                    {
                        session.Query<VO.Store.StockTransfer.StockTransferVO>().Delete();
                    }),

                    ("Delete account allocation items", () =>
                    {
                        session.Query<VO.Accounts.Allocation.AccountAllocationItemVO>().Delete();
                    }),

                    ("Delete account allocations", () =>
                    {
                        session.Query<VO.Accounts.Allocation.AccountAllocationVO>().Delete();
                    }),

                    ("Delete vouchers", () =>
                    {
                        // Vouchers are deleted only after voucher items, voucher cheques, the
                        // maintenance and invoice voucher tables and the account allocations have
                        // been removed. The Clear invoice links step has already nulled the
                        // vouchers' invoice references.
                        session.Query<VO.Accounts.VoucherVO>().Delete();
                    }),

                    ("Delete salary element calc employees", () =>
                    {
                        // The element rows can go before their calculation rows in either
                        // direction because the Clear salary links step already broke the mutual
                        // references.
                        session.Query<VO.HR.Salary.SalaryElementCalcEmployeeVO>().Delete();
                    }),

                    ("Delete salary calc employees", () =>
                    {
                        session.Query<VO.HR.Salary.SalaryCalcEmployeeVO>().Delete();
                    }),

                    ("Delete salary calculations", () =>
                    {
                        session.Query<VO.HR.Salary.SalaryCalculationVO>().Delete();
                    }),

                    ("Delete salary once off items", () =>
                    {
                        session.Query<VO.HR.Salary.SalaryOnceOffItemVO>().Delete();
                    }),

                    ("Delete salary once offs", () =>
                    {
                        session.Query<VO.HR.Salary.SalaryOnceOffVO>().Delete();
                    }),

                    ("Delete order cost centers", () =>
                    {
                        session.Query<VO.Store.OrderCostCenterVO>().Delete();
                    }),

                    ("Delete order items", () =>
                    {
                        session.Query<VO.Store.OrderItemVO>().Delete();
                    }),

                    ("Delete orders", () =>
                    {
                        session.Query<VO.Store.OrderVO>().Delete();
                    }),

                    ("Delete order cost centers", () =>
                    {
                        session.Query<VO.Store.OrderCostCenterVO>().Delete();
                    }),

                    ("Delete item balances", () =>
                    {
                        session.Query<VO.Store.ItemBalanceVO>().Delete();
                    }),

                    ("Delete loyalty points", () =>
                    {
                        session.Query<VO.Store.LoyaltyPointVO>().Delete();
                    }),

                    ("Delete leases", () =>
                    {
                        session.Query<VO.RealEstate.LeaseVO>().Delete();
                    }),

                    ("Delete followups", () =>
                    {
                        session.Query<VO.Accounts.FollowupVO>().Delete();
                    })
                    ,
                    ("Delete files", () =>
                    {
                        session.Query<VO.Commons.FileVO>().Delete();
                    })
                    ,
                    ("Delete deleted reasons", () =>
                    {
                        session.Query<VO.Settings.EntityDeletedReasonVO>().Delete();
                    })
                    ,
                    ("Delete documents", () =>
                    {
                        session.Query<VO.HR.HRCommon.DocumentVO>().Delete();
                    })
                };

                // Report starting step
                if (progress != null)
                {
                    // Reports 0 before any step runs, so a listener sees the run start even if the
                    // first step throws.
                    progress.Report(new DeleteProgressInfo("Starting database cleanup...", 0));
                }

                for (int i = 0; i < steps.Count; i++)
                {
                    // Cancellation is checked only between steps. A step that has already started
                    // runs to the end, and the changes of completed steps stay in the database.
                    cancellationToken.ThrowIfCancellationRequested();
                    // Item1 is the label used in the reports and Item2 is the lambda that does the
                    // work. An exception from Item2 leaves the loop, skips the remaining steps and
                    // the completion report, and reaches the caller after the session is disposed.
                    var step = steps[i];

                    // Calculate progress percentage based on completed steps
                    int progressPercent = (int)Math.Floor((i * 100.0) / steps.Count);

                    // Report progress BEFORE executing the step
                    if (progress != null)
                    {
                        // The list has 68 steps. The step at index 33 reports floor(3300 / 68) =
                        // 48 before it runs and round(3400 / 68) = 50 after it. The last step, at
                        // index 67, goes from floor(6700 / 68) = 98 to round(6800 / 68) = 100.
                        progress.Report(new DeleteProgressInfo(step.Item1, progressPercent));
                    }

                    // Execute the step
                    step.Item2();

                    // Calculate progress after this step completes
                    int progressPercentAfter = (int)Math.Round(((i + 1.0) * 100.0) / steps.Count);

                    // Report progress after step completes
                    if (progress != null)
                    {
                        // The label gets a " completed" suffix so the listener can tell the
                        // after-report from the before-report of the same step.
                        progress.Report(new DeleteProgressInfo(step.Item1 + " completed", progressPercentAfter));
                    }
                }

                // Report completion
                if (progress != null)
                {
                    // Sent after the last step has already reported 100, so a listener receives
                    // 100 twice at the end, the second time with the completion message.
                    progress.Report(new DeleteProgressInfo("Database cleanup completed.", 100));
                }
            }
            finally
            {
                session?.Dispose();
            }
        }

        /// <summary>
        /// Returns the cached array built by BuildDeleteTables, or null if no build has run in this
        /// process. The array itself is handed out, so any change a caller makes shows in later
        /// calls.
        /// </summary>
        public static string[] GetTables()
        {
            return _tablesToDelete;
        }

        /// <summary>
        /// Builds the delete order once per process with double-checked locking. The unlocked test
        /// skips the lock after the first build. The test inside the lock keeps two threads that
        /// both passed the first test from building twice.
        /// </summary>
        private void BuildDeleteTables()
        {
            if (!_initialized)
            {
                lock (_lockObj)
                {
                    if (!_initialized)
                    {
                        // Analyse tables
                        var session = _configuration.OpenSession();

                        // Query database for all relationships, from 'key' => primary, 'value' => foreign
                        var allTables = GetAllTables(session);
                        var allRelationships = GetRelationships(session);

                        // BuildTableList changes both lists it receives, so they are used for this
                        // one build only.
                        _tablesToDelete = BuildTableList(allTables, allRelationships);
                        _deleteSql = BuildTableSql(_tablesToDelete);

                        // Set only after both static fields are assigned. If any call above
                        // throws, the flag stays false and the next call tries the whole build
                        // again.
                        _initialized = true;
                    }
                }
            }
        }

        /// <summary>
        /// Joins one delete statement per table into a single string in the given order. For
        /// example, ["A", "B"] gives "delete from [A];delete from [B];", and no tables give no
        /// statements. The square brackets quote each name as a SQL Server identifier.
        /// </summary>
        private static string BuildTableSql(IEnumerable<string> tablesToDelete)
        {
            string s = "";
            foreach (var table in tablesToDelete)
            {
                s += $"delete from [{table}];";
            }
            return s;
        }

        /*
         * Simple pseudo code
         * 
         *  while tables remain
         *      get leaf tables
         *      add to delete list
         *      remove leaf tables from all tables remaining
         *      remove relationships where leaf table is the foreign key        
         */
        private static string[] BuildTableList(ICollection<string> allTables, ICollection<Relationship> allRelationships)
        {
            // Peels the dependency graph from the outside in: each round takes the tables that no
            // remaining relationship references. For example, with Invoice referenced by
            // InvoiceItem, round one finds only InvoiceItem and removes it with its relationship.
            // Round two then finds Invoice, giving [InvoiceItem, Invoice].
            List<string> result = new List<string>();
            while (allTables.Any())
            {
                // A leaf is any remaining table that is not named as the referenced side of a
                // remaining relationship. Relationships come from the whole database, so one whose
                // referencing table is not in allTables is never removed. That relationship keeps
                // its referenced table from ever becoming a leaf.
                var leaves = allTables.Except(allRelationships.Select(rel => rel.PrimaryKeyTable)).ToArray();
                // No leaf while tables remain means a cycle, a self-reference or a reference from
                // a table outside the list. The remaining tables are appended and the whole
                // result, earlier leaves included, is sorted by name, so the returned order is
                // then alphabetical.
                if (leaves.Length == 0)
                {
                    result.AddRange(allTables);
                    result = result.OrderBy(o => o).ToList();
                    break;
                }
                else
                {
                    result.AddRange(leaves);
                }

                // Remove leaves
                foreach (var leafTable in leaves)
                {
                    // Dropping the relationships whose referencing table is this leaf is what lets
                    // the tables it pointed to become leaves in the next round. Both collections
                    // passed in are changed in place.
                    allTables.Remove(leafTable);
                    foreach (var rel in allRelationships.Where(rel => rel.ForeignKeyTable == leafTable).ToArray())
                    {
                        allRelationships.Remove(rel);
                    }
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Reads every foreign key in the SQL Server database from the sysforeignkeys and
        /// sysobjects catalog views: rkeyid is the referenced object and fkeyid the referencing
        /// one. A table with several keys to the same parent yields several rows, which
        /// BuildTableList handles by removing all matching relationships at once.
        /// </summary>
        private static IList<Relationship> GetRelationships(ISession session)
        {
            var sql =
            @"select
			so_pk.name as PrimaryKeyTable
		,   so_fk.name as ForeignKeyTable
		from
			sysforeignkeys sfk
				inner join sysobjects so_pk on sfk.rkeyid = so_pk.id
				inner join sysobjects so_fk on sfk.fkeyid = so_fk.id
		order by
			so_pk.name
		,   so_fk.name";

            return session.CreateSQLQuery(sql).SetResultTransformer(NHibernate.Transform.Transformers.AliasToBean(typeof(Relationship))).List<Relationship>();
        }

        /// <summary>
        /// Returns a fixed list of table names, not one read through the session, sorted by name.
        /// The names are compared by exact string equality against the sysobjects names from
        /// GetRelationships.
        /// </summary>
        private static IList<string> GetAllTables(ISession session)
        {
            List<string> allTables = new List<string>();
            allTables.Add("VoucherVO");
            allTables.Add("VoucherItemVO");
            allTables.Add("VoucherChequeVO");
            allTables.Add("UserTrackerVO");
            allTables.Add("TimeSheetEmployeeLogVO");
            allTables.Add("TeacherVO");
            allTables.Add("StockTransferVO");
            allTables.Add("StockTransferItemVO");
            allTables.Add("ScheduleRecurringVO");
            allTables.Add("SalaryOnceOffVO");
            allTables.Add("SalaryOnceOffItemVO");
            allTables.Add("SalaryCalculationVO");
            allTables.Add("SalaryElementCalcEmployeeVO");
            allTables.Add("RecurringTaskVO");
            allTables.Add("ReconciliationVO");
            allTables.Add("ReconciliationTeacherVO");
            allTables.Add("OrderVO");
            allTables.Add("OrderItemVO");
            allTables.Add("OrderCostCenterVO");
            allTables.Add("ItemBalanceVO");
            allTables.Add("MaintenanceRequestVO");
            allTables.Add("MaintenanceJobDetailsVO");
            allTables.Add("MaintenanceJobInvoiceVO");
            allTables.Add("MaintenanceJobStageVO");
            allTables.Add("MaintenanceJobVO");
            allTables.Add("MaintenanceJobVoucherVO");
            allTables.Add("MaintenanceRequestKindVO");
            allTables.Add("MaintenanceStageItemVO");
            allTables.Add("MaintenanceContractVO");
            allTables.Add("MaintenanceContractVoucherVO");
            allTables.Add("MaintenanceContractOrderVO");
            allTables.Add("MaintenanceContractKindVO");
            allTables.Add("MaintenanceContractInvoiceVO");
            allTables.Add("MaintenanceContractConditionVO");
            allTables.Add("LoyaltyPointVO");
            allTables.Add("LeaseVO");
            allTables.Add("ItemSerialNumberVO");
            allTables.Add("ItemExpiryDateOutVO");
            allTables.Add("ItemExpiryDateOutDetailVO");
            allTables.Add("ItemExpiryDateInVO");
            allTables.Add("InvoiceVoucherVO");
            allTables.Add("InvoiceVO");
            allTables.Add("InvoiceItemVO");
            allTables.Add("InvoiceItemSubscriptionVO");
            allTables.Add("InvoiceItemSourceVO");
            allTables.Add("InvoiceItemMovementVO");
            allTables.Add("FollowupVO");
            allTables.Add("FileVO");
            allTables.Add("EntityDeletedReasonVO");
            allTables.Add("DocumentVO");
            allTables.Add("DepreciationVO");
            allTables.Add("CashUpVO");
            allTables.Add("AccountAllocationVO");
            allTables.Add("AccountAllocationItemVO");


            // OrderBy followed by ToList produces a new list, so the removals BuildTableList makes
            // do not touch the list built above.
            return allTables.OrderBy(o => o).ToList();
        }
    }
}
