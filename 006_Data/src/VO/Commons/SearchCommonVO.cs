/*
 * Declares the enums that name what a search or selection lookup targets. SearchKinds is a long
 * flat list of account, customer, store, item, tax, real estate, HR, maintenance and other entity
 * kinds. SearchClearedItems is the show-or-hide switch for cleared records. SelectionKinds is a
 * short list whose first three members carry description keys resolved against LocalResources. No
 * member sets a value, so every member's number is its position in its enum.
 */
using System.Threading.Tasks;
using Data.VO.Accounts;
using Data.VO.Resources;

namespace Data.VO.Commons
{
    /// <summary>
    /// Members are numbered by position from AccountsMain at 0, and blank lines and comments skip
    /// no numbers: MaintenanceStage is 16, AccountAllocation 17, WebMenu 149, CustomerSupplier 150
    /// and Pharmacy 175, so adding a member anywhere but the end shifts every number after it.
    /// </summary>
    public enum SearchKinds
    {
        AccountsMain,
        Accounts,
        AccountsMainSub,
        MaintenanceKindMain,
        MaintenanceElementMain,
        MaintenancePartMain,
        MaintenanceModelMain,
        MaintenanceDefectiveMain,
        MaintenanceKindSub,
        MaintenanceElementSub,
        MaintenancePartSub,
        MaintenanceModelSub,
        MaintenanceDefectiveSub,
        MaintenanceContractProperty,
        MaintenanceRequestProperty,
        MaintenanceRequest,
        MaintenanceStage,

        AccountAllocation,
        AccountsFinal,
        Currency,
        Customer,
        CustomerSubIncludeLeads,
        CustomerRoot,
        Bus,
        CustomerMain,
        Supplier,
        SupplierSubIncludeLeads,
        SupplierMain,
        Representative,
        Landlord,
        Sender,
        Receiver,
        CostCentersMain,
        ProjectMainAndSubs,
        ProjectSubs,
        CostCentersSub,
        CostCentersAll,
        Users,
        PaymentVoucherNote,
        ReceiptVoucherNote,
        EntryVoucherNote,
        WhatsApp,
        SMSTemplate,
        TemplateMain,
        TemplateEmailSub,
        InvoicesNote,
        MaintenanceRequestNote,
        OrdersNote,
        AllVouchersNote,
        ContractConditionNote,
        AllNote,
        /// <summary>
        /// branch, and shift further down, keep their lower-case spellings and must be named
        /// exactly so, as SearchKinds.branch and SearchKinds.shift.
        /// </summary>
        branch,
        StoreMain,
        StoreSub,
        GroupMain,
        ShelfMain,
        ShelfSub,
        ItemGroup,
        ItemClass,
        ItemColor,
        ItemSize,
        ItemUnit,
        Item,
        ItemShelf,
        ItemAddOns,
        ItemRaw,
        Bank,
        PurchaseTax,
        SaleTax,
        PurchaseSaleTax,
        SalaryTax,
        PropertyTax,
        MenuPage,
        MenuGroup,
        MenuItem,
        Contact,
        MaintenanceContract,
        FixedAssetMain,
        FixedAssetSub,
        AmortizationMain,
        VoucherProperty,
        VoucherPropertyReceipt,
        VoucherPropertyPayment,
        VoucherPropertyEntry,
        InvoiceProperty,
        TransferProperty,
        InvoicePropertySale,
        InvoicePropertySaleOnly,
        InvoicePropertySaleOnly_Manufacturing,
        InvoicePropertyReturnSale,
        InvoicePropertyReturnPurchase,
        InvoicePropertyPurchase,
        InvoicePropertyPurchaseOnly_Manufacturing,
        InvoicePropertyPurchaseOnly,
        OrderProperty,
        OrderPropertySale,
        OrderPropertyPurchase,
        RequestPropertySale,
        RequestPropertyPurchase,
        RequestProperty,
        RealEstateMainSub,
        RealEstateMain,
        RealEstateSub,
        RealEstateSubWithKind,
        RealEstateUnitType,
        RealEstateUnitSub,
        RealEstateAvailableUnitSub,
        Nationality,
        HRDictionary,
        HRDictionaryDepartmentSub,
        HRDictionaryProfessionSub,
        HRDictionaryDocumentTypeSub,
        HRDictionaryOnceOffAllowanceSub,
        HRDictionaryOnceOffDeductionSub,
        HRDictionarySkillsSub,
        AllowanceAndDeduction,
        /// <summary>
        /// Related kinds are not numbered side by side: Employee is 116 while EmployeeTree,
        /// declared near the end, is 172.
        /// </summary>
        Employee,
        EmployeeActive,
        EmployeeInVacation,
        DocumentMain,
        ItemSerialNumber,
        ReminderEntities,
        AttendanceYear,
        PropertyAll,
        Property_Invoice_Voucher,
        Classification_Customer_Main,
        Classification_Supplier_Main,
        Classification_Supplier_Sub,
        Classification_Employees_Main,
        Classification_Employees_Sub,
        Classification_LeaseUnit_Main,
        Classification_UnitFeature_Main,
        Classification_Brand_Main,
        Classification_Brand_Sup,
        LeaseUnits_Sub,
        Classification_Representative_Main,
        Vacation,
        VacationOrder,
        VacationRequest,
        OnceOffCalculation_Allowance,
        OnceOffCalculation_Deduction,
        OnceOffCalculation_EndOfService,
        OnceOffCalculation,
        FieldNames,
        CashUpProperty,
        Discount,
        shift,
        /// <summary>
        /// Naming a member Task does not clash with the imported System.Threading.Tasks.Task type,
        /// because the member is reached through the enum name, as SearchKinds.Task.
        /// </summary>
        Task,
        TaskType,
        WebMenu,
        // Kinds the selection lookups of ServerSelectBE dispatch on that no member above names.
        CustomerSupplier,
        Site,
        Store,
        Attribute,
        Vat,
        Voucher,
        Template,
        Classification,
        RealEstateContractTemplate,
        MaintenanceModule,
        MaintenanceRequestServiceType,
        SalesPerson,
        HREmployee,
        HRDocument,
        Techinician,
        PartnerType,
        UserGroup,
        Patient,
        // Kinds the web selection dialog and selectors name: hotel chains and hotels (with leads), the
        // employees beside their department tree, and the entities of the hospital, doctor and pharmacy users.
        Chain, ChainWithLeads, Hotel, HotelWithLeads, EmployeeTree, Hospital, Doctor, Pharmacy
    }
    /// <summary>Whether a lookup lists the records that were cleared (set aside) or hides them.</summary>
    public enum SearchClearedItems
    {
        /// <summary>
        /// Show is 0, so a field left unset or default(SearchClearedItems) means Show.
        /// </summary>
        Show,
        Hide
    }
    /// <summary>
    /// The attribute pairs LocalResources with the keys on Account, Customer and Supplier; Chain,
    /// Hotel and Employee carry no key.
    /// </summary>
    [DescriptionResourceClass(typeof(LocalResources))]
    public enum SelectionKinds
    {
        /// <summary>
        /// Numbers run 0 to 5 from Account and do not line up with SearchKinds, where Customer is
        /// 20 against 1 here, so converting between the two enums by number does not keep the
        /// meaning.
        /// </summary>
        [DescriptionResourceKey("Account")]
        Account,
        [DescriptionResourceKey("CustomerSupplierVO_Customer")]
        Customer,
        [DescriptionResourceKey("CustomerSupplierVO_Supplier")]
        Supplier,
        // The kinds the web selection dialog switches between.
        Chain, Hotel, Employee
    }
}
