/*
 * Defines the employee data the API returns and accepts, plus AutoMapper maps from the data
 * layer's EmployeeVO and HRDictionaryVO. A returned employee nests its department as an
 * HRDictionaryDTO. The add and edit bodies name the department only by DepartmentCode, so turning
 * that code into a department is left to the code that handles them.
 */
using AutoMapper;
using Data.VO.HR;

namespace DTO.Models.HR
{
    public class HRDictionaryDTO : DTOBaseWithName
    {
        public string Code { get; set; }
        /// <summary>
        /// Uses HRDictionaryVO's own enum type, and no text description is mapped for it, unlike
        /// the Description members of the store models.
        /// </summary>
        public HRDictionaryVO.EntityKinds EntityKind { get; set; }
    }

    public class EmployeeDTO : DTOBaseWithName
    {
        public string Code { get; set; }
        public int Number { get; set; }
        public string EmployeeID { get; set; }
        public DateTime? IDExpiry { get; set; }
        public string SurName { get; set; }
        public string Note { get; set; }
        public EmployeeVO.MaritalStatuses MaritalStatus { get; set; }
        public EmployeeVO.Genders Gender { get; set; }
        public DateTime DateOfBirth { get; set; }
        public DateTime JoiningDate { get; set; }
        public string IBAN { get; set; }
        public string BankAccountNumber { get; set; }
        public HRDictionaryDTO Department { get; set; }
    }

    /// <summary>
    /// The department is sent by code; an empty code or a number of 0 keeps the generated one.
    /// </summary>
    public class EmployeeAdd : AddBaseWithName
    {
        public string Code { get; set; }
        public int Number { get; set; }
        public string EmployeeID { get; set; }
        public DateTime? IDExpiry { get; set; }
        public string SurName { get; set; }
        public string Note { get; set; }
        public EmployeeVO.MaritalStatuses MaritalStatus { get; set; }
        public EmployeeVO.Genders Gender { get; set; }
        public DateTime DateOfBirth { get; set; }
        public DateTime JoiningDate { get; set; }
        public string IBAN { get; set; }
        public string BankAccountNumber { get; set; }
        public string DepartmentCode { get; set; }
    }

    /// <summary>
    /// The empty body means an edit takes exactly the fields of an add, DepartmentCode included,
    /// and adds no Id of its own.
    /// </summary>
    public class EmployeeEdit : EmployeeAdd
    {
    }

    public class EmployeeGet : GetBase
    {
    }

    public class EmployeeSearch : SearchPagedBase
    {
    }

    public class HRDictionaryProfile : Profile
    {
        public HRDictionaryProfile()
        {
            CreateMap<HRDictionaryVO, HRDictionaryDTO>();
        }
    }

    public class EmployeeProfile : Profile
    {
        public EmployeeProfile()
        {
            // Copies members by matching name, so Department is filled through the HRDictionaryVO
            // map above when EmployeeVO's department is of that type.
            CreateMap<EmployeeVO, EmployeeDTO>();
        }
    }
}
