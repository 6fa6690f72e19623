/*
 * Stores reminder e-mail templates as XML files and fills them in from business records.
 * CreateTemplate builds a fixed set of title and body texts, one for each pair of entity name and
 * trigger kind, and hands each one to Serialize, which writes it into the folder held in
 * DirectoryPath. Deserialize later reads one file back by the same pair, fetches the company name,
 * and replaces bracketed placeholders such as (code) or (amount) with values from the entity it is
 * given. The file name, entity name followed by trigger kind plus .xml, is the only link between
 * writing and reading. Templates must therefore exist on disk before they can be read, and
 * Deserialize looks only in the folder beside the assembly.
 */
using Data.CommonMethods;
using Data.DAO.Commons;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Commons.Reminder;
using Data.VO.HR.HRCommon;
using Data.VO.RealEstate;
using Data.VO.Store;
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace Data.Emailing.Reminder
{
    /// <summary>
    /// Each instance is both a template record and the tool that writes or reads such records. The
    /// pair EntityName and TriggerKind identifies one template and fixes its file name, so two
    /// templates with the same pair map to the same path in a folder.
    /// </summary>
    public class EntityEmailTemplate
    {
        /// <summary>
        /// The member names, not their numbers, reach the disk: ToString() of a member is the first
        /// part of each template file name. Renaming a member changes which file is written and
        /// read, and Deserialize no longer finds files written under the old name. The numbers are
        /// implicit and count from zero, so inserting a member shifts the value of every member
        /// after it.
        /// </summary>
        public enum EntityNames
        {
            EntryVoucher,
            PaymentVoucher,
            ReceiptVoucher,
            InvoiceSale,
            InvoicePurchase,
            InvoiceReturnSale,
            InvoiceReturnPurchase,
            InvoiceDeliveryNote,
            InvoiceGoodsReceiptNote,
            OrderPurchase,
            OrderSale,
            /// <summary>
            /// RequestPurchase, RequestSale, Employee and SalaryCalculation have no case in
            /// Deserialize and no template in CreateTemplate. A template read for one of them goes
            /// through the default branch and comes back with its placeholders untouched.
            /// </summary>
            RequestPurchase,
            RequestSale,
            /// <summary>
            /// Customer and Supplier take the same branch in Deserialize, and both expect a
            /// CustomerSupplierVO. CreateTemplate only writes files named Customer plus a trigger
            /// kind, such as CustomerAdd.xml; a Supplier file would be named SupplierAdd.xml and so
            /// on.
            /// </summary>
            Customer,
            Supplier,
            Employee,
            Document,
            SalaryCalculation,
            Lease
        }
        /// <summary>
        /// This is the second half of the file name, after EntityName: with EntityName Lease and
        /// TriggerKind Date the file is LeaseDate.xml. CreateTemplate uses the kinds Add, Edit,
        /// Delete and Date, and writes Date templates only for PaymentVoucher, ReceiptVoucher,
        /// Lease and Document.
        /// </summary>
        public ReminderVO.TriggerKinds TriggerKind { get; set; }
        /// <summary>
        /// This is the first half of the file name. In Deserialize the switch reads this value from
        /// the loaded file, not from the argument, so the branch taken follows whatever the XML
        /// holds.
        /// </summary>
        public EntityNames EntityName { get; set; }
        /// <summary>
        /// This is the subject line with placeholders. Deserialize replaces only (code) in it, so
        /// any other bracketed word in a title stays as written.
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// This is the message text with bracketed placeholders such as (book), (amount) or (days).
        /// Placeholders are matched by exact, case-sensitive text, so (Code) would not be filled
        /// where (code) is. The verbatim strings in CreateTemplate keep the indentation of their
        /// continuation lines as part of the body.
        /// </summary>
        public string Body { get; set; }
        /// <summary>
        /// This is the target folder for Serialize. It is checked on the instance whose Serialize
        /// method runs, not on the template being written, and CreateTemplate sets it before its
        /// first write. Deserialize never reads it and always loads from the folder computed by
        /// FileName.
        /// </summary>
        public string DirectoryPath { get; set; }

        /// <summary>
        /// The path is the folder next to the executing assembly plus an EntityEmailTemplate
        /// subfolder. Removing Data.dll leaves the assembly path ending in a backslash, and
        /// GetDirectoryName then drops only that trailing backslash. For example,
        /// C:\App\bin\Data.dll becomes C:\App\bin\ and then C:\App\bin, and with Lease and Date the
        /// result is C:\App\bin\EntityEmailTemplate\LeaseDate.xml. The value is computed on every
        /// read, so it follows the current EntityName and TriggerKind.
        /// </summary>
        string FileName => Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location.Replace("Data.dll", "")) + "\\EntityEmailTemplate\\" + EntityName.ToString() + TriggerKind.ToString() + ".xml";

        /// <summary>
        /// Writes one template to disk through XMLExtension.Serialize. The file name comes from the
        /// argument's EntityName and TriggerKind, but the folder comes from this instance's
        /// DirectoryPath. The caller and the template can therefore be different objects, as they
        /// are in CreateTemplate.
        /// </summary>
        public void Serialize(EntityEmailTemplate entityEmailTemplate)
        {
            // With no folder set, the path falls back to FileName, which is the same path
            // Deserialize reads from.
            if (string.IsNullOrEmpty(DirectoryPath))
            {
                // The return keeps the custom-folder write below from also running.
                XMLExtension.Serialize<EntityEmailTemplate>(entityEmailTemplate, entityEmailTemplate.FileName);
                return;
            }
            // For example, DirectoryPath D:\Templates with PaymentVoucher and Date writes
            // D:\Templates\PaymentVoucherDate.xml. No separator goes between the two enum names.
            XMLExtension.Serialize<EntityEmailTemplate>(entityEmailTemplate, DirectoryPath + "\\" + entityEmailTemplate.EntityName.ToString() + entityEmailTemplate.TriggerKind.ToString() + ".xml");
        }
        /// <summary>
        /// Loads the stored template for the pair and fills its placeholders from entity. The
        /// entity must be of the record type matching the name: VoucherVO for the three voucher
        /// names, InvoiceVO for the six invoice names, OrderVO for orders, and otherwise LeaseVO,
        /// DocumentVO or CustomerSupplierVO. The as casts give null for any other type, and the
        /// first member read from that null then throws NullReferenceException.
        /// </summary>
        public async Task<EntityEmailTemplate> Deserialize(EntityNames entityName, ReminderVO.TriggerKinds triggerKind, EntityBase entity)
        {
            // This short-lived instance exists only so that the private FileName can be computed
            // from the two arguments. The object read from that file replaces it three lines down.
            EntityEmailTemplate entityEmailTemplate = new EntityEmailTemplate();
            entityEmailTemplate.EntityName = entityName;
            entityEmailTemplate.TriggerKind = triggerKind;
            // From here on, EntityName, TriggerKind, Title and Body are whatever the file
            // contains. Title and Body must be present for every branch that fills placeholders,
            // since those branches call Replace on them directly.
            entityEmailTemplate = XMLExtension.Deserialize<EntityEmailTemplate>(entityEmailTemplate.FileName);
            // The company is fetched and awaited before the switch, so the call happens even for
            // names that reach the default branch. company must not be null for any filled branch,
            // because all of them read company.Name.
            var company = await new BranchDAO().GetCompanyName();
            // Each branch runs string.Replace in a fixed order, and each Replace scans the text
            // produced by the one before. A value inserted early that itself contains a later
            // placeholder, such as a book number holding (code), is filled again by the later
            // step. Passing null as the new value removes the placeholder, so a missing related
            // record, like an absent UserEdited, leaves an empty gap rather than failing.
            switch (entityEmailTemplate.EntityName)
            {
                case EntityNames.EntryVoucher:
                case EntityNames.PaymentVoucher:
                case EntityNames.ReceiptVoucher:
                    // Voucher is read without a null check in the lines below, so entity must be a
                    // VoucherVO here. The later ?. on Voucher itself does not change that, because
                    // the plain reads come first.
                    var Voucher = entity as VoucherVO;

                    // The same code value fills (code) in both the title and the body.
                    entityEmailTemplate.Title = entityEmailTemplate.Title.Replace("(code)", Voucher.Code.ToString());
                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(book)", Voucher.BookNumber);
                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(code)", Voucher.Code.ToString());
                    // ToShortDateString follows the current thread culture, so the same date
                    // prints month first under en-US and day first under en-GB.
                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(date)", Voucher.VoucherDate.ToShortDateString());
                    // decimal.Round with two places uses banker's rounding, so 12.345 becomes
                    // 12.34 and 12.355 becomes 12.36. It does not pad, so 10.5 prints as 10.5.
                    // ToString uses the current culture's decimal separator.
                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(amount)", decimal.Round(Voucher.LocalTotal, 2).ToString());

                    // UserEdited may be null; the ?. then passes null, and Replace removes the
                    // placeholder.
                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(userName)", Voucher.UserEdited?.Name);
                    // company.Name is shared by every filled branch and is the only value not
                    // taken from entity.
                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(company name)", company.Name);
                    // OppositeAccount supplies the (client) name. The Date templates use it twice,
                    // once right after the greeting and once as the beneficiary name.
                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(client)", Voucher.OppositeAccount?.Name);
                    // The cheque fields below fill only the Date templates. The Add, Edit and
                    // Delete voucher bodies contain none of these placeholders, so these
                    // replacements leave those bodies unchanged. Without a cheque, every one of
                    // these placeholders becomes empty.
                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(ChequeNumber)", Voucher?.Cheque?.ChequeNumber);
                    // ToShortDateString() is skipped entirely when Cheque is null, because the ?.
                    // chain short-circuits the whole rest of the member access and yields null.
                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(ChequeDate)", Voucher?.Cheque?.ChequeDate.ToShortDateString());
                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(BankName)", Voucher?.Cheque?.Bank?.Name);
                    // Convert.ToString receives the boxed nullable value, so a null amount gives
                    // an empty string. The value is not rounded here, unlike (amount), so it
                    // prints with whatever scale it carries.
                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(LocalAmount)", Convert.ToString(Voucher?.Cheque?.LocalAmount));
                    // A nullable date minus DateTime.Now is a nullable TimeSpan. It is null only
                    // when there is no cheque, and then (days) becomes empty. Days counts whole
                    // days and drops the remainder, so it is positive before the cheque date and
                    // negative once it has passed. A cheque dated midnight ten days ahead, read
                    // at noon today, gives 9.
                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(days)", Voucher?.Cheque?.ChequeDate - DateTime.Now != null ? (Voucher?.Cheque?.ChequeDate - DateTime.Now).Value.Days.ToString() : "");
                    break;

                // All six invoice names share one branch and one record type. They differ only in
                // the template file read, which carries its own wording.
                case EntityNames.InvoiceSale:
                case EntityNames.InvoicePurchase:
                case EntityNames.InvoiceReturnSale:
                case EntityNames.InvoiceReturnPurchase:
                case EntityNames.InvoiceDeliveryNote:
                case EntityNames.InvoiceGoodsReceiptNote:
                    var invoice = entity as InvoiceVO;

                    // Code is passed as is, so a null code removes (code) from the title.
                    entityEmailTemplate.Title = entityEmailTemplate.Title.Replace("(code)", invoice.Code);
                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(book)", invoice.BookNumber);
                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(code)", invoice.Code);
                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(date)", invoice.InvoiceDate.ToShortDateString());
                    // InvoiceTotalNet fills (amount) with the same two-place banker's rounding as
                    // the voucher branch.
                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(amount)", decimal.Round(invoice.InvoiceTotalNet, 2).ToString());

                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(userName)", invoice.UserEdited?.Name);
                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(company name)", company.Name);
                    // ClientName is read directly from the invoice, with no related object to
                    // null-check.
                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(client)", invoice.ClientName);
                    break;

                case EntityNames.OrderPurchase:
                case EntityNames.OrderSale:
                    // Purchase and sale orders share this branch. It mirrors the invoice branch,
                    // using OrderDate and OrderTotalNet in place of the invoice fields.
                    var order = entity as OrderVO;

                    entityEmailTemplate.Title = entityEmailTemplate.Title.Replace("(code)", order.Code);
                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(book)", order.BookNumber);
                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(code)", order.Code);
                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(date)", order.OrderDate.ToShortDateString());
                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(amount)", decimal.Round(order.OrderTotalNet, 2).ToString());

                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(userName)", order.UserEdited?.Name);
                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(company name)", company.Name);
                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(client)", order.ClientName);
                    break;

                case EntityNames.Lease:
                    // Lease has its own placeholder set: rental kind, real estate and unit, and
                    // three dates. These come in addition to code, amount, user, company and
                    // client.
                    var lease = entity as LeaseVO;

                    entityEmailTemplate.Title = entityEmailTemplate.Title.Replace("(code)", lease.Code);
                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(RentalKind)", lease.RentalKindDescription);
                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(code)", lease.Code);
                    // Both ?. steps are needed: a lease without a unit, or a unit without a parent
                    // real estate, removes (RealEstate) instead of throwing.
                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(RealEstate)", lease.RealEstateUnit?.RealEstate?.Name);
                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(RealEstateUnit)", lease.RealEstateUnit?.Name);
                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(ContractDate)", lease.ContractDate.ToShortDateString());
                    // ContractDate, StartDate and EndDate are each printed with the short date
                    // pattern of the current culture.
                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(StartDate)", lease.StartDate.ToShortDateString());
                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(EndDate)", lease.EndDate.ToShortDateString());
                    // RentalValue fills (amount), rounded the same way as the other totals.
                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(amount)", decimal.Round(lease.RentalValue, 2).ToString());

                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(userName)", lease.UserEdited?.Name);
                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(company name)", company.Name);
                    // Tenant is the (client) for a lease, and a lease with no tenant gets an empty
                    // name. The (days) value filled after it truncates toward zero. An EndDate at
                    // midnight three days ahead, read at noon today, is 2.5 days away and prints
                    // 2. Anything within one day either side of now prints 0.
                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(client)", lease.Tenant?.Name);
                    // Days counts from now to EndDate, so a lease ending in the future gives a
                    // positive count, and one that has already ended gives a negative count.
                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(days)", (lease.EndDate - DateTime.Now).Days.ToString());
                    break;

                case EntityNames.Document:
                    // Document uses none of (book), (amount) or (userName). Its placeholders name
                    // the document, its type, the related employee and the expiry date.
                    var document = entity as DocumentVO;

                    entityEmailTemplate.Title = entityEmailTemplate.Title.Replace("(code)", document.Code);
                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(DocumentType)", document.DocumentType?.Name);
                    // (Document) cannot match inside (DocumentType), because the closing bracket
                    // must directly follow the word. (DocumentType) is also replaced first.
                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(Document)", document.Name);
                    // ExpiryDate is printed with the current culture's short date pattern, and the
                    // same date drives (days) below.
                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(ExpiryDate)", document.ExpiryDate.ToShortDateString());
                    // This counts from now to ExpiryDate with the same sign rule as the lease:
                    // positive before expiry, negative after. All four Document templates carry
                    // (days), including Add, Edit and Delete.
                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(days)", (document.ExpiryDate - DateTime.Now).Days.ToString());

                    // Employee may be null, in which case (employee) is removed.
                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(employee)", document.Employee?.Name);
                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(company name)", company.Name);
                    break;

                case EntityNames.Customer:
                case EntityNames.Supplier:
                    // Customer and Supplier share this branch. Their templates fill only name,
                    // code, user and company; no date or amount is involved.
                    var customerSupplier = entity as CustomerSupplierVO;

                    entityEmailTemplate.Title = entityEmailTemplate.Title.Replace("(code)", customerSupplier.Code);
                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(name)", customerSupplier.Name);
                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(code)", customerSupplier.Code);
                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(userName)", customerSupplier.UserEdited?.Name);
                    entityEmailTemplate.Body = entityEmailTemplate.Body.Replace("(company name)", company.Name);

                    break;

                // This branch covers any other name, including one read from the file that has no
                // case above. The template comes back with Title and Body exactly as loaded.
                default:
                    break;
            }
            // Nothing is written back, so the file keeps its placeholders, and each call reads it
            // again from disk.
            return entityEmailTemplate;
        }
        /// <summary>
        /// Writes the built-in set of 46 templates into one folder and returns Ok after the last
        /// write. It sets this instance's DirectoryPath first, which steers every following
        /// Serialize call to that folder. Files are written one at a time with no error handling.
        /// An exception from CreateDirectory or from a write stops the method and leaves the
        /// earlier files in place.
        /// </summary>
        public string CreateTemplate(string directoryPath = "")
        {
            // An empty argument, which is the default, selects the folder next to the executing
            // assembly.
            if (string.IsNullOrEmpty(directoryPath))
            {
                // Unlike FileName, this keeps the assembly path as given and only strips Data.dll:
                // C:\App\bin\Data.dll becomes C:\App\bin\EntityEmailTemplate, the same folder
                // FileName reads from. That match holds only while the assembly file is named
                // exactly Data.dll. Otherwise the full file path is followed directly by
                // EntityEmailTemplate.
                DirectoryPath = Assembly.GetExecutingAssembly().Location.Replace("Data.dll", "") + "EntityEmailTemplate";
            } else {
                DirectoryPath = directoryPath;
            }
            // The folder, with any missing parent folders, is created before the first write.
            if (!Directory.Exists(DirectoryPath))
            {
                Directory.CreateDirectory(DirectoryPath);
            }

            // Each template uses a fresh instance, so no Title or Body carries over from the one
            // before. Every instance is passed to this object's Serialize, and this object's
            // DirectoryPath decides the folder.
            EntityEmailTemplate entityEmailTemplate = new EntityEmailTemplate();
            entityEmailTemplate.EntityName = EntityNames.EntryVoucher;
            entityEmailTemplate.TriggerKind = ReminderVO.TriggerKinds.Add;
            // Titles and bodies here should use only placeholders that the matching Deserialize
            // branch replaces. A placeholder added here without a Replace for it in that branch
            // stays in the sent text.
            entityEmailTemplate.Title = "Entry Voucher – New Code: (code)";
            // The verbatim string keeps its line breaks and leading spaces. (userName) and
            // (company name) are filled from the entity's last editor and the company record.
            entityEmailTemplate.Body = @"Dear Sir :
            Please note that Entry Voucher, Book: (book), Code: (code), date: (date),
            in the total amount of (amount) has been created by (userName)

            Sincerely,
            (company name)";
            // With DirectoryPath set above, this writes EntryVoucherAdd.xml in that folder.
            Serialize(entityEmailTemplate);

            // Edit and Delete follow for the same entity. The pattern repeats for each entity
            // name: Add, Edit and Delete, plus a Date template for some.
            entityEmailTemplate = new EntityEmailTemplate();
            entityEmailTemplate.EntityName = EntityNames.EntryVoucher;
            entityEmailTemplate.TriggerKind = ReminderVO.TriggerKinds.Edit;
            entityEmailTemplate.Title = "Entry Voucher – Edit Code: (code)";
            entityEmailTemplate.Body = @"Dear Sir :
            Please note that Entry Voucher, Book: (book), Code: (code), date: (date),
            in the total amount of (amount) has been amendment by (userName)

            Sincerely,
            (company name)";
            Serialize(entityEmailTemplate);

            entityEmailTemplate = new EntityEmailTemplate();
            entityEmailTemplate.EntityName = EntityNames.EntryVoucher;
            entityEmailTemplate.TriggerKind = ReminderVO.TriggerKinds.Delete;
            entityEmailTemplate.Title = "Entry Voucher – Delete Code: (code)";
            entityEmailTemplate.Body = @"Dear Sir :
            Please note that Entry Voucher, Book: (book), Code: (code), date: (date),
            in the total amount of (amount) has been amendment by (userName)

            Sincerely,
            (company name)";
            Serialize(entityEmailTemplate);

            // PaymentVoucher gets four templates, the fourth for the Date trigger.
            entityEmailTemplate = new EntityEmailTemplate();
            entityEmailTemplate.EntityName = EntityNames.PaymentVoucher;
            entityEmailTemplate.TriggerKind = ReminderVO.TriggerKinds.Add;
            entityEmailTemplate.Title = "Payment Voucher – New Code: (code)";
            entityEmailTemplate.Body = @"Dear Sir :
            Please note that Payment Voucher, Book: (book), Code: (code), date: (date),
            in the total amount of (amount) has been created by (userName)

            Sincerely,
            (company name)";
            Serialize(entityEmailTemplate);

            entityEmailTemplate = new EntityEmailTemplate();
            entityEmailTemplate.EntityName = EntityNames.PaymentVoucher;
            entityEmailTemplate.TriggerKind = ReminderVO.TriggerKinds.Edit;
            entityEmailTemplate.Title = "Payment Voucher – Edit Code: (code)";
            entityEmailTemplate.Body = @"Dear Sir :
            Please note that Payment Voucher, Book: (book), Code: (code), date: (date),
            in the total amount of (amount) has been amendment by (userName)

            Sincerely,
            (company name)";
            Serialize(entityEmailTemplate);

            entityEmailTemplate = new EntityEmailTemplate();
            entityEmailTemplate.EntityName = EntityNames.PaymentVoucher;
            entityEmailTemplate.TriggerKind = ReminderVO.TriggerKinds.Delete;
            entityEmailTemplate.Title = "Payment Voucher – Delete Code: (code)";
            entityEmailTemplate.Body = @"Dear Sir :
            Please note that Payment Voucher, Book: (book), Code: (code), date: (date),
            in the total amount of (amount) has been amendment by (userName)

            Sincerely,
            (company name)";
            Serialize(entityEmailTemplate);

            // The Date template carries the cheque placeholders and (days), which the voucher
            // branch fills from the voucher's cheque.
            entityEmailTemplate = new EntityEmailTemplate();
            entityEmailTemplate.EntityName = EntityNames.PaymentVoucher;
            entityEmailTemplate.TriggerKind = ReminderVO.TriggerKinds.Date;
            entityEmailTemplate.Title = "Payment (voucher) – Code: (code)";
            // (client) appears twice here, and the single Replace call fills both, because it
            // replaces every occurrence.
            entityEmailTemplate.Body = @"Dear Sir :(client)
            Please note that payable cheque No: (ChequeNumber) beneficiary name: (client), Cheque Date: (ChequeDate),
            Bank name: (BankName)
            in the total amount of (LocalAmount) is due to the date in (days) days.

            Sincerely,
            (company name)";
            // Writes PaymentVoucherDate.xml.
            Serialize(entityEmailTemplate);

            entityEmailTemplate = new EntityEmailTemplate();
            entityEmailTemplate.EntityName = EntityNames.ReceiptVoucher;
            entityEmailTemplate.TriggerKind = ReminderVO.TriggerKinds.Add;
            entityEmailTemplate.Title = "Receipt Voucher – New Code: (code)";
            entityEmailTemplate.Body = @"Dear Sir :
            Please note that Receipt Voucher, Book: (book), Code: (code), date: (date),
            in the total amount of (amount) has been created by (userName)

            Sincerely,
            (company name)";
            Serialize(entityEmailTemplate);

            entityEmailTemplate = new EntityEmailTemplate();
            entityEmailTemplate.EntityName = EntityNames.ReceiptVoucher;
            entityEmailTemplate.TriggerKind = ReminderVO.TriggerKinds.Edit;
            entityEmailTemplate.Title = "Receipt Voucher – Edit Code: (code)";
            entityEmailTemplate.Body = @"Dear Sir :
            Please note that Receipt Voucher, Book: (book), Code: (code), date: (date),
            in the total amount of (amount) has been amendment by (userName)

            Sincerely,
            (company name)";
            Serialize(entityEmailTemplate);

            entityEmailTemplate = new EntityEmailTemplate();
            entityEmailTemplate.EntityName = EntityNames.ReceiptVoucher;
            entityEmailTemplate.TriggerKind = ReminderVO.TriggerKinds.Delete;
            entityEmailTemplate.Title = "Receipt Voucher – Delete Code: (code)";
            entityEmailTemplate.Body = @"Dear Sir :
            Please note that Receipt Voucher, Book: (book), Code: (code), date: (date),
            in the total amount of (amount) has been amendment by (userName)

            Sincerely,
            (company name)";
            Serialize(entityEmailTemplate);

            // The receipt Date template, like the payment one, is filled from the voucher's cheque
            // and counts (days) to the cheque date.
            entityEmailTemplate = new EntityEmailTemplate();
            entityEmailTemplate.EntityName = EntityNames.ReceiptVoucher;
            entityEmailTemplate.TriggerKind = ReminderVO.TriggerKinds.Date;
            entityEmailTemplate.Title = "Receipt (voucher) – Code: (code)";
            entityEmailTemplate.Body = @"Dear Sir :(client)
            Please note that receivable cheque No: (ChequeNumber) beneficiary name: (client), Cheque Date: (ChequeDate),
            Bank name: (BankName)
            in the total amount of (LocalAmount) is due to the date in (days) days.

            Sincerely,
            (company name)";
            Serialize(entityEmailTemplate);

            // Delivery note templates add (client) after the amount; in Deserialize it comes from
            // InvoiceVO.ClientName.
            entityEmailTemplate = new EntityEmailTemplate();
            entityEmailTemplate.EntityName = EntityNames.InvoiceDeliveryNote;
            entityEmailTemplate.TriggerKind = ReminderVO.TriggerKinds.Add;
            entityEmailTemplate.Title = "Delivery Note – New Code: (code)";
            entityEmailTemplate.Body = @"Dear Sir :
            Please note that Delivery Note, Book: (book), Code: (code), date: (date),
            in the total amount of (amount) For (client) has been created by (userName)

            Sincerely,
            (company name)";
            Serialize(entityEmailTemplate);

            entityEmailTemplate = new EntityEmailTemplate();
            entityEmailTemplate.EntityName = EntityNames.InvoiceDeliveryNote;
            entityEmailTemplate.TriggerKind = ReminderVO.TriggerKinds.Edit;
            entityEmailTemplate.Title = "Delivery Note – Edit Code: (code)";
            entityEmailTemplate.Body = @"Dear Sir :
            Please note that Delivery Note, Book: (book), Code: (code), date: (date),
            in the total amount of (amount) For (client) has been amendment by (userName)

            Sincerely,
            (company name)";
            Serialize(entityEmailTemplate);

            entityEmailTemplate = new EntityEmailTemplate();
            entityEmailTemplate.EntityName = EntityNames.InvoiceDeliveryNote;
            entityEmailTemplate.TriggerKind = ReminderVO.TriggerKinds.Delete;
            entityEmailTemplate.Title = "Delivery Note – Delete Code: (code)";
            entityEmailTemplate.Body = @"Dear Sir :
            Please note that Delivery Note, Book: (book), Code: (code), date: (date),
            in the total amount of (amount) For (client) has been amendment by (userName)

            Sincerely,
            (company name)";
            Serialize(entityEmailTemplate);

            // Goods receipt notes also go through the invoice branch, so their placeholders match
            // the delivery note set.
            entityEmailTemplate = new EntityEmailTemplate();
            entityEmailTemplate.EntityName = EntityNames.InvoiceGoodsReceiptNote;
            entityEmailTemplate.TriggerKind = ReminderVO.TriggerKinds.Add;
            entityEmailTemplate.Title = "Goods Receipt Note – New Code: (code)";
            entityEmailTemplate.Body = @"Dear Sir :
            Please note that Goods Receipt Note, Book: (book), Code: (code), date: (date),
            in the total amount of (amount) For (client) has been created by (userName)

            Sincerely,
            (company name)";
            Serialize(entityEmailTemplate);

            entityEmailTemplate = new EntityEmailTemplate();
            entityEmailTemplate.EntityName = EntityNames.InvoiceGoodsReceiptNote;
            entityEmailTemplate.TriggerKind = ReminderVO.TriggerKinds.Edit;
            entityEmailTemplate.Title = "Goods Receipt Note – Edit Code: (code)";
            entityEmailTemplate.Body = @"Dear Sir :
            Please note that Goods Receipt Note, Book: (book), Code: (code), date: (date),
            in the total amount of (amount) For (client) has been amendment by (userName)

            Sincerely,
            (company name)";
            Serialize(entityEmailTemplate);

            entityEmailTemplate = new EntityEmailTemplate();
            entityEmailTemplate.EntityName = EntityNames.InvoiceGoodsReceiptNote;
            entityEmailTemplate.TriggerKind = ReminderVO.TriggerKinds.Delete;
            entityEmailTemplate.Title = "Goods Receipt Note – Delete Code: (code)";
            entityEmailTemplate.Body = @"Dear Sir :
            Please note that Goods Receipt Note, Book: (book), Code: (code), date: (date),
            in the total amount of (amount) For (client) has been amendment by (userName)

            Sincerely,
            (company name)";
            Serialize(entityEmailTemplate);

            // Purchase invoices follow the same Add, Edit and Delete pattern with the invoice
            // placeholders.
            entityEmailTemplate = new EntityEmailTemplate();
            entityEmailTemplate.EntityName = EntityNames.InvoicePurchase;
            entityEmailTemplate.TriggerKind = ReminderVO.TriggerKinds.Add;
            entityEmailTemplate.Title = "Purchase Invoice – New Code: (code)";
            entityEmailTemplate.Body = @"Dear Sir :
            Please note that Purchase Invoice, Book: (book), Code: (code), date: (date),
            in the total amount of (amount) For (client) has been created by (userName)

            Sincerely,
            (company name)";
            Serialize(entityEmailTemplate);

            entityEmailTemplate = new EntityEmailTemplate();
            entityEmailTemplate.EntityName = EntityNames.InvoicePurchase;
            entityEmailTemplate.TriggerKind = ReminderVO.TriggerKinds.Edit;
            entityEmailTemplate.Title = "Purchase Invoice – Edit Code: (code)";
            entityEmailTemplate.Body = @"Dear Sir :
            Please note that Purchase Invoice, Book: (book), Code: (code), date: (date),
            in the total amount of (amount) For (client) has been amendment by (userName)

            Sincerely,
            (company name)";
            Serialize(entityEmailTemplate);

            entityEmailTemplate = new EntityEmailTemplate();
            entityEmailTemplate.EntityName = EntityNames.InvoicePurchase;
            entityEmailTemplate.TriggerKind = ReminderVO.TriggerKinds.Delete;
            entityEmailTemplate.Title = "Purchase Invoice– Delete Code: (code)";
            entityEmailTemplate.Body = @"Dear Sir :
            Please note that Purchase Invoice, Book: (book), Code: (code), date: (date),
            in the total amount of (amount) For (client) has been amendment by (userName)

            Sincerely,
            (company name)";
            Serialize(entityEmailTemplate);

            entityEmailTemplate = new EntityEmailTemplate();
            entityEmailTemplate.EntityName = EntityNames.InvoiceSale;
            entityEmailTemplate.TriggerKind = ReminderVO.TriggerKinds.Add;
            entityEmailTemplate.Title = "Sale Invoice– New Code: (code)";
            entityEmailTemplate.Body = @"Dear Sir :
            Please note that Sale Invoice, Book: (book), Code: (code), date: (date),
            in the total amount of (amount) For (client) has been created by (userName)

            Sincerely,
            (company name)";
            Serialize(entityEmailTemplate);

            entityEmailTemplate = new EntityEmailTemplate();
            entityEmailTemplate.EntityName = EntityNames.InvoiceSale;
            entityEmailTemplate.TriggerKind = ReminderVO.TriggerKinds.Edit;
            entityEmailTemplate.Title = "Sale Invoice – Edit Code: (code)";
            entityEmailTemplate.Body = @"Dear Sir :
            Please note that Sale Invoice, Book: (book), Code: (code), date: (date),
            in the total amount of (amount) For (client) has been amendment by (userName)

            Sincerely,
            (company name)";
            Serialize(entityEmailTemplate);

            entityEmailTemplate = new EntityEmailTemplate();
            entityEmailTemplate.EntityName = EntityNames.InvoiceSale;
            entityEmailTemplate.TriggerKind = ReminderVO.TriggerKinds.Delete;
            entityEmailTemplate.Title = "Sale Invoice– Delete Code: (code)";
            entityEmailTemplate.Body = @"Dear Sir :
            Please note that Sale Invoice, Book: (book), Code: (code), date: (date),
            in the total amount of (amount) For (client) has been amendment by (userName)

            Sincerely,
            (company name)";
            Serialize(entityEmailTemplate);

            // The return purchase and return sale templates written next are also filled by the
            // invoice branch.
            entityEmailTemplate = new EntityEmailTemplate();
            entityEmailTemplate.EntityName = EntityNames.InvoiceReturnPurchase;
            entityEmailTemplate.TriggerKind = ReminderVO.TriggerKinds.Add;
            entityEmailTemplate.Title = "Return Purchase– New Code: (code)";
            entityEmailTemplate.Body = @"Dear Sir :
            Please note that Return Purchase, Book: (book), Code: (code), date: (date),
            in the total amount of (amount) For (client) has been created by (userName)

            Sincerely,
            (company name)";
            Serialize(entityEmailTemplate);

            entityEmailTemplate = new EntityEmailTemplate();
            entityEmailTemplate.EntityName = EntityNames.InvoiceReturnPurchase;
            entityEmailTemplate.TriggerKind = ReminderVO.TriggerKinds.Edit;
            entityEmailTemplate.Title = "Return Purchase – Edit Code: (code)";
            entityEmailTemplate.Body = @"Dear Sir :
            Please note that Return Purchase, Book: (book), Code: (code), date: (date),
            in the total amount of (amount) For (client) has been amendment by (userName)

            Sincerely,
            (company name)";
            Serialize(entityEmailTemplate);

            entityEmailTemplate = new EntityEmailTemplate();
            entityEmailTemplate.EntityName = EntityNames.InvoiceReturnPurchase;
            entityEmailTemplate.TriggerKind = ReminderVO.TriggerKinds.Delete;
            entityEmailTemplate.Title = "Return Purchase– Delete Code: (code)";
            entityEmailTemplate.Body = @"Dear Sir :
            Please note that Return Purchase, Book: (book), Code: (code), date: (date),
            in the total amount of (amount) For (client) has been amendment by (userName)

            Sincerely,
            (company name)";
            Serialize(entityEmailTemplate);

            entityEmailTemplate = new EntityEmailTemplate();
            entityEmailTemplate.EntityName = EntityNames.InvoiceReturnSale;
            entityEmailTemplate.TriggerKind = ReminderVO.TriggerKinds.Add;
            entityEmailTemplate.Title = "Return Sale– New Code: (code)";
            entityEmailTemplate.Body = @"Dear Sir :
            Please note that Return Sale, Book: (book), Code: (code), date: (date),
            in the total amount of (amount) For (client) has been created by (userName)

            Sincerely,
            (company name)";
            Serialize(entityEmailTemplate);

            entityEmailTemplate = new EntityEmailTemplate();
            entityEmailTemplate.EntityName = EntityNames.InvoiceReturnSale;
            entityEmailTemplate.TriggerKind = ReminderVO.TriggerKinds.Edit;
            entityEmailTemplate.Title = "Return Sale – Edit Code: (code)";
            entityEmailTemplate.Body = @"Dear Sir :
            Please note that Return Sale, Book: (book), Code: (code), date: (date),
            in the total amount of (amount) For (client) has been amendment by (userName)

            Sincerely,
            (company name)";
            Serialize(entityEmailTemplate);

            entityEmailTemplate = new EntityEmailTemplate();
            entityEmailTemplate.EntityName = EntityNames.InvoiceReturnSale;
            entityEmailTemplate.TriggerKind = ReminderVO.TriggerKinds.Delete;
            entityEmailTemplate.Title = "Return Sale– Delete Code: (code)";
            entityEmailTemplate.Body = @"Dear Sir :
            Please note that Return Sale, Book: (book), Code: (code), date: (date),
            in the total amount of (amount) For (client) has been amendment by (userName)

            Sincerely,
            (company name)";
            Serialize(entityEmailTemplate);

            // Order templates are filled by the OrderVO branch, which uses the order's own date
            // and net total.
            entityEmailTemplate = new EntityEmailTemplate();
            entityEmailTemplate.EntityName = EntityNames.OrderPurchase;
            entityEmailTemplate.TriggerKind = ReminderVO.TriggerKinds.Add;
            entityEmailTemplate.Title = "Purchase Order– New Code: (code)";
            entityEmailTemplate.Body = @"Dear Sir :
            Please note that Purchase Order, Book: (book), Code: (code), date: (date),
            in the total amount of (amount) For (client) has been created by (userName)

            Sincerely,
            (company name)";
            Serialize(entityEmailTemplate);

            entityEmailTemplate = new EntityEmailTemplate();
            entityEmailTemplate.EntityName = EntityNames.OrderPurchase;
            entityEmailTemplate.TriggerKind = ReminderVO.TriggerKinds.Edit;
            entityEmailTemplate.Title = "Purchase Order – Edit Code: (code)";
            entityEmailTemplate.Body = @"Dear Sir :
            Please note that Purchase Order, Book: (book), Code: (code), date: (date),
            in the total amount of (amount) For (client) has been amendment by (userName)

            Sincerely,
            (company name)";
            Serialize(entityEmailTemplate);

            entityEmailTemplate = new EntityEmailTemplate();
            entityEmailTemplate.EntityName = EntityNames.OrderPurchase;
            entityEmailTemplate.TriggerKind = ReminderVO.TriggerKinds.Delete;
            entityEmailTemplate.Title = "Purchase Order– Delete Code: (code)";
            entityEmailTemplate.Body = @"Dear Sir :
            Please note that Purchase Order, Book: (book), Code: (code), date: (date),
            in the total amount of (amount) For (client) has been amendment by (userName)

            Sincerely,
            (company name)";
            Serialize(entityEmailTemplate);

            entityEmailTemplate = new EntityEmailTemplate();
            entityEmailTemplate.EntityName = EntityNames.OrderSale;
            entityEmailTemplate.TriggerKind = ReminderVO.TriggerKinds.Add;
            entityEmailTemplate.Title = "Sale Order– New Code: (code)";
            entityEmailTemplate.Body = @"Dear Sir :
            Please note that Sale Order, Book: (book), Code: (code), date: (date),
            in the total amount of (amount) For (client) has been created by (userName)

            Sincerely,
            (company name)";
            Serialize(entityEmailTemplate);

            entityEmailTemplate = new EntityEmailTemplate();
            entityEmailTemplate.EntityName = EntityNames.OrderSale;
            entityEmailTemplate.TriggerKind = ReminderVO.TriggerKinds.Edit;
            entityEmailTemplate.Title = "Sale Order – Edit Code: (code)";
            entityEmailTemplate.Body = @"Dear Sir :
            Please note that Sale Order, Book: (book), Code: (code), date: (date),
            in the total amount of (amount) For (client) has been amendment by (userName)

            Sincerely,
            (company name)";
            Serialize(entityEmailTemplate);

            entityEmailTemplate = new EntityEmailTemplate();
            entityEmailTemplate.EntityName = EntityNames.OrderSale;
            entityEmailTemplate.TriggerKind = ReminderVO.TriggerKinds.Delete;
            entityEmailTemplate.Title = "Sale Order– Delete Code: (code)";
            entityEmailTemplate.Body = @"Dear Sir :
            Please note that Sale Order, Book: (book), Code: (code), date: (date),
            in the total amount of (amount) For (client) has been amendment by (userName)

            Sincerely,
            (company name)";
            Serialize(entityEmailTemplate);

            // Lease templates use the lease placeholders: rental kind, contract, start and end
            // dates, real estate and unit.
            entityEmailTemplate = new EntityEmailTemplate();
            entityEmailTemplate.EntityName = EntityNames.Lease;
            entityEmailTemplate.TriggerKind = ReminderVO.TriggerKinds.Add;
            entityEmailTemplate.Title = "Lease– New Code: (code)";
            entityEmailTemplate.Body = @"Dear Sir :
            Please note that Lease, Rental Kind: (RentalKind), Code: (code), date: (ContractDate),
            Start Date: (StartDate), EndDate: (EndDate)
            for for: (RealEstate), unite Name: (RealEstateUnit)
            in the total amount of (amount) For (client) has been created by (userName)

            Sincerely,
            (company name)";
            Serialize(entityEmailTemplate);

            entityEmailTemplate = new EntityEmailTemplate();
            entityEmailTemplate.EntityName = EntityNames.Lease;
            entityEmailTemplate.TriggerKind = ReminderVO.TriggerKinds.Edit;
            entityEmailTemplate.Title = "Lease – Edit Code: (code)";
            entityEmailTemplate.Body = @"Dear Sir :
            Please note that Lease, Rental Kind: (RentalKind), Code: (code), date: (ContractDate),
            Start Date: (StartDate), EndDate: (EndDate)
            for for: (RealEstate), unite Name: (RealEstateUnit)
            in the total amount of (amount) For (client) has been created by (userName)

            Sincerely,
            (company name)";
            Serialize(entityEmailTemplate);

            entityEmailTemplate = new EntityEmailTemplate();
            entityEmailTemplate.EntityName = EntityNames.Lease;
            entityEmailTemplate.TriggerKind = ReminderVO.TriggerKinds.Delete;
            entityEmailTemplate.Title = "Lease Order– Delete Code: (code)";
            entityEmailTemplate.Body = @"Dear Sir :
            Please note that Lease, Rental Kind: (RentalKind), Code: (code), date: (ContractDate),
            Start Date: (StartDate), EndDate: (EndDate)
            for for: (RealEstate), unite Name: (RealEstateUnit)
            in the total amount of (amount) For (client) has been created by (userName)

            Sincerely,
            (company name)";
            Serialize(entityEmailTemplate);

            // The Lease Date template is the only lease body with (days), counted from now to
            // EndDate.
            entityEmailTemplate = new EntityEmailTemplate();
            entityEmailTemplate.EntityName = EntityNames.Lease;
            entityEmailTemplate.TriggerKind = ReminderVO.TriggerKinds.Date;
            entityEmailTemplate.Title = "Lease Code: (code)";
            entityEmailTemplate.Body = @"Dear Sir :
            Please note that Lease, Rental Kind: (RentalKind), Code: (code), date: (ContractDate),
            Start Date: (StartDate), EndDate: (EndDate)
            for for: (RealEstate), unite Name: (RealEstateUnit)
            in the total amount of (amount) For (client)
            Will expire after (days) days

            Sincerely,
            (company name)";
            Serialize(entityEmailTemplate);

            // Document gets its Date template first, then Add, Edit and Delete. The order has no
            // effect on reading, since each pair has its own file.
            entityEmailTemplate = new EntityEmailTemplate();
            entityEmailTemplate.EntityName = EntityNames.Document;
            entityEmailTemplate.TriggerKind = ReminderVO.TriggerKinds.Date;
            entityEmailTemplate.Title = "Document Code: (code)";
            entityEmailTemplate.Body = @"Dear Sir :
            Please note that Document :(Document),as a Document Type: (DocumentType), for : (employee)
            Will expire after (days) days, on (ExpiryDate)

            Sincerely,
            (company name)";
            Serialize(entityEmailTemplate);

            entityEmailTemplate = new EntityEmailTemplate();
            entityEmailTemplate.EntityName = EntityNames.Document;
            entityEmailTemplate.TriggerKind = ReminderVO.TriggerKinds.Add;
            entityEmailTemplate.Title = "Document – New Code: (code)";
            entityEmailTemplate.Body = @"Dear Sir :
            Please note that Document :(Document),as a Document Type: (DocumentType), for : (employee)
            Will expire after (days) days, on (ExpiryDate)

            Sincerely,
            (company name)";
            Serialize(entityEmailTemplate);

            entityEmailTemplate = new EntityEmailTemplate();
            entityEmailTemplate.EntityName = EntityNames.Document;
            entityEmailTemplate.TriggerKind = ReminderVO.TriggerKinds.Edit;
            entityEmailTemplate.Title = "Document – Edit Code: (code)";
            entityEmailTemplate.Body = @"Dear Sir :
            Please note that Document :(Document),as a Document Type: (DocumentType), for : (employee)
            Will expire after (days) days, on (ExpiryDate)

            Sincerely,
            (company name)";
            Serialize(entityEmailTemplate);

            entityEmailTemplate = new EntityEmailTemplate();
            entityEmailTemplate.EntityName = EntityNames.Document;
            entityEmailTemplate.TriggerKind = ReminderVO.TriggerKinds.Delete;
            entityEmailTemplate.Title = "Document – Delete Code: (code)";
            entityEmailTemplate.Body = @"Dear Sir :
            Please note that Document :(Document),as a Document Type: (DocumentType), for : (employee)
            Will expire after (days) days, on (ExpiryDate)

            Sincerely,
            (company name)";
            Serialize(entityEmailTemplate);

            // Customer templates come last. Supplier, which shares the Customer branch in
            // Deserialize, gets no file here.
            entityEmailTemplate = new EntityEmailTemplate();
            entityEmailTemplate.EntityName = EntityNames.Customer;
            entityEmailTemplate.TriggerKind = ReminderVO.TriggerKinds.Add;
            entityEmailTemplate.Title = "Customer – New Code: (code)";
            entityEmailTemplate.Body = @"Dear Sir :
            Please note that Customer: (name), Code: (code)
            has been created by (userName)

            Sincerely,
            (company name)";
            Serialize(entityEmailTemplate);

            entityEmailTemplate = new EntityEmailTemplate();
            entityEmailTemplate.EntityName = EntityNames.Customer;
            entityEmailTemplate.TriggerKind = ReminderVO.TriggerKinds.Edit;
            entityEmailTemplate.Title = "Customer Voucher – Edit Code: (code)";
            entityEmailTemplate.Body = @"Dear Sir :
            Please note that Customer: (name), Code: (code)
            has been created by (userName)

            Sincerely,
            (company name)";
            Serialize(entityEmailTemplate);

            entityEmailTemplate = new EntityEmailTemplate();
            entityEmailTemplate.EntityName = EntityNames.Customer;
            entityEmailTemplate.TriggerKind = ReminderVO.TriggerKinds.Delete;
            entityEmailTemplate.Title = "Customer – Delete Code: (code)";
            entityEmailTemplate.Body = @"Dear Sir :
            Please note that Customer: (name), Code: (code)
            has been created by (userName)

            Sincerely,
            (company name)";
            // Writes CustomerDelete.xml, the last of the 46 files.
            Serialize(entityEmailTemplate);
            // The fixed return value means every write finished, since any failure before this
            // point surfaces as an exception instead.
            return "Ok";
        }
    }
}
