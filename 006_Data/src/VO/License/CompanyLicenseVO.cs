namespace Data.VO.License
{
    /// <summary>A licence request of a device, kept in the central company database (see CompanyRepositoryBase).</summary>
    public class CompanyLicenseVO : AppBaseEntity
    {
        public enum ApprovedStatuses { All, Approved, Pending }

        public virtual string DeviceId { get; set; }
        public virtual bool IsApproved { get; set; }
    }
}
