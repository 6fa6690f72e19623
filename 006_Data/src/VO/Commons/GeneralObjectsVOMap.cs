/*
 * Stores an audited report definition and maps it for NHibernate. ReportVO holds print, email and
 * template settings plus the stored report file, and ReportMap maps these to columns, an eager
 * template reference and an eager receivers collection.
 */
using System;
using System.Collections.Generic;
using Data.Mapping;
using NHibernate.Envers.Configuration.Attributes;

namespace Data.VO.Commons
{
	#region Report
	[Audited]
	public class ReportVO : AppBaseEntity
	{
		/// <summary>
		/// Starts as an empty list, so new reports never hold null here.
		/// </summary>
		public virtual IList<ReportReceiverVO> ReportReceivers { get; set; } = new List<ReportReceiverVO>();

		public virtual int Number { get; set; }
		public virtual string FormID { get; set; }
		public virtual string Mode { get; set; }
		public virtual bool IsDefault { get; set; }
		public virtual bool SaveReportServer { get; set; }
		public virtual string ReportPath { get; set; }
		public virtual string PrinterName { get; set; }
		public virtual Int16 CopiesNumber { get; set; }
		public virtual bool TimesByQuantity { get; set; }
		/// <summary>
		/// New reports show the dialog unless set otherwise.
		/// </summary>
		private bool _showDialog = true;
		public virtual bool ShowDialog { get { return _showDialog; } set { _showDialog = value; } }
		public virtual bool IsProperty { get; set; }
		public virtual Guid? PropertyId { get; set; }
		public virtual bool SendToCustomerSupplier { get; set; }
		public virtual bool SendToEmployee { get; set; }
		public virtual string EmailTo { get; set; }

		public virtual byte[] ReportFile { get; set; }

		public virtual TemplateVO Template { get; set; }
	}

	public class ReportMap : EntityBaseMapping<ReportVO>
	{
		public ReportMap()
			: base()
		{
			Map(e => e.Number).Index("ReportVO_Number");
			Map(e => e.FormID).Index("ReportVO_FormID").Not.Nullable();
			Map(e => e.IsDefault);
			Map(e => e.ReportPath).Not.Nullable();
			Map(e => e.Mode);
			Map(e => e.PrinterName);
			Map(e => e.CopiesNumber);
			Map(e => e.TimesByQuantity);
			Map(e => e.ShowDialog);
			Map(e => e.IsProperty);
			Map(e => e.PropertyId);

			Map(x => x.SaveReportServer);
			Map(x => x.EmailTo);
			Map(x => x.SendToCustomerSupplier);
			Map(x => x.SendToEmployee);
			// The maximum length lets the column hold large report files.
			Map(x => x.ReportFile).Length(Int32.MaxValue);
			// Saving or deleting a report never cascades to its template.
			References(x => x.Template, "Template").Not.LazyLoad().Cascade.None();
			// Receivers removed from the list are deleted; because the mapping is inverse, each
			// receiver's own report reference sets its "Report" key.
			HasMany(e => e.ReportReceivers).KeyColumn("Report").Not.LazyLoad().Cascade.AllDeleteOrphan().Inverse().Not.KeyNullable().Not.KeyUpdate().BatchSize(25);
		}
	}
	#endregion
}
