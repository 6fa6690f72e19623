/*
 * Tracks NHibernate activity and entity changes through process-wide static state. Statement
 * preparation and transaction begin raise OperationStarted. Transaction completion, entity
 * post-load and collection recreation raise OperationCompleted. Saves of certain entity types
 * record their id in entityId, and dirty flushes append old and new values of changed properties
 * to DirtyProperties. Because the events and fields are static, every listener instance and every
 * session shares them.
 */
#nullable disable
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using NHibernate;
using NHibernate.Event;
using NHibernate.SqlCommand;
using NHibernate.Type;
using Data.VO.Accounts;
using System.Threading.Tasks;
using System.Threading;
using Data.VO.Commons;
using Data.VO.Store;
using Data.VO.RealEstate;
using Data.VO.Construction;
using Data.VO.HR;
using Data.VO.HR.Vacation;
using Data.VO.Accounts.Cashup;
using Data.VO.Store.Manufacturing;
using Data.VO.HR.Salary;

namespace Data.DAO.Commons.NHListener
{
	public class AuditableListener : EmptyInterceptor, IPostLoadEventListener, IPostCollectionRecreateEventListener
	{
		/// <summary>
		/// Static, so a subscriber hears notifications from every listener instance, not just one
		/// session's.
		/// </summary>
		public static event EventHandler OperationStarted;
		public static event EventHandler OperationCompleted;
		/// <summary>
		/// Overwritten by each save of one of the entity types listed in OnSave, so it holds only
		/// the latest such id across all sessions.
		/// </summary>
		public static Guid entityId;
		/// <summary>
		/// Entries are only appended here, never removed, so a consumer that wants the changes of
		/// one flush must clear it itself.
		/// </summary>
		public static StringBuilder DirtyProperties = new StringBuilder();


		/// <summary>
		/// Runs for each SQL statement NHibernate prepares, so OperationStarted can fire many times
		/// within one transaction; the SQL passes through unchanged.
		/// </summary>
		public override SqlString OnPrepareStatement(SqlString sql)

		{

			OnOperationStarted();
			return base.OnPrepareStatement(sql);

		}
		public virtual void OnOperationStarted()
		{


		    OperationStarted?.Invoke(this, EventArgs.Empty);

        }

        public virtual void OnOperationCompleted()
		{

			OperationCompleted?.Invoke(this, EventArgs.Empty);

        }


		public override void AfterTransactionCompletion(NHibernate.ITransaction tx)
		{
			OnOperationCompleted();
			base.AfterTransactionCompletion(tx);
		}

		public override void AfterTransactionBegin(NHibernate.ITransaction tx)
		{
			OnOperationStarted();
			base.AfterTransactionBegin(tx);
		}


		public override void SetSession(ISession session)
		{

			base.SetSession(session);
		}
        #region noneGnerericinflashEntity
        public void OnMerge(MergeEvent mergeEvent)
        {
			if (mergeEvent.Original != null)
			{
				// The cast throws InvalidCastException when Original is not an EntityBase.
				var entityEvent = (EntityBase)mergeEvent.Original;
			}
		}

        public void OnMerge(MergeEvent @event, IDictionary copiedAlready)
        {

        }

       
        #endregion
        public override bool OnSave(object entity, object id, object[] state, string[] propertyNames, IType[] types)
		{
			if (entity is InvoiceVO || entity is OrderVO || entity is VoucherVO || entity is ItemVO || entity is CashUpVO
   || entity is LeaseVO || entity is CostCenterVO || entity is ProjectVO || entity is ReportVO || entity is ManufacturingInvoiceVO || entity is SalaryCalculationVO || entity is VacationOrderVO ||entity is CustomerSupplierVO)
			{
				// The cast requires the identifier to be a Guid; any other id type throws here.
				entityId = (Guid)id;

			}
			// Returning false tells NHibernate the state array was not modified.
			return false;
		}

		public override bool OnFlushDirty(object entity, object id, object[] currentState, object[] previousState, string[] propertyNames, IType[] types)
		{

			AccountVO ac = entity as AccountVO;
			// Throwing aborts the flush, so an account with Code 0 or below cannot be updated
			// through this session.
			if (ac != null && ac.Code < 1)
			{
				throw new Exception("account Code must be greater than zero");
			}
			for (int i = 0; i < currentState.Length; i++)
			{

				// previousState can be null, as for a detached entity being updated; then nothing
				// is recorded. Values compare with object.Equals, so reference types without an
				// Equals override count as changed whenever the instance differs.
				if (previousState != null && !object.Equals(currentState[i],previousState[i]))
				{
					// Changes to or from null are skipped and leave no entry.
					if (currentState[i] != null && previousState[i] != null)
					{
						var previousUser = previousState[i] as UserVO;
						if (previousUser != null)
						{
							var currentUser = currentState[i] as UserVO;
							if (currentUser != null)
							{
								// Users are described by Name rather than ToString, e.g.
								// "property: Owner From: Ann To: Bob, ".
								DirtyProperties.Append($"property: {propertyNames[i]} From: {previousUser.Name} To: {currentUser.Name}, ");
								continue;
							}
						}


						// Other values use ToString, e.g. Status 1 changed to 2 appends
						// "(property: Status From: 1 To: 2), ".
						DirtyProperties.Append($"(property: {propertyNames[i]} From: {previousState[i]} To: {currentState[i]}), ");
					}

				}


			}


			return false;
		}

		public void OnSaveOrUpdate(SaveOrUpdateEvent @event)
		{
			
		}

        public Task OnSaveOrUpdateAsync(SaveOrUpdateEvent @event, CancellationToken cancellationToken)
        {
			
			return null;
		}

        /// <summary>
        /// Each loaded entity raises OperationCompleted, so a query returning many rows fires it
        /// many times.
        /// </summary>
        public void OnPostLoad(PostLoadEvent @event)
        {
			OnOperationCompleted();
        }

        public Task OnPostRecreateCollectionAsync(PostCollectionRecreateEvent @event, CancellationToken cancellationToken)
        {
			OnOperationCompleted();
			return Task.CompletedTask;
		}

        public void OnPostRecreateCollection(PostCollectionRecreateEvent @event)
        {
			OnOperationCompleted();
		}
    }

    public static class ConfigurationExtensions
	{
		public static NHibernate.Cfg.Configuration RegisterDisableAutoDirtyCheckListeners(
				this NHibernate.Cfg.Configuration configuration)
		{
			var auditableListener = new AuditableListener();
			var listeners = configuration.EventListeners;

			return configuration;
		}
	}
}
