/*
 * Sends reminder e-mails and text messages when a voucher, invoice, order, lease, customer or
 * supplier, employee, document or salary run meets a trigger. ReminderEmail is a lazily built
 * singleton; initialising it loads the company e-mail settings into a shared MailUtility and
 * creates the ReminderDAO that ReminderSMS also reads through the static daoReminder field. For
 * that reason ReminderSMS.ReminderFire depends on ReminderEmail having been initialised. Both fire
 * methods map the entity's runtime type name to a kind, type and recipient, look up a matching
 * reminder, collect its receivers and send; SmsBody builds each text message.
 */
using Data.DAO;
using Data.DAO.Commons.Reminder;
using Data.DAO.RealEstate;
using Data.VO.Accounts;
using Data.VO.Commons.Reminder;
using Data.VO.HR;
using Data.VO.HR.Salary;
using Data.VO.RealEstate;
using Data.VO.Settings;
using Data.VO.Store;
using System;
using System.Collections;
using System.Text;
using System.Threading.Tasks;

namespace Data.Emailing.Reminder
{
    public sealed class ReminderEmail
    {
        /// <summary>
        /// Holds the comma-separated recipients for the current call; ReminderFireAsync clears it
        /// at the start of each run after the setup check.
        /// </summary>
        private StringBuilder receiverEmail = new StringBuilder();
        /// <summary>
        /// Public and static so ReminderSMS can use the same DAO; it is null until initialisation
        /// and again after Reset.
        /// </summary>
        public static ReminderDAO daoReminder;
        static MailUtility _mailUtility;
        /// <summary>
        /// volatile so the unlocked null check in the accessors sees an instance published by
        /// another thread, as the double-checked locking below relies on.
        /// </summary>
        private static volatile ReminderEmail instance;
        /// <summary>
        /// entityKind, entityType and isObjectReminder are per-call values set by the switch in
        /// ReminderFireAsync and read right after it.
        /// </summary>
        string entityKind;
        string entityType;
        bool isObjectReminder;

        private ReminderEmail() { }

        /// <summary>
        /// Loads the e-mail settings before any mail can go out. The MailUtility and DAO go into
        /// static fields, not into the new instance, so the instance itself holds no state from
        /// this.
        /// </summary>
        private static async Task<ReminderEmail> InitializeAsync()
        {
            var newInstance = new ReminderEmail();
            CompanySettingVO emailSetting = await (new Data.DAO.Settings.CompanySettingDAO()).getEmailSetting();
            _mailUtility = new MailUtility(emailSetting.Signature, emailSetting.SmtpHost,
                emailSetting.Port, emailSetting.Email, emailSetting.EmailPassword);

            daoReminder = new ReminderDAO();

            return newInstance;
        }

        /// <summary>
        /// Runs InitializeAsync on the thread pool through Task.Run and waits for it inside the
        /// lock, because a lock statement cannot contain await. The second null check stops a
        /// thread that waited on the lock from initialising again.
        /// </summary>
        public static async Task<ReminderEmail> GetInstanceAsync()
        {
            if (instance == null)
            {
                lock (syncRoot)
                {
                    if (instance == null)
                        instance = Task.Run(() => InitializeAsync()).GetAwaiter().GetResult();
                }
            }
            return instance;
        }

        /// <summary>
        /// Synchronous counterpart of GetInstanceAsync with the same double-checked creation, for
        /// callers that cannot await.
        /// </summary>
        public static ReminderEmail Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = Task.Run(() => InitializeAsync()).GetAwaiter().GetResult();
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Clears the instance and both static helpers under the same lock, so the next
        /// GetInstanceAsync or Instance call reloads the e-mail settings. ReminderSMS calls made in
        /// between find daoReminder null.
        /// </summary>
        public static void Reset()
        {
            lock (syncRoot)
            {
                instance = null;
                _mailUtility = null;
                daoReminder = null;
            }
        }
        public System.IO.MemoryStream AttachmentStream { get; set; }

        /// <summary>
        /// The whole body sits in a try block, so any failure is written to the console and logged
        /// against the entity instead of reaching the caller.
        /// </summary>
        public async Task ReminderFireAsync(ReminderVO.TriggerKinds triggerKind, EntityBase entity)
        {
            try
            {
            // Returns before any state is reset when the DAO reports no e-mail setup.
            if (!await daoReminder.IsEmailSetup())
            {
                return;
            }
            receiverEmail.Clear();
            isObjectReminder = false;
            // Removes "Proxy" from the runtime type name so a proxied entity reaches the same case
            // as the plain class; for example InvoiceVOProxy becomes InvoiceVO.
            string entityName = entity.GetType().Name.Replace("Proxy", "");
            string entityReceiverEmail = "";
            // EntryVoucher is only a starting value: every handled case overwrites it, and
            // unhandled types return before it is read.
            EntityEmailTemplate.EntityNames entityNameTemplate = EntityEmailTemplate.EntityNames.EntryVoucher;
            switch (entityName)
            {
                case "VoucherVO":
                    VoucherVO voucher = entity as VoucherVO;
                    entityKind = voucher.VoucherKind.ToString();
                    entityType = voucher.VoucherType.ToString();
                    // Payment and Receipt get their own templates; every other voucher kind falls
                    // back to EntryVoucher.
                    if (voucher.VoucherKind == VoucherVO.VoucherKinds.Payment)
                        entityNameTemplate = EntityEmailTemplate.EntityNames.PaymentVoucher;
                    else if (voucher.VoucherKind == VoucherVO.VoucherKinds.Receipt)
                        entityNameTemplate = EntityEmailTemplate.EntityNames.ReceiptVoucher;
                    else entityNameTemplate = EntityEmailTemplate.EntityNames.EntryVoucher;
                    break;
                case "InvoiceVO":
                    InvoiceVO invoice = entity as InvoiceVO;
                    entityKind = invoice.Kind.ToString();
                    entityType = invoice.Type.ToString();
                    entityReceiverEmail = invoice.CustomerSupplier?.Email;
                    // Each listed invoice kind maps to its own template; any kind not listed uses
                    // InvoiceSale.
                    if (invoice.Kind == InvoiceVO.Kinds.DeliveryNote)
                        entityNameTemplate = EntityEmailTemplate.EntityNames.InvoiceDeliveryNote;
                    else if (invoice.Kind == InvoiceVO.Kinds.GoodsReceiptNote)
                        entityNameTemplate = EntityEmailTemplate.EntityNames.InvoiceGoodsReceiptNote;
                    else if (invoice.Kind == InvoiceVO.Kinds.Purchase)
                        entityNameTemplate = EntityEmailTemplate.EntityNames.InvoicePurchase;
                    else if (invoice.Kind == InvoiceVO.Kinds.ReturnPurchase)
                        entityNameTemplate = EntityEmailTemplate.EntityNames.InvoiceReturnPurchase;
                    else if (invoice.Kind == InvoiceVO.Kinds.ReturnSale)
                        entityNameTemplate = EntityEmailTemplate.EntityNames.InvoiceReturnSale;
                    else entityNameTemplate = EntityEmailTemplate.EntityNames.InvoiceSale;
                    break;
                case "OrderVO":
                    OrderVO order = entity as OrderVO;
                    entityKind = order.Kind.ToString();
                    entityType = order.OrderType.ToString();
                    entityReceiverEmail = order.CustomerSupplier?.Email;
                    if (order.OrderType == OrderVO.OrderTypes.Purchase)
                        entityNameTemplate = EntityEmailTemplate.EntityNames.OrderPurchase;
                    else entityNameTemplate = EntityEmailTemplate.EntityNames.OrderSale;

                    break;
                case "LeaseVO":
                    LeaseVO lease = entity as LeaseVO;
                    entityKind = null;
                    entityType = null;
                    // Leases send to the tenant's e-mail; with no tenant the address is null and
                    // is skipped by the empty checks below.
                    entityReceiverEmail = lease.Tenant?.Email;
                    entityNameTemplate = EntityEmailTemplate.EntityNames.Lease;
                    break;
                case "CustomerSupplierVO":
                    CustomerSupplierVO customerSupplier = entity as CustomerSupplierVO;
                    entityKind = customerSupplier.Kind.ToString();
                    entityReceiverEmail = customerSupplier?.Email;
                    entityType = null;
                    entityNameTemplate = EntityEmailTemplate.EntityNames.Customer;
                    break;
                case "EmployeeVO":
                    EmployeeVO employee = entity as EmployeeVO;
                    entityReceiverEmail = employee.Contact?.Email;
                    entityKind = null;
                    entityType = null;
                    entityNameTemplate = EntityEmailTemplate.EntityNames.Employee;
                    break;
                case "DocumentVO":
                    // Without a linked employee the entity recipient stays empty, so only the
                    // reminder's configured receivers get the mail.
                    Data.VO.HR.HRCommon.DocumentVO document = entity as Data.VO.HR.HRCommon.DocumentVO;
                    if (document.Employee != null)
                        entityReceiverEmail = document.Employee.Contact?.Email;
                    entityKind = null;
                    entityType = null;
                    entityNameTemplate = EntityEmailTemplate.EntityNames.Document;

                    break;
                case "SalaryCalculationVO":
                    SalaryCalculationVO salaryCalculation = entity as SalaryCalculationVO;
                    // Salary runs write each employee's address straight into receiverEmail and
                    // leave entityReceiverEmail empty, so the reminder's two recipient flags add
                    // nothing here. An employee with no contact still appends a lone comma.
                    entityReceiverEmail = "";
                    foreach (SalaryCalcEmployeeVO scEmployee in salaryCalculation.SalaryCalcEmployees)
                    {
                            if (scEmployee.Employee != null)
                            receiverEmail.Append( scEmployee.Employee.Contact?.Email+ ",");
                    }
                    entityKind = null;
                    entityType = null;
                    entityNameTemplate = EntityEmailTemplate.EntityNames.SalaryCalculation;
                    break;

                // Any other type sets the flag that ends the call before the reminder lookup.
                default:
                    isObjectReminder = true;
                    break;
            }
            if (isObjectReminder)
                return;
            // Only the first returned row is used. It is read as an object array whose slot 0 is
            // the reminder id and whose slots 1 and 2 are booleans.
            IList remainderList = await daoReminder.GetReminderEntity(entityName, entityKind, entityType, triggerKind, true);
            Guid reminderId = remainderList.Count > 0 ? (Guid)((object[])remainderList[0])[0] : Guid.Empty;
            if (reminderId != System.Guid.Empty)
            {
                IList users = await daoReminder.GetReceiversEmail(reminderId, true);
                // Either flag adds the entity's own address; when both are true the same address
                // is appended twice.
                if ((bool)((object[])remainderList[0])[1])
                {
                    if (!string.IsNullOrEmpty(entityReceiverEmail))
                        receiverEmail.Append(entityReceiverEmail + ",");
                }
                if ((bool)((object[])remainderList[0])[2])
                {
                    if (!string.IsNullOrEmpty(entityReceiverEmail))
                        receiverEmail.Append(entityReceiverEmail + ",");
                }
                // Configured receivers are appended as text. A null entry converts to an empty
                // string and still adds a comma, and the finished list keeps its trailing comma,
                // unlike the SMS path.
                for (int i = 0; i < users.Count; i++)
                    receiverEmail.Append(Convert.ToString(users[i]) + ",");
                    EntityEmailTemplate template = new EntityEmailTemplate();
                    // Deserialize returns the filled template, which replaces the empty one
                    // created on the line above.
                    template = await template.Deserialize(entityNameTemplate, triggerKind, entity);
                    _mailUtility.Subject = template.Title;
                    _mailUtility.Body = template.Body;
                    // Appends a fixed signature line after three line breaks at the end of the
                    // body.
                    _mailUtility.Body = _mailUtility.Body.Insert(_mailUtility.Body.Length, " \n\n\n Brilliant ERP Software");
                    _mailUtility.Recipient = receiverEmail.ToString();
                await _mailUtility.Send();
            }
            }
            catch (Exception ex)
            {
                EntityEmailTemplate template = new EntityEmailTemplate();
                template.CreateTemplate("");
                Console.Write(ex.Message);

                // Records the failure against the entity, cast to AppBaseEntity, together with the
                // exception.
                await new RepositoryBase().loggErrorMessage((AppBaseEntity)entity, ex.Message, ex);
            }
        }


        /// <summary>
        /// Shared lock for singleton creation and Reset; as a static field initialiser it is set
        /// before it is first used.
        /// </summary>
        static object syncRoot = new Object();
    }


    /// <summary>
    /// Singleton that mirrors ReminderEmail for text messages, reusing ReminderEmail.daoReminder
    /// for the setup check, the reminder lookup and the receiver numbers.
    /// </summary>
    public class ReminderSMS
    {
        /// <summary>
        /// Comma-separated phone numbers for the current call; ReminderFire clears it first and
        /// trims one trailing comma before sending.
        /// </summary>
        private StringBuilder toNumbers = new StringBuilder();
        private static volatile ReminderSMS instance;
        /// <summary>
        /// Reset to null on each call so that an entity whose case sets no body sends nothing.
        /// </summary>
        private string _smsBodyContent;
        string entityKind;
        string entityType;
        bool isObjectReminder;

        private ReminderSMS() { }

        /// <summary>
        /// Created on first read with double-checked locking; the empty setter ignores any
        /// assignment.
        /// </summary>
        public static ReminderSMS Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new ReminderSMS();
                    }
                }
                return instance;
            }
            set { }
        }

        /// <summary>
        /// Has no try/catch, unlike ReminderFireAsync, so DAO or send failures propagate to the
        /// caller.
        /// </summary>
        public async Task ReminderFire(ReminderVO.TriggerKinds triggerKind, EntityBase entity)
        {
            // Needs ReminderEmail to be initialised first, because only that initialisation sets
            // daoReminder.
            if (!await ReminderEmail.daoReminder.IsSMSSetup())
            {
                return;
            }
            toNumbers.Clear();
            _smsBodyContent = null;
            isObjectReminder = false;
            string entityName = entity.GetType().Name.Replace("Proxy", "");
            string _toNumbers = "";

            switch (entityName)
            {
                case "VoucherVO":
                    VoucherVO voucher = entity as VoucherVO;
                    entityKind = voucher.VoucherKind.ToString();
                    entityType = voucher.VoucherType.ToString();
                    // SmsBody fills _smsBodyContent by ref. Documents and salary runs do not set
                    // it, so the body stays empty for them and nothing is sent.
                    SmsBody.Instance.GetVoucherSmsBody(voucher, triggerKind, ref _smsBodyContent);
                    break;
                case "InvoiceVO":
                    InvoiceVO invoice = entity as InvoiceVO;
                    entityKind = invoice.Kind.ToString();
                    entityType = invoice.Type.ToString();
                    _toNumbers = invoice.CustomerSupplier?.CellPhone;
                    SmsBody.Instance.GetInvoiceSmsBody(invoice, triggerKind, ref _smsBodyContent);

                    break;
                case "OrderVO":
                    OrderVO order = entity as OrderVO;
                    entityKind = order.Kind.ToString();
                    entityType = order.OrderType.ToString();
                    _toNumbers = order.CustomerSupplier?.CellPhone;
                    SmsBody.Instance.GetOrderSmsBody(order, triggerKind, ref _smsBodyContent);

                    break;
                case "LeaseVO":
                    LeaseVO lease = entity as LeaseVO;
                    entityKind = null;
                    entityType = null;
                    _toNumbers = lease.Tenant?.CellPhone;
                    SmsBody.Instance.GetLeaseSmsBody(lease, triggerKind, ref _smsBodyContent);
                    break;
                case "CustomerSupplierVO":
                    CustomerSupplierVO customerSupplier = entity as CustomerSupplierVO;
                    entityKind = customerSupplier.Kind.ToString();
                    _toNumbers = customerSupplier?.CellPhone;
                    entityType = null;
                    SmsBody.Instance.GetCustomerSupplierSmsBody(customerSupplier, triggerKind, ref _smsBodyContent);
                    break;
                case "EmployeeVO":
                    EmployeeVO employee = entity as EmployeeVO;
                    _toNumbers = employee.Contact?.CellPhone;
                    entityKind = null;
                    entityType = null;
                    SmsBody.Instance.GetEmployeeSupplierSmsBody(employee, triggerKind, ref _smsBodyContent);
                    break;
                case "DocumentVO":
                    entityKind = null;
                    entityType = null;
                    break;
                case "SalaryCalculationVO":
                    SalaryCalculationVO salaryCalculation = entity as SalaryCalculationVO;
                    // Employee numbers go straight into toNumbers, so the reminder's
                    // entity-recipient flags do not decide whether they are included.
                    foreach (SalaryCalcEmployeeVO scEmployee in salaryCalculation.SalaryCalcEmployees)
                    {
                        if (scEmployee.Employee != null)
                            toNumbers.Append(scEmployee.Employee.Contact?.CellPhone + ",");
                    }
                    entityKind = null;
                    entityType = null;
                    break;
                default:
                    isObjectReminder = true;
                    break;
            }
            if (isObjectReminder)
                return;
            IList remainderList = await ReminderEmail.daoReminder.GetReminderEntitySMS(entityName, entityKind, entityType, triggerKind, true);
            Guid reminderId = remainderList.Count > 0 ? (Guid)((object[])remainderList[0])[0] : Guid.Empty;
            if (reminderId != System.Guid.Empty)
            {

                IList users = await ReminderEmail.daoReminder.GetReceiversCellPhone(reminderId, true);
                // Configured receivers are added first, skipping empty values, and the entity's
                // number follows; the e-mail path adds the entity address before the receivers.
                for (int i = 0; i < users.Count; i++)
                    if (!string.IsNullOrEmpty(Convert.ToString(users[i])))
                        toNumbers.Append(Convert.ToString(users[i]) + ",");
                if ((bool)((object[])remainderList[0])[1])
                    if (!string.IsNullOrEmpty(_toNumbers))
                        toNumbers.Append(_toNumbers + ",");
                if ((bool)((object[])remainderList[0])[2])
                    if (!string.IsNullOrEmpty(_toNumbers))
                        toNumbers.Append(_toNumbers + ",");
                // Removes only one trailing comma; for example "a,b," becomes "a,b".
                if (toNumbers.ToString().EndsWith(","))
                {
                    toNumbers = toNumbers.Remove(toNumbers.Length - 1, 1);
                }
                // Sends only when a body exists and the number list has at least five characters,
                // so an empty list or a single short entry of four characters or fewer is dropped.
                if (!(string.IsNullOrEmpty(_smsBodyContent)) && !(toNumbers.Length < 5))
                    await SMSSend(toNumbers, _smsBodyContent);
            }
        }
        /// <summary>
        /// Returns at once on an empty list, normalises the numbers through VerifyCellPhoneNumbers,
        /// then reads the SMS settings to choose how to send.
        /// </summary>
        public async Task SMSSend(StringBuilder toNumbers, string smsBodyContent)
        {
            if (string.IsNullOrEmpty(toNumbers.ToString()))
                return;
            toNumbers = await new CommonMethods.MessageAPI().VerifyCellPhoneNumbers(toNumbers);
            var companyDAO = new Data.DAO.Settings.CompanySettingDAO();
            CompanySettingVO smsSetting = await companyDAO.getSmsSetting();
            if (smsSetting.SmsProvider != CompanySettingVO.SmsProviders.None)
                if (smsSetting.SmsProvider == CompanySettingVO.SmsProviders.JawalSms)
                {
                }
                else if (smsSetting.SmsProvider == CompanySettingVO.SmsProviders.Broadnet)
                {
                    // Each value is URL-escaped and null becomes an empty string, so commas
                    // between numbers become %2C and spaces in the text stay inside their query
                    // parameter.
                    string user = Uri.EscapeDataString(smsSetting.SmsUserName ?? "");
                    string pass = Uri.EscapeDataString(smsSetting.SmsPassword ?? "");
                    string sid = Uri.EscapeDataString(smsSetting.SmsSenderName ?? "");
                    string mno = Uri.EscapeDataString(toNumbers.ToString());
                    string text = Uri.EscapeDataString(smsBodyContent ?? "");
                    // The gateway address is the company setting SmsUrl.
                    string gateway = (await companyDAO.getCompanySetting()).SmsUrl;
                    // type=3 is the default and type=4 is used when AppBaseEntity.RightToLeft is
                    // set; the user, password and sender name come from the SMS settings.
                    string smsContent = $"{gateway}?user={user}&pass={pass}&sid={sid}&mno={mno}&type=3&text={text}";
                    if (AppBaseEntity.RightToLeft)
                        smsContent = $"{gateway}?user={user}&pass={pass}&sid={sid}&mno={mno}&type=4&text={text}";
                    // Blocking HTTP GET; the response is read to the end, then the reader and the
                    // response are closed.
                    System.Net.WebResponse resp = System.Net.WebRequest.Create(smsContent).GetResponse();
                    System.IO.StreamReader sr = new System.IO.StreamReader(resp.GetResponseStream());
                    string results = sr.ReadToEnd();
                    sr.Close();
                    resp.Close();
                }

        }

        /// <summary>
        /// Lock used only by the Instance getter of ReminderSMS.
        /// </summary>
        static object syncRoot = new Object();
    }
    /// <summary>
    /// Builds the SMS texts. Each method writes one interpolated line that ends with the current
    /// connection's database name, and money values are rounded to two decimals where they appear.
    /// </summary>
    public class SmsBody
    {
        private static volatile SmsBody instance;

        /// <summary>
        /// Created on first read without taking a lock; the class has no fields besides the
        /// instance.
        /// </summary>
        public static SmsBody Instance
        {
            get
            {
                if (instance == null)
                {
                        if (instance == null)
                            instance = new SmsBody();
                }
                return instance;
            }
            set { }
        }
        public void GetInvoiceSmsBody(InvoiceVO invoice, ReminderVO.TriggerKinds triggerKind, ref string smsBodyContent)
        {
            // Decimal.Round rounds halves to the even digit, so 10.125 gives 10.12 and 10.135
            // gives 10.14; the date uses the current culture's short format.
            smsBodyContent = $"{triggerKind} invoice {invoice.Kind} code {invoice.Code},data {invoice.InvoiceDate.ToShortDateString()},total {Decimal.Round(invoice.InvoiceTotalNet, 2)},For:{invoice.ClientName},Com {Connection.CurrentConnection.DataBaseName}";
        }
        public void GetLeaseSmsBody(LeaseVO lease, ReminderVO.TriggerKinds triggerKind, ref string smsBodyContent)
        {
            // A missing unit or real estate gives empty text through ?. and leaves the surrounding
            // commas in place.
            smsBodyContent = $"{triggerKind} contract code {lease.Code},From {lease.StartDate.ToShortDateString()},To {lease.EndDate.ToShortDateString()},For:{lease.Tenant.Name},total {Decimal.Round(lease.RentalValue, 2)} For {lease.RealEstateUnit?.RealEstate?.Name},{lease.RealEstateUnit?.Name}, Com {Connection.CurrentConnection.DataBaseName}";
        }
        public void GetOrderSmsBody(OrderVO order, ReminderVO.TriggerKinds triggerKind, ref string smsBodyContent)
        {
            smsBodyContent = $"{triggerKind} order {order.OrderType} code {order.Code},data{order.OrderDate.ToShortDateString()},total {Decimal.Round(order.OrderTotalNet, 2)},For:{order.ClientName}, Com {Connection.CurrentConnection.DataBaseName}";
        }

        public void GetVoucherSmsBody(VoucherVO voucher, ReminderVO.TriggerKinds triggerKind, ref string smsBodyContent)
        {
            // Only entry, receipt and payment vouchers get a body. Any other kind leaves
            // smsBodyContent unchanged, which is null as passed from ReminderFire, so no SMS is
            // sent.
            switch (voucher.VoucherKind)
            {
                case VoucherVO.VoucherKinds.EntryVoucher:
                    smsBodyContent = $"{triggerKind} JV code {voucher.Code},data {voucher.VoucherDate.ToShortDateString()},total {Decimal.Round(voucher.LocalTotal, 2)}, Com {Connection.CurrentConnection.DataBaseName}";
                    break;
                case VoucherVO.VoucherKinds.Receipt:
                case VoucherVO.VoucherKinds.Payment:
                    smsBodyContent = $"{triggerKind} {voucher.VoucherKind},{voucher.VoucherType},code {voucher.Code},data {voucher.VoucherDate.ToShortDateString()},total {Decimal.Round(voucher.LocalTotal, 2)}, Com {Connection.CurrentConnection.DataBaseName}";
                    break;
            }
        }
        /// <summary>
        /// internal rather than public like the other builders, so only code in this assembly can
        /// call it.
        /// </summary>
        internal void GetCustomerSupplierSmsBody(CustomerSupplierVO customerSupplier, ReminderVO.TriggerKinds triggerKind, ref string smsBodyContent)
        {
            smsBodyContent = $"{triggerKind},code {customerSupplier.Code},For:{customerSupplier.Name},Com {Connection.CurrentConnection.DataBaseName}";
        }
        internal void GetEmployeeSupplierSmsBody(EmployeeVO employee, ReminderVO.TriggerKinds triggerKind, ref string smsBodyContent)
        {
            smsBodyContent = $"{triggerKind},code {employee.Code},For:{employee.Name},Com {Connection.CurrentConnection.DataBaseName}";
        }
    }

}
