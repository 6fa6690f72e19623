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
        /// Backing field for Status; the setter decides the stored value.
        /// </summary>
        private Statuses _status;

        public virtual int Number { get; set; }
        public virtual string Code { get; set; }
        public virtual string DocumentCode { get; set; }
        public virtual AccountVO.NodeTypes NodeType { get; set; }
        public virtual DateTime IssueDate { get; set; } = DateTime.Now;
        /// <summary>
        /// Issue and expiry both default to now, so a new document reads as expired unless
        /// ExpiryDate is moved into the future before Status is set.
        /// </summary>
        public virtual DateTime ExpiryDate { get; set; } = DateTime.Now;

        public virtual string IssuePlace { get; set; }

        public virtual byte[] Photo { get; set; }
        public virtual IList<FileVO> Files { get; set; } = new List<FileVO>();
        public virtual string Note { get; set; }

        /// <summary>
        /// The setter ignores the incoming value and derives the status from ExpiryDate. An expiry
        /// at or before now sets Expired and a later expiry sets Active. Renewed or Cancel are
        /// therefore never stored through this setter, and the status is fixed at the moment of
        /// assignment rather than on read.
        /// </summary>
        public virtual Statuses Status
        {
            get
            {
                return this._status;
            }
            set
            {
                if (ExpiryDate <= DateTime.Now)
                {
                    this._status = Statuses.Expired;
                }
                else if (ExpiryDate > DateTime.Now)
                {
                    this._status = Statuses.Active;
                }
                else
                {
                    this._status = value;
                }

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
