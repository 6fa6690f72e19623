/*
 * Builds business-rule exceptions whose text pairs a caller message with a catalogue message
 * looked up by number through MessageDAO. Each constructor fetches that detail text when the
 * exception is created and stores the number in HResult, which ExceptionVO later reads to name the
 * error. The nested MessageNumber enum gives names to the catalogue numbers. Message joins the two
 * parts, so a handler gets both the specific message and the shared catalogue text.
 */
using Data;
using Data.DAO.Commons;
using Data.VO;
using NHibernate.Persister.Entity;
using System;

using System.Text.RegularExpressions;

namespace Business
{
    public class BEException : Exception
    {
        // Constructors

        public BEException() { }

        // Properties

        public override string Message
        {
            // Joins both parts with a newline; after the parameterless constructor both are null,
            // and null concatenates as empty, so Message is just "\n".
            get => MainMessage + "\n" + DetailMessage;
        }
        /// <summary>
        /// Caller-supplied text, specific to the failing operation; set from the constructor
        /// message argument.
        /// </summary>
        public string MainMessage { get; set; }

        /// <summary>
        /// Catalogue text looked up from MessageDAO by the message number at construction time.
        /// </summary>
        public string DetailMessage { get; set; }

       

        /// <summary>
        /// Raw-number overload for catalogue entries without an enum name; the number is also
        /// stored in HResult so ExceptionVO can recover it.
        /// </summary>
        public BEException(string message, int messageNumber) : base(message)
        {
            MessageDAO messageDAO = new MessageDAO();
            MainMessage = message;
            // The lookup runs inside the constructor, so creating the exception queries MessageDAO
            // before it is thrown.
            DetailMessage = messageDAO.GetMessage(messageNumber);
            this.HResult = messageNumber;
        }

       /// <summary>
       /// Enum overload; casts to the same integer that the raw-number overload would receive, so
       /// both give the same DetailMessage and HResult for a given number.
       /// </summary>
       public BEException(string message, MessageNumber messageNumber) : base(message)
        {
            MessageDAO messageDAO = new MessageDAO();
            MainMessage = message;
            DetailMessage = messageDAO.GetMessage((int)messageNumber);
            this.HResult = (int)messageNumber;
        }

        /// <summary>
        /// Deletes every numbered placeholder; for example "Code {0} exists" becomes "Code
        /// exists", with the two spaces around the removed placeholder kept.
        /// </summary>
        private string RemoveFormat(string formattedMessage)
        {
            return Regex.Replace(formattedMessage, @"\{\d+\}", "");
        }

        /// <summary>
        /// Throws when fewer arguments than placeholder matches are passed; each match counts, so
        /// "{0} or {0}" counts 2 and needs two arguments.
        /// </summary>
        private void ValidateParameters(string formattedMessage, params object[] parameters)
        {
            // Only braces around digits match; text such as "{name}" is not counted.
            int placeholderCount = Regex.Matches(formattedMessage, @"\{\d+\}").Count;
            if (parameters.Length < placeholderCount)
                throw new ArgumentException($"Insufficient parameters. Expected {placeholderCount}, but got {parameters.Length}.");
        }

        /// The enum `MessageNumber` below should be used when throwing
        /// exception
        public enum MessageNumber
        {
            /// <summary>
            /// Each value is the key MessageDAO uses for the catalogue text, so changing a number
            /// changes which message is shown; numbers are not contiguous.
            /// </summary>
            CodeExist = 1,
            NameIsExist = 2,
            AccountCanNotDeleted = 3,
            AccountHasmovement = 4,
            CanNOTDeleteDefaultProperty = 5,
            CanNOTDeleteHaveDependencies = 6,
            VoucherUnpost = 7,
            VoucherPost = 8,
            NumerExist = 9,
            CostOrStockAccountISNOTSelected = 10,
            /// <summary>
            /// Shares value 2 with NameIsExist, so both names fetch the same catalogue text and set
            /// the same HResult.
            /// </summary>
            VacationOrderExist = 2,
            AddClient = 14,
            OnlyOneIsDefault = 16,
            SelectParent = 17,
            NoPriceForItem = 22,
            NoQuantityInStock = 24,
            GroupNotExist = 36,
            NoEmployee = 51,
            BarCodeLength = 66,
            DeleteAmortizationFirst = 67,
            ItemHasMovement = 68,
            PasswordIsExist=69,
            ControlWidth = 70,
            CustomerSupplierWithReceivablePayableOnly = 71,
            FinancialYearRange = 72, // FinancialYearRange, start and end year date
            FinancialYearStartBigger = 73, //الرجاء أدخال تاريخ نهاية السنة المالية أكبر من تاريخ بداية السنة المالية" 
            FinancialYearOneCurrent = 74, //لجهة مالية واحدة لا يمكن ان يكن هناك سنة مالية اكثر من واحدة
            InValidEmailAddress = 75,
            RepresentativeIsNull = 76,
            CommissionPriceIsZero = 77,
            NoteIsNull = 78,
            FromDateSmallerThanToDate = 79,//يجب أن يكون "من تاريخ" أصغر من "إلى تاريخ",
            NumberDaysMustNotBeLonger = 80,
            RealEstateUnitIsNotAvailable = 81,
            MustBeGreaterThanZero = 82,
            SelectType = 83,
            SelectAccount = 84,
            NoteIsLong = 85,
            NoMaintenanceContractKindLeft = 86,
            NoDefaultAccount = 87,
            OneEmpolyeeOnly = 88,
            TimeInOutClashes = 89,
            NoDuplicate = 90,
            NoLogOut = 91,
            NoAmountReceived = 92,
            QuantityHasBeenSold = 93, // You can NOT have sold quantity and modify to lesser quantity,
            ExpiryItemIsNull = 94,
            FieldIsNull = 95,
            AmountMustBeEqualTo = 96,
            NoOrders = 97,
            PropertyMustBeCorrespond = 98, //     "قيمة الخاصية لكل مادة يجب أن تطابق نفس الخاصية في صفحة استقبال المادة",
            DeleteMustBeDoneByDescendingOrder = 99,//   "يجب أن يتم الحذف بالمعدود لأخر رقم فاتورة "
            TheAmountMustBeGreaterThan = 100,
            CalculationCompleted = 101,
            ItemHasNoExpiryFeature = 102,
            DaysRequestedGreaterThanBalance = 103,
            NoUser = 104,
            NoteIsDuplicated = 105,
            IsOnHold = 106,
            DeletedChecksCannotBeCollected=107,
            CostCenterIsNull = 108,
            DateLessThan = 109,
            NewPriceIsEqualTheCurrentPrice = 110,
            TransactionMustBeSavedFirst = 111,
            NotExsistInProperty = 112,
            ObjectDoesnotExsit = 113,
            OrderExsitForOrderCanceled = 115,
            ShiftExceeds24Hours = 116, //"لا يمكن أن يتعدى الدوام 24 ساعة
            InvalidFormat = 117,
            SettingsNotConfigured = 118,
            GridIsEmpty = 119,
            UserHasNoPermission = 120,
            QuantityExceedsAvailable = 121,
            CodeIsRequired = 122,
            FieldIsRequired = 123,
            ParentMustBeMain = 124,
            ItemOrStoreAlreadyExist = 125,
            // Catalogue messages of MessageBE that had no name here.
            MustBeOneUnitWithConversionRate = 11,
            UserNameIsRequired = 15,
            NoItemInserted = 18,
            NoClientSelected = 20,
            StoreIsNull = 21,
            UnitIsNull = 25,
            DebitCreditNotEqual = 28,
            AcountIsNull = 29,
            OppositeAccountIsNull = 30,
            NoRowToSave = 31,
            DiscountAccountIsNull = 32,
            DebitCreditZero = 33,
            ChequesAmountDifferent = 34,
            ClassNotSelected = 35,
            NameIsEmpty = 37,
            DepreciationDateInRange = 39,
            DepreciationAmountGreaterThanFixedAsset = 40,
            DepreciatedAmountGreatherThanOriginalAmount = 41,
            CanNotDeleteMiddleDepreciation = 42,
            AssetIsSold = 43,
            WrongPercentageValue = 44,
            ColorIsNull = 46,
            SizeIsNull = 47,
            StockTransferStoreToEqualStoreFrom = 48,
            LeaseNotFinalized = 49,
            LeaseWithoutRealEstateUnit = 50,
            MandatoryDepartment = 52,
            EmployeeIDAlreadyExists = 53,
            SalaryCalculatedForMonth = 56,
            NoSerialNumberOrQuantityWrongSelected = 57,
            DepreciationPercentageMustNotZero = 58,
            NullAccountIsNotAllowedSerialNumbers = 61,
            InvoiceVoucheraccouontNeedMoreThanOneAccount = 63,
            InvoicesAmountLBiggerThenVoucherAmount = 64,
            InvoicesAmountLBiggerThenInvoiceAmount = 65,
            CantSaveWithNoSubAccount = 60,
            PropertyNotSelected = 38,
            AccountCreditIsNull = 19,
            AccountDebitIsNull = 26,
            ParentCanNotBeTheSameItem = 126,
            AccountAllocatorOutOfPercentageLimt = 127,
            TransactionIsRefused = 128,
            RecordLocked = 129,
        }
    }
}
