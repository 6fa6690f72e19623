using System;
using System.Collections.Generic;
using Data.VO;
using Data.VO.Commons;
using NHibernate.Envers.Configuration.Attributes;
using Data.VO.Resources;
using Data.DAO.Commons;
using Data.VO.Accounts;

namespace Data.VO.HR.HRCommon
{
    [Audited]
    public class DocumentVO : AppBaseEntity
    {
        [DescriptionResourceClass(typeof(LocalResources))]
        public enum Kinds
        {
            [DescriptionResourceKey("TemplateVO_Kinds_All")]
            All,

            [DescriptionResourceKey("BranchVO_Types_Company")]
            Company,

            [DescriptionResourceKey("DocumentVO_Kinds_Employee")]
            Employee,

            [DescriptionResourceKey("CustomerSupplierVO_Customer")]
            Customer,

            [DescriptionResourceKey("CustomerSupplierVO_Supplier")]
            Supplier
        }

        [DescriptionResourceClass(typeof(LocalResources))]
        public enum Statuses
        {
            [DescriptionResourceKey("DocumentVO_Statuses_Active")]
            Active,

            [DescriptionResourceKey("DocumentVO_Statuses_Expired")]
            Expired,

            [DescriptionResourceKey("DocumentVO_Statuses_Renewed")]
            Renewed,

            [DescriptionResourceKey("DocumentVO_Statuses_Cancel")]
            Cancel
        }

        /// <summary>
        /// Backing field for Status; the setter stores the value it is given.
        /// </summary>
        private Statuses _status;

        public virtual int Number { get; set; }
        public virtual string Code { get; set; }
        public virtual string DocumentCode { get; set; }
        public virtual AccountVO.NodeTypes NodeType { get; set; }
        public virtual DateTime IssueDate { get; set; } = DateTime.Now;
        /// <summary>
        /// Issue and expiry both default to now, so a new document reads as expired until
        /// ExpiryDate is moved into the future.
        /// </summary>
        public virtual DateTime ExpiryDate { get; set; } = DateTime.Now;

        public virtual string IssuePlace { get; set; }

        public virtual byte[] Photo { get; set; }
        public virtual IList<FileVO> Files { get; set; } = new List<FileVO>();
        public virtual string Note { get; set; }

        /// <summary>
        /// The setter stores the incoming value. Renewed and Cancel are returned as stored; an
        /// Active or Expired status is derived from ExpiryDate on read. An expiry at or before now
        /// reads as Expired and a later expiry reads as Active.
        /// </summary>
        public virtual Statuses Status
        {
            get
            {
                if (this._status == Statuses.Renewed || this._status == Statuses.Cancel)
                {
                    return this._status;
                }
                else if (ExpiryDate <= DateTime.Now)
                {
                    return Statuses.Expired;
                }
                else
                {
                    return Statuses.Active;
                }
            }
            set
            {
                this._status = value;
            }
        }
        public virtual Kinds Kind { get; set; }
        public virtual string StatusDescription
        {
            // Localized text for the stored Status through its resource attribute.
            get => DataHelper.GetDescriptionResource(this.Status);
        }

        public virtual DocumentVO Parent { get; set; }
        public virtual DocumentVO PreviousDocument { get; set; }
        public virtual EmployeeVO Employee { get; set; }
        public virtual CustomerSupplierVO CustomerSupplier { get; set; }
        public virtual CostCenterVO CostCenter { get; set; }
        public virtual HRDictionaryVO DocumentType { get; set; }
    }
}
