using Data.Mapping;

namespace Data.VO.Commons
{
    /// <summary>A patient, as the selection lookups list them.</summary>
    public class PatientVO : AppBaseEntityWithCode { }

    /// <summary>A technician who carries out maintenance work; a cleared one is no longer offered.</summary>
    public class TechnicianVO : AppBaseEntityWithCode
    {
        public virtual bool IsCleared { get; set; }
    }

    /// <summary>A type of business partner; a cleared one is no longer offered.</summary>
    public class PartnerTypeVO : AppBaseEntityWithCode
    {
        public virtual bool IsCleared { get; set; }
    }

    /// <summary>A named group of users.</summary>
    public class UserGroupVO : AppBaseEntityWithCode { }

    public class PatientMap : EntityWithNameAndUserEditedCreatedDateMapping<PatientVO>
    {
        public PatientMap()
        {
            Map(e => e.Code);
            Map(e => e.Number);
        }
    }

    public class TechnicianMap : EntityWithNameAndUserEditedCreatedDateMapping<TechnicianVO>
    {
        public TechnicianMap()
        {
            Map(e => e.Code);
            Map(e => e.Number);
            Map(e => e.IsCleared);
        }
    }

    public class PartnerTypeMap : EntityWithNameAndUserEditedCreatedDateMapping<PartnerTypeVO>
    {
        public PartnerTypeMap()
        {
            Map(e => e.Code);
            Map(e => e.Number);
            Map(e => e.IsCleared);
        }
    }

    public class UserGroupMap : EntityWithNameAndUserEditedCreatedDateMapping<UserGroupVO>
    {
        public UserGroupMap()
        {
            Map(e => e.Code);
            Map(e => e.Number);
        }
    }
}
