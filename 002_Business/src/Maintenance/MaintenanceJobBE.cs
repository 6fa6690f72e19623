/*
 * Handles the business rules for maintenance jobs. It creates new jobs with a per-property next
 * number, a code the DAO reports as unused, and blank grid rows. It loads jobs with extra blank
 * stage-item rows, validates and saves them, and soft- or hard-deletes them. It also turns
 * uninvoiced stage items into customer and insurance credit invoices, and links or unlinks
 * purchase invoices. All job persistence goes through the single `_dao`, while invoice,
 * cost-center and request objects are created per call. The order of calls matters: `Persist` runs
 * `validate`, which strips the blank rows that `GetNew` and `GetMaintenanceJobById` add.
 * `CreateMaintenanceJobInvoice` refuses stage items that have an `Item` but no saved Id, so the
 * job must be persisted first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Data.CommonMethods;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Maintenance;
using Data.VO.Store;

namespace Business.Maintenance;

/// <summary>
/// Holds no state besides `_dao`; each public method works on the job graph passed in or loaded by
/// Id, then merges it back.
/// </summary>
public class MaintenanceJobBE
{
    #region Fields

    /// <summary>
    /// Created with the instance and shared by every method here, except that `DeleteJobInvoice`
    /// makes a separate `MaintenanceJobDAO` for its lookup.
    /// </summary>
    Data.DAO.Maintenance.MaintenanceJobDAO _dao = new Data.DAO.Maintenance.MaintenanceJobDAO();

    #endregion Fields

    #region Get

    /// <summary>
    /// Builds an unsaved job for the given property and fills `Number` and `Code` through
    /// `getLastCodeNumber`. It adds 50 empty detail rows for the grid; `validate` later drops every
    /// row whose `MaintenanceKind` is still null.
    /// </summary>
    public async Task<MaintenanceJobVO> GetNew(MaintenanceJobPropertyVO maintenanceJobProperty)
    {
        MaintenanceJobVO maintenanceJob = new MaintenanceJobVO();
        maintenanceJob.MaintenanceJobProperty = maintenanceJobProperty;
        // Must follow the property assignment, because `getLastCodeNumber` reads
        // `MaintenanceJobProperty.Id`.
        await getLastCodeNumber(maintenanceJob);
        maintenanceJob.MaintenanceJobDetails = new List<MaintenanceJobDetailsVO>();
        for (int i = 0; i < 50; i++)
        {
            maintenanceJob.MaintenanceJobDetails.Add(new MaintenanceJobDetailsVO());
        }
        return maintenanceJob;
    }

    /// <summary>
    /// Numbering is scoped to the job's property. If the last stored number for that property is
    /// 41, the new job gets 42.
    /// </summary>
    async Task getLastCodeNumber(MaintenanceJobVO maintenanceJob)
    {
        maintenanceJob.Number = await _dao.GetLastNumber(maintenanceJob.MaintenanceJobProperty.Id) + 1;
        // The code from the DAO is passed through `GetLastDigit`, then passed through it again as
        // long as `isCodeExist` reports it taken. The loop therefore ends only once the helper
        // produces a code that is not stored.
        maintenanceJob.Code = await _dao.GetMaintenanceJobCode(maintenanceJob.MaintenanceJobProperty.Id);
        maintenanceJob.Code = Tools.StringLib.GetLastDigit(maintenanceJob.Code);
        while (await _dao.isCodeExist(maintenanceJob))
        {
            maintenanceJob.Code = Tools.StringLib.GetLastDigit(maintenanceJob.Code);
        }
    }

    /// <summary>
    /// Loads a job for editing. Each detail is given a stage and item list if it has none. Then 50
    /// empty stage items are appended after the existing ones, and one empty detail row is added at
    /// the end. These blanks have no `Item` or `MaintenanceKind`, so `validate` filters them out
    /// before saving.
    /// </summary>
    public async Task<MaintenanceJobVO> GetMaintenanceJobById(Guid maintenanceJobId)
    {
        MaintenanceJobVO maintenanceJob = await _dao.GetMaintenanceJobById(maintenanceJobId);
        foreach (MaintenanceJobDetailsVO detail in maintenanceJob.MaintenanceJobDetails)
        {
            if (detail.MaintenanceJobStage == null)
            {
                // The new stage exists only in memory, so the grid has a list to bind to.
                detail.MaintenanceJobStage = new MaintenanceJobStageVO();
                detail.MaintenanceJobStage.MaintenanceStageItems = new List<MaintenanceStageItemVO>();
            }
            // Inserting at `rowCount++` appends in order. With 3 stored items, blanks go to
            // indexes 3 through 52, giving 53 items.
            int rowCount = detail.MaintenanceJobStage.MaintenanceStageItems.Count;
            for (int i = 0; i < 50; i++)
            {
                detail.MaintenanceJobStage.MaintenanceStageItems.Insert(rowCount++, new MaintenanceStageItemVO());
            }
        }
        maintenanceJob.MaintenanceJobDetails.Add(new MaintenanceJobDetailsVO());
        return maintenanceJob;
    }

    #endregion Get

    #region Delete

    /// <summary>
    /// Soft delete. An already deleted job returns "IsDeleted" without saving. Otherwise a
    /// `DeletedReason` is required (`NoteIsNull` if empty), the flag is set, and the DAO merge
    /// result is returned.
    /// </summary>
    public async Task<string> Delete(MaintenanceJobVO maintenanceJob)
    {
        if (maintenanceJob.IsDeleted)
        {
            return "IsDeleted";
        }
        if (string.IsNullOrEmpty(maintenanceJob.DeletedReason))
        {
            throw new BEException(maintenanceJob.Code, BEException.MessageNumber.NoteIsNull);
        }
        maintenanceJob.IsDeleted = true;
        return await _dao.MergeAsync(maintenanceJob);
    }

    #endregion Delete

    #region Job Invoice

    /// <summary>
    /// Creates up to two credit invoices from the job's saved, uninvoiced stage items: one for
    /// customer-paid lines and one for insurance-paid lines. Each invoice that receives lines is
    /// saved and reloaded, its saved lines are tied back to the stage items, and it is linked to
    /// the job. The incoming `msg` is always overwritten. The returned job is reloaded from the DAO
    /// only when at least one invoice was saved.
    /// </summary>
    public async Task<(MaintenanceJobVO maintenanceJob, string msg)> CreateMaintenanceJobInvoice(MaintenanceJobVO maintenanceJob, string msg)
    {
        validateJobInvoice(ref maintenanceJob);

        Store.InvoiceBE invoiceBE = new();
        InvoiceVO invoiceCustomer = null;
        InvoiceVO invoiceInsurance = null;
        // Both invoices carry this note, so each can be traced back to the job code.
        string invoiceNote = "Maintenance Job: " + maintenanceJob.Code;

        // get new invoice of type SaleInvoice from InvoiceProperties
        (invoiceCustomer, invoiceInsurance, maintenanceJob) = await GetNewInvoiceForJob(invoiceCustomer, invoiceInsurance, maintenanceJob, invoiceBE);

        //check for null values
        if (maintenanceJob.MaintenanceJobInvoices == null)
        {
            // Created here so the links added below always have a list to go into.
            maintenanceJob.MaintenanceJobInvoices = new List<MaintenanceJobInvoiceVO>();
        }
        //loop on grid items
        maintenanceJob.MaintenanceJobDetails = maintenanceJob.MaintenanceJobDetails.Where(o => o.MaintenanceJobStage != null).ToList();
        // Details without a stage were dropped just above. Any stage item with an `Item` but an
        // empty Id means unsaved edits, so the whole run stops before anything is invoiced.
        foreach (MaintenanceJobDetailsVO maintenanceJobDetails in maintenanceJob.MaintenanceJobDetails)
        {
            if (maintenanceJobDetails.MaintenanceJobStage.MaintenanceStageItems.Any(o => o.Item != null && o.Id == Guid.Empty))
            {
                throw new BEException("some items are not saved", BEException.MessageNumber.TransactionMustBeSavedFirst);
            }
            // After the check above, the only items left with an empty Id are the blank padding
            // rows, which this removes.
            maintenanceJobDetails.MaintenanceJobStage.MaintenanceStageItems = maintenanceJobDetails.MaintenanceJobStage.MaintenanceStageItems.Where(o => o.Id != Guid.Empty).ToList();
            //loop on stageItems
            foreach (MaintenanceStageItemVO msItem in maintenanceJobDetails.MaintenanceJobStage.MaintenanceStageItems)
            {
                // skip items that are already invoiced or not to be invoiced
                if (msItem.IsInvoiced)
                {
                    continue;
                }
                // Only lines flagged `ToBeInvoiced` and not yet invoiced go on to become invoice
                // lines.
                if (!msItem.ToBeInvoiced)
                {
                    continue;
                }

                // A null `Tax` is accepted only when both tax amount and percentage are zero. Any
                // tax value without a selected tax account raises `SelectAccount`.
                if (msItem.Tax == null)
                {
                    if (msItem.TaxAmount > 0 || msItem.PercentageTax > 0)
                    {
                        throw new BEException("Tax for " + msItem.Item.Name, BEException.MessageNumber.SelectAccount);
                    }
                }

                // The unit is the item's unit with a conversion rate of 1, or null if the item has
                // none.
                InvoiceItemVO invoiceItem = new InvoiceItemVO
                {
                    Item = msItem.Item,
                    Unit = msItem.Item.Units.FirstOrDefault(o => o.ConversionRate == 1)?.Unit,
                    ItemPrice = msItem.ItemPrice,
                    PercentageTax = msItem.PercentageTax,
                    Quantity = msItem.Quantity,
                    Store = msItem.Store,
                    Tax = msItem.Tax,
                    TaxAmount = msItem.TaxAmount,
                    DiscountedMoney = msItem.DiscountedMoney
                };
                // The stage item points to this unsaved line until
                // `setInvoiceItem_maintenanceStageItem` swaps in the saved row. Its `IsInvoiced`
                // flag is stored only by the job merge at the end.
                msItem.InvoiceItem = invoiceItem;
                msItem.IsInvoiced = true;

                //add to customer or insurance invoice
                if (msItem.PaymentKind == MaintenanceStageItemVO.PaymentKinds.Customer)
                {
                    // Stage items whose payment kind is neither Customer nor Insurance get an
                    // invoice line and the invoiced flag here, but are added to neither invoice.
                    if (maintenanceJob.Customer == null)
                    {
                        throw new BEException(Data.CommonMethods.HelperName.Client, BEException.MessageNumber.FieldIsNull);
                    }
                    invoiceCustomer.InvoiceItems.Add(invoiceItem);
                }
                else if (msItem.PaymentKind == MaintenanceStageItemVO.PaymentKinds.Insurance)
                {
                    if (maintenanceJob.InsuranceCompany == null)
                    {
                        throw new BEException(Data.CommonMethods.HelperName.InsuranceCompany, BEException.MessageNumber.FieldIsNull);
                    }
                    invoiceInsurance.InvoiceItems.Add(invoiceItem);
                }
            }
        }
        // When the property asks for it, only the customer invoice and its lines get the job's
        // cost center; the insurance invoice is left as is.
        if (maintenanceJob.MaintenanceJobProperty.AssignCostCenterToInvoice)
        {
            invoiceCustomer.CostCenter = maintenanceJob.CostCenter;
            for (int j = 0; j < invoiceCustomer.InvoiceItems.Count; j++)
            {
                invoiceCustomer.InvoiceItems[j].CostCenter = maintenanceJob.CostCenter;
            }
        }

        // save Sale Invoice
        if (invoiceCustomer.InvoiceItems.Count > 0)
        {
            // The debit account is the customer's own account, or the parent's account when the
            // customer has none.
            invoiceCustomer.Type = InvoiceVO.InvoiceTypes.Credit;
            invoiceCustomer.CustomerSupplier = maintenanceJob.Customer;
            invoiceCustomer.ClientName = maintenanceJob.Customer.Name;
            invoiceCustomer.ClientPhone = maintenanceJob.Customer.CellPhone;
            if (maintenanceJob.Customer.Account != null)
            {
                invoiceCustomer.AccountDebit = maintenanceJob.Customer.Account;
            }
            else
            {
                invoiceCustomer.AccountDebit = maintenanceJob.Customer.Parent.Account;
            }
            invoiceCustomer.IsLocked = true;
            invoiceCustomer.Note = invoiceNote;
            // After the auto-save, the invoice is reloaded by code and property so its lines carry
            // saved Ids. Matching them back to stage items needs those Ids.
            await invoiceBE.Persist(invoiceCustomer, isAutoSave: true);
            invoiceCustomer = await new Data.DAO.Store.InvoiceDAO().GetInvoiceByCode(invoiceCustomer.Code, invoiceCustomer.InvoiceProperty);
            // `false` limits the matching to stage items that are not insurance-paid.
            setInvoiceItem_maintenanceStageItem(invoiceCustomer, maintenanceJob, false);
            MaintenanceJobInvoiceVO maintenanceJobInvoice = new ();
            maintenanceJobInvoice.Invoice = invoiceCustomer;
            maintenanceJobInvoice.MaintenanceJob = maintenanceJob;

            maintenanceJob.MaintenanceJobInvoices.Add(maintenanceJobInvoice);
        }

        // save Insurance Invoice
        if (invoiceInsurance.InvoiceItems.Count > 0)
        {
            // The insurance company is the counterparty and supplies the debit account, its own or
            // its parent's. The client name and phone still come from the job's customer.
            invoiceInsurance.Type = InvoiceVO.InvoiceTypes.Credit;

            //company
            invoiceInsurance.CustomerSupplier = maintenanceJob.InsuranceCompany;
            //customer
            invoiceInsurance.ClientName = maintenanceJob.Customer.Name;
            invoiceInsurance.ClientPhone = maintenanceJob.Customer.CellPhone;

            if (maintenanceJob.InsuranceCompany.Account != null)
            {
                invoiceInsurance.AccountDebit = maintenanceJob.InsuranceCompany.Account;
            }
            else
            {
                invoiceInsurance.AccountDebit = maintenanceJob.InsuranceCompany.Parent.Account;
            }

            invoiceInsurance.IsLocked = true;
            invoiceInsurance.Note = invoiceNote;
            await invoiceBE.Persist(invoiceInsurance, isAutoSave: true);
            invoiceInsurance = await new Data.DAO.Store.InvoiceDAO().GetInvoiceByCode(invoiceInsurance.Code, invoiceInsurance.InvoiceProperty);
            // `true` limits the matching to insurance-paid stage items.
            setInvoiceItem_maintenanceStageItem(invoiceInsurance, maintenanceJob, true);

            MaintenanceJobInvoiceVO maintenanceJobInvoice = new ();
            maintenanceJobInvoice.Invoice = invoiceInsurance;
            maintenanceJobInvoice.MaintenanceJob = maintenanceJob;
            maintenanceJob.MaintenanceJobInvoices.Add(maintenanceJobInvoice);
        }

        // The job, its invoiced flags and its new invoice links are merged only if some line was
        // invoiced. It is then reloaded so the caller gets the stored state.
        if (invoiceCustomer.InvoiceItems.Count > 0 || invoiceInsurance.InvoiceItems.Count > 0)
        {
            await _dao.MergeAsync(maintenanceJob);
            maintenanceJob = await _dao.GetMaintenanceJobById(maintenanceJob.Id);
            msg = "The invoice was saved successfully";
        }
        else
        {
            msg = "No items to invoice, the invoice was not saved";
        }
        return (maintenanceJob, msg);
    }

    /// <summary>
    /// This replaces each unsaved invoice item on a stage item with the saved item of the invoice
    /// (the insurance invoice for insurance items, else the customer invoice) that has the same
    /// item, price, quantity and store. Two identical lines would both match the first saved row.
    /// </summary>
    void setInvoiceItem_maintenanceStageItem(InvoiceVO invoice, MaintenanceJobVO maintenanceJob, bool isInsurance)
    {
        foreach (MaintenanceJobDetailsVO msItem in maintenanceJob.MaintenanceJobDetails)
        {
            foreach (var stageItem in msItem.MaintenanceJobStage.MaintenanceStageItems)
            {
                // Only links still pointing to a line built in this run (empty Id) are replaced.
                // The side test compares "is insurance" with `isInsurance`, so `false` covers
                // every non-insurance kind.
                if (stageItem.InvoiceItem != null && stageItem.InvoiceItem.Id == Guid.Empty
                    && (stageItem.PaymentKind == MaintenanceStageItemVO.PaymentKinds.Insurance) == isInsurance)
                {
                    // If no saved row matches on item, price, quantity and store, `FirstOrDefault`
                    // gives null and the stage item loses its invoice link.
                    stageItem.InvoiceItem = invoice.InvoiceItems.FirstOrDefault(o =>
                    o.Item.Id == stageItem.Item.Id
                    && o.ItemPrice == stageItem.ItemPrice
                    && o.Quantity == stageItem.Quantity
                    && (o.Store.Id == stageItem.Store.Id)
                    );
                }
            }
        }
    }

    void validateJobInvoice(ref MaintenanceJobVO maintenanceJob)
    {

    }

    /// <summary>
    /// Prepares blank customer and insurance invoices. Each uses the job property's own invoice
    /// property for that side, or else the default property for the property's `InvoiceKind`. The
    /// incoming invoice arguments are replaced, and the job is returned as passed in.
    /// </summary>
    private async Task<(InvoiceVO invoiceCustomer, InvoiceVO invoiceInsurance, MaintenanceJobVO maintenanceJob)> GetNewInvoiceForJob(
        InvoiceVO invoiceCustomer,
        InvoiceVO invoiceInsurance,
        MaintenanceJobVO maintenanceJob,
        Business.Store.InvoiceBE invoiceBE)
    {
        // If no default saved
        Data.DAO.Store.InvoicePropertiesDAO invoiceInvoicePropertiesDAO = new Data.DAO.Store.InvoicePropertiesDAO();

        // Both sides use this kind and the same default lookup. With neither side configured, both
        // invoices are built from the same default property.
        InvoiceVO.Kinds invoiceKind = maintenanceJob.MaintenanceJobProperty.InvoiceKind;

        // Used the saved on property
        if (maintenanceJob.MaintenanceJobProperty.InvoicePropertyForCustomer == null)
            invoiceCustomer = await invoiceBE.GetNewInvoice(await invoiceInvoicePropertiesDAO.GetInvoicePropertyDefault(invoiceKind, false));
        else
            invoiceCustomer = await invoiceBE.GetNewInvoice(maintenanceJob.MaintenanceJobProperty.InvoicePropertyForCustomer);

        // Any lines the new invoice came with are removed, so it holds only stage-item lines.
        // `SpecialNumber` carries the job code.
        invoiceCustomer.InvoiceItems.Clear();
        invoiceCustomer.SpecialNumber = maintenanceJob.Code;
        // Used the saved on property
        if (maintenanceJob.MaintenanceJobProperty.InvoicePropertyForInsurance == null)
            invoiceInsurance = await invoiceBE.GetNewInvoice(await invoiceInvoicePropertiesDAO.GetInvoicePropertyDefault(invoiceKind, false));
        else
            invoiceInsurance = await invoiceBE.GetNewInvoice(maintenanceJob.MaintenanceJobProperty.InvoicePropertyForInsurance);

        invoiceInsurance.InvoiceItems.Clear();
        invoiceInsurance.SpecialNumber = maintenanceJob.Code;

        return (invoiceCustomer, invoiceInsurance, maintenanceJob);
    }

    #endregion Job Invoice

    #region Persist

    /// <summary>
    /// Validates and saves a job. `validate` may trim rows, assign a number and set
    /// back-references. For a new job whose property auto-creates cost centers, a cost center is
    /// built under the property's parent cost center and named "code - special number", for example
    /// "A12 - 555". It is validated and attached before the merge.
    /// </summary>
    public async Task<string> Persist(MaintenanceJobVO maintenanceJob)
    {
        await validate(maintenanceJob);
        //if job is new 
        // create Cost Center if auto create
        if (maintenanceJob.Id == Guid.Empty && maintenanceJob.MaintenanceJobProperty.AutoCreateCostCenter)
        {
            Accounts.CostCenterBE costCenterBE = new();
            maintenanceJob.CostCenter = await costCenterBE.GetNew(maintenanceJob.MaintenanceJobProperty.ParentCostCenter, CostCenterVO.ObjectKinds.CostCenter);
            maintenanceJob.CostCenter.LocalName = maintenanceJob.Code + " - " + maintenanceJob.SpecialNumber;
            await costCenterBE.validation(maintenanceJob.CostCenter);
        }
        return await _dao.MergeAsync(maintenanceJob);
    }

    /// <summary>
    /// Checks are made in order and the first failure throws. Along the way the job is changed:
    /// blank rows and items are removed, back-references and item sequences are set, a linked
    /// request is marked finished, and invoice times and lines are tidied.
    /// </summary>
    async Task validate(MaintenanceJobVO maintenanceJob)
    {
        if (maintenanceJob.MaintenanceJobProperty == null)
        {
            throw new BEException(maintenanceJob.Code, BEException.MessageNumber.PropertyNotSelected);
        }
        if (maintenanceJob.MaintenanceElement == null)
        {
            throw new BEException(Data.CommonMethods.HelperName.MaintenanceElement, BEException.MessageNumber.FieldIsNull);
        }
        if (maintenanceJob.MaintenanceModel == null)
        {
            throw new BEException(Data.CommonMethods.HelperName.Model, BEException.MessageNumber.FieldIsNull);
        }
        if (maintenanceJob.Customer == null)
        {
            throw new BEException(Data.CommonMethods.HelperName.Client, BEException.MessageNumber.FieldIsNull);
        }
        // Code and number uniqueness are both checked by the DAO against stored jobs.
        if (await _dao.isCodeExist(maintenanceJob))
        {
            throw new BEException(maintenanceJob.Code, BEException.MessageNumber.CodeExist);
        }
        if (await _dao.isNumberExist(maintenanceJob))
        {
            throw new BEException(maintenanceJob.Number.ToString(), BEException.MessageNumber.NumerExist);
        }
        // This count includes the blank rows, so a grid holding only blanks passes here. The count
        // check after filtering catches that case.
        if (maintenanceJob.MaintenanceJobDetails.Count == 0)
        {
            throw new BEException(maintenanceJob.Code, BEException.MessageNumber.GridIsEmpty);
        }
        // Removes detail rows with no maintenance kind, which includes the padding rows from
        // `GetNew` and `GetMaintenanceJobById`.
        maintenanceJob.MaintenanceJobDetails = maintenanceJob.MaintenanceJobDetails.Where(detail => detail.MaintenanceKind != null).ToList();
        if (maintenanceJob.MaintenanceJobDetails.Any(detail => detail.MaintenanceKind == null))
        {
            throw new BEException(Data.CommonMethods.HelperName.MaintenanceKind, BEException.MessageNumber.GridIsEmpty);
        }
        // A number is assigned only to a new job still at 0, using the same last-plus-one rule as
        // `getLastCodeNumber`.
        if (maintenanceJob.Number == 0 && maintenanceJob.Id == Guid.Empty)
        {
            maintenanceJob.Number = await _dao.GetLastNumber(maintenanceJob.MaintenanceJobProperty.Id) + 1;
        }

        //validate detalis
        if (maintenanceJob.MaintenanceJobDetails.Count == 0)
        {
            throw new BEException(Data.CommonMethods.HelperName.MaintenanceKind, BEException.MessageNumber.GridIsEmpty);
        }
        // `i` is the 1-based position among the kept rows and is used in the dimension messages.
        // The third kept row reports "Row: 3" even if blanks came before it in the grid.
        int i = 0;
        foreach (MaintenanceJobDetailsVO detail in maintenanceJob.MaintenanceJobDetails)
        {
            i++;
            maintenanceJob.MaintenanceJobProperty = maintenanceJob.MaintenanceJobProperty.Unproxy();
            // Defective and part are required on each row unless the property hides those fields.
            if (!maintenanceJob.MaintenanceJobProperty.HideMaintenanceDefective)
            {
                if (detail.MaintenanceDefective == null)
                {
                    throw new BEException(Data.CommonMethods.HelperName.MaintenanceDefective, BEException.MessageNumber.FieldIsNull);
                }
            }
            if (!maintenanceJob.MaintenanceJobProperty.HideMaintenancePart)
            {
                if (detail.MaintenancePart == null)
                {
                    throw new BEException(Data.CommonMethods.HelperName.MaintenancePart, BEException.MessageNumber.FieldIsNull);
                }
            }
            // Each kept row is pointed back at this job before saving.
            detail.MaintenanceJob = maintenanceJob;
            if (detail.MaintenanceJobStage == null)
            {
                throw new BEException(Data.CommonMethods.HelperName.MaintenanceStage, BEException.MessageNumber.FieldIsNull);
            }
            //validate stage Items
            if (detail.MaintenanceJobStage.MaintenanceStageItems != null)
            {
                // remove empty items
                detail.MaintenanceJobStage.MaintenanceStageItems = detail.MaintenanceJobStage.MaintenanceStageItems.Where(o => o.Item != null).ToList();
                // Runs after items with no `Item` are removed, so only real lines are checked,
                // back-linked and numbered.
                foreach (MaintenanceStageItemVO item in detail.MaintenanceJobStage.MaintenanceStageItems)
                {
                    item.MaintenanceJobStage = detail.MaintenanceJobStage;
                    // validate payment equal total
                    if (item.PaymentKind == MaintenanceStageItemVO.PaymentKinds.Maintenance && Math.Abs(item.CustomerAmount + item.InsuranceAmount - item.TotalNet) >= 0.001M)
                    {
                        throw new BEException(Data.CommonMethods.HelperName.TotalNetCaption, BEException.MessageNumber.AmountMustBeEqualTo);
                    }
                    if (item.PaymentKind == MaintenanceStageItemVO.PaymentKinds.Customer && Math.Abs(item.CustomerAmount - item.TotalNet) >= 0.001M)
                    {
                        throw new BEException(Data.CommonMethods.HelperName.CustomerAmount, BEException.MessageNumber.AmountMustBeEqualTo);
                    }
                    if (item.PaymentKind == MaintenanceStageItemVO.PaymentKinds.Insurance && item.InsuranceAmount != item.TotalNet)
                    {
                        throw new BEException(Data.CommonMethods.HelperName.InsuranceAmount, BEException.MessageNumber.AmountMustBeEqualTo);
                    }
                    if (item.Store == null)
                    {
                        throw new BEException(Data.CommonMethods.HelperName.Store, BEException.MessageNumber.FieldIsNull);
                    }
                    // The sequence is the 1-based position in the filtered list, so the first kept
                    // item gets 1.
                    item.ItemSequence = detail.MaintenanceJobStage.MaintenanceStageItems.IndexOf(item) + 1;
                }
            }
            // When the property shows weight and dimensions, all four must be above zero. The
            // message names the row and the field.
            if (maintenanceJob.MaintenanceJobProperty.ShowWeightAndDimension == CommonVO.ToggleOption.Yes)
            {
                if (detail.Weight <= 0)
                {
                    throw new BEException($"Row: {i} \nWeight" , BEException.MessageNumber.MustBeGreaterThanZero);
                }
                if (detail.DimensionLength <= 0)
                {
                    throw new BEException($"Row: {i} \nDimension Length", BEException.MessageNumber.MustBeGreaterThanZero);
                }
                if (detail.DimensionWidth <= 0)
                {
                    throw new BEException($"Row: {i} \nDimension Width", BEException.MessageNumber.MustBeGreaterThanZero);
                }
                if (detail.DimensionHeight <= 0)
                {
                    throw new BEException($"Row: {i} \nDimension Height", BEException.MessageNumber.MustBeGreaterThanZero);
                }
            }
        }
        //validate request
        if (maintenanceJob.MaintenanceRequest != null)
        {
            // Saving a job marks its linked request as Finished.
            if (maintenanceJob.MaintenanceRequest.Status != MaintenanceContractVO.Statuses.Finished)
            {
                maintenanceJob.MaintenanceRequest.Status = MaintenanceContractVO.Statuses.Finished;
            }
        }
        //validate invoice item
        if (maintenanceJob.MaintenanceJobInvoices != null)
        {
            // An invoice time before the year 2000 is treated as unset. It is rebuilt from the
            // invoice date's year, month and day plus the current clock time. Each linked invoice
            // also loses any lines with no `Item`.
            foreach (var inv in maintenanceJob.MaintenanceJobInvoices)
            {
                if (inv.Invoice != null)
                    if (inv.Invoice.InvoiceTime.Year < 2000)
                    {
                        inv.Invoice.InvoiceTime = new DateTime(inv.Invoice.InvoiceDate.Year, inv.Invoice.InvoiceDate.Month, inv.Invoice.InvoiceDate.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
                    }
                //remove what is empty
                inv.Invoice.InvoiceItems = inv.Invoice.InvoiceItems.Where(o => o.Item != null).ToList();
            }
        }
    }

    #endregion Persist

    #region Helper Functions

    /// <summary>
    /// Fills a job from its request. It does nothing if the job or request is null. Otherwise it
    /// reloads the request by Id and copies its header fields onto the job. If the request has
    /// kinds, the job's details are replaced with one row per kind. If it has none, the existing
    /// details are kept.
    /// </summary>
    public async Task GetMaintenanceJobItems_FromRequest(MaintenanceJobVO maintenanceJob)
    {
        if (maintenanceJob == null || maintenanceJob.MaintenanceRequest == null)
        {
            return;
        }
        // fill From Request
        maintenanceJob.MaintenanceRequest = await new Data.DAO.Maintenance.MaintenanceRequestDAO().GetMaintenanceRequestById(maintenanceJob.MaintenanceRequest.Id);
        //copy fields from MaintenanceRequest
        maintenanceJob.Customer = maintenanceJob.MaintenanceRequest.Customer;
        maintenanceJob.InsuranceCompany = maintenanceJob.MaintenanceRequest.InsuranceCompany;
        maintenanceJob.MaintenanceCompany = maintenanceJob.MaintenanceRequest.MaintenanceCompany;
        maintenanceJob.MaintenanceElement = maintenanceJob.MaintenanceRequest.MaintenanceElement;
        maintenanceJob.MaintenanceModel = maintenanceJob.MaintenanceRequest.MaintenanceModel;
        maintenanceJob.Note = maintenanceJob.MaintenanceRequest.Note;
        maintenanceJob.Priority = maintenanceJob.MaintenanceRequest.Priority;
        maintenanceJob.RealEstateUnit = maintenanceJob.MaintenanceRequest.RealEstateUnit;
        maintenanceJob.DueDate = maintenanceJob.MaintenanceRequest.DueDate;
        maintenanceJob.Sender = maintenanceJob.MaintenanceRequest.Sender;
        maintenanceJob.Receiver = maintenanceJob.MaintenanceRequest.Receiver;
        //do we have any request kinds??
        if (maintenanceJob.MaintenanceRequest.RequestKinds == null || maintenanceJob.MaintenanceRequest.RequestKinds.Count == 0)
        {
            return;
        }
        // Needs an existing details list. Any rows already there, including the blank padding from
        // `GetNew`, are discarded.
        maintenanceJob.MaintenanceJobDetails.Clear();//clear existing details
        foreach (MaintenanceRequestKindVO reqDetail in maintenanceJob.MaintenanceRequest.RequestKinds)
        {
            MaintenanceJobDetailsVO jobDetail = new MaintenanceJobDetailsVO();
            jobDetail.MaintenanceJob = maintenanceJob;
            jobDetail.MaintenanceKind = reqDetail.MaintenanceKind;
            jobDetail.MaintenancePart = reqDetail.MaintenancePart;
            jobDetail.MaintenanceDefective = reqDetail.MaintenanceDefective;
            jobDetail.Note = reqDetail.Note;
            jobDetail.FileName = reqDetail.FileName;
            jobDetail.Photo1 = reqDetail.Photo1;
            jobDetail.Photo2 = reqDetail.Photo2;
            jobDetail.Photo3 = reqDetail.Photo3;
            jobDetail.Quantity = reqDetail.Quantity;
            jobDetail.Repeated = reqDetail.Repeated;
            jobDetail.Weight = reqDetail.Weight;
            jobDetail.DimensionLength = reqDetail.DimensionLength;
            jobDetail.DimensionHeight = reqDetail.DimensionHeight;
            jobDetail.DimensionWidth = reqDetail.DimensionWidth;
            maintenanceJob.MaintenanceJobDetails.Add(jobDetail);
        }
    }
    #endregion Helper Functions

    #region Support
    /// <summary>
    /// Hard delete: loads the job by Id and removes it through the DAO, unlike the soft delete
    /// taking a job object.
    /// </summary>
    public async Task<string> Delete(Guid MaintenanceJobID)
    {
        var r = await _dao.GetMaintenanceJobById(MaintenanceJobID);

        return await _dao.DeleteAsync(r);
    }

    /// <summary>
    /// Undoes a soft delete by clearing `IsDeleted` and running the full `Persist`. The job is
    /// therefore restored only if it still passes `validate`.
    /// </summary>
    public async Task<string> MaintenancePost(Guid MaintenanceJobID)
    {
        MaintenanceJobVO MaintenanceJob = await _dao.GetMaintenanceJobById(MaintenanceJobID);
        MaintenanceJob.IsDeleted = false;

        return await Persist(MaintenanceJob);
    }
    #endregion Support


    /// <summary>
    /// Finds the job link for the given invoice through the DAO lookup that takes `invoice.Id`.
    /// Every stage item whose invoice line belongs to that invoice gets `IsInvoiced` cleared and
    /// its line link removed, each merged on its own, so `CreateMaintenanceJobInvoice` can invoice
    /// it again. Returns true if a link was found, false otherwise.
    /// </summary>
    internal async Task<bool> DeleteJobInvoice(InvoiceVO invoice)
    {
        var maintenanceJobInvoice = await new Data.DAO.Maintenance.MaintenanceJobDAO().GetMaintenanceJobInvoiceById(invoice.Id);
        if (maintenanceJobInvoice != null)
        {
            foreach (MaintenanceJobDetailsVO mjdet in maintenanceJobInvoice.MaintenanceJob.MaintenanceJobDetails)
            {
                foreach (MaintenanceStageItemVO msitem in mjdet.MaintenanceJobStage.MaintenanceStageItems)
                {
                    if (msitem.InvoiceItem != null && msitem.InvoiceItem.Invoice.Id == invoice.Id)
                    {
                        msitem.IsInvoiced = false;
                        msitem.InvoiceItem = null;
                        await _dao.MergeAsync(msitem);
                    }
                }
            }
            await _dao.MergeAsync(maintenanceJobInvoice);
            return true;
        }
        return false;
    }
    /// <summary>
    /// Links a purchase invoice to a maintenance job
    /// </summary>
    public async Task<string> LinkPurchaseInvoiceToJob(MaintenanceJobVO maintenanceJob, InvoiceVO purchaseInvoice)
    {
        // Errors raised as `BEException` are rethrown unchanged. Any other exception is wrapped in
        // a `BEException` with `ObjectDoesnotExsit` and the original message.
        try
        {
            if (maintenanceJob == null || maintenanceJob.Id == Guid.Empty)
            {
                throw new BEException("MaintenanceJob", BEException.MessageNumber.FieldIsNull);
            }

            if (purchaseInvoice == null || purchaseInvoice.Id == Guid.Empty)
            {
                throw new BEException("PurchaseInvoice", BEException.MessageNumber.FieldIsNull);
            }

            // Only Purchase-kind invoices may be linked; the rejection reuses the `FieldIsNull`
            // message number.
            if (purchaseInvoice.Kind != InvoiceVO.Kinds.Purchase)
            {
                throw new BEException("Invoice must be a Purchase invoice", BEException.MessageNumber.FieldIsNull);
            }

            // Initialize collection if null
            if (maintenanceJob.MaintenanceJobInvoices == null)
            {
                maintenanceJob.MaintenanceJobInvoices = new List<MaintenanceJobInvoiceVO>();
            }

            // Check if this purchase invoice is already linked
            bool alreadyLinked = maintenanceJob.MaintenanceJobInvoices.Any(ji => ji.Invoice != null && ji.Invoice.Id == purchaseInvoice.Id);

            // A link to the same invoice Id returns a message and saves nothing.
            if (alreadyLinked)
            {
                return "This purchase invoice is already linked to this maintenance job.";
            }

            // Create new link
            var maintenanceJobInvoice = new MaintenanceJobInvoiceVO
            {
                MaintenanceJob = maintenanceJob,
                Invoice = purchaseInvoice,
                InvoiceFor = MaintenanceJobInvoiceVO.InvoiceFors.Job
            };

            // Add to collection
            maintenanceJob.MaintenanceJobInvoices.Add(maintenanceJobInvoice);

            // Missing back-references from details to the job and from stage items to their stage
            // are filled in before the save. Only the new link object is merged, not the whole
            // job.
            if (maintenanceJob.MaintenanceJobDetails != null)
            {
                foreach (var detail in maintenanceJob.MaintenanceJobDetails)
                {
                    // Set reverse reference
                    if (detail.MaintenanceJob == null)
                    {
                        detail.MaintenanceJob = maintenanceJob;
                    }

                    // Ensure MaintenanceStageItems have proper MaintenanceJobStage reference
                    if (detail.MaintenanceJobStage?.MaintenanceStageItems != null)
                    {
                        foreach (var stageItem in detail.MaintenanceJobStage.MaintenanceStageItems)
                        {
                            if (stageItem.MaintenanceJobStage == null)
                            {
                                stageItem.MaintenanceJobStage = detail.MaintenanceJobStage;
                            }
                        }
                    }
                }
            }

            // Save the link
            await _dao.MergeAsync(maintenanceJobInvoice);

            return $"Purchase invoice {purchaseInvoice.Code} has been successfully linked to maintenance job {maintenanceJob.Code}.";
        }
        catch (BEException)
        {
            throw;
        }
        catch (Exception ex)
        {
            throw new BEException("Error linking purchase invoice: " + ex.Message, BEException.MessageNumber.ObjectDoesnotExsit);
        }
    }
    /// <summary>
    /// Removes a purchase invoice link from the job. Unlike linking, it does not check the invoice
    /// kind. The error handling matches `LinkPurchaseInvoiceToJob`.
    /// </summary>
    public async Task<string> UnlinkPurchaseInvoiceFromJob(MaintenanceJobVO maintenanceJob, InvoiceVO purchaseInvoice)
    {
        try
        {
            if (maintenanceJob == null || maintenanceJob.Id == Guid.Empty)
            {
                throw new BEException("MaintenanceJob", BEException.MessageNumber.FieldIsNull);
            }

            if (purchaseInvoice == null || purchaseInvoice.Id == Guid.Empty)
            {
                throw new BEException("PurchaseInvoice", BEException.MessageNumber.FieldIsNull);
            }

            // Check if collection is null
            if (maintenanceJob.MaintenanceJobInvoices == null)
            {
                return "No invoices are linked to this maintenance job.";
            }

            // Find the linked invoice
            var linkInvoice = maintenanceJob.MaintenanceJobInvoices.FirstOrDefault(ji => ji.Invoice != null && ji.Invoice.Id == purchaseInvoice.Id);

            if (linkInvoice == null)
            {
                return "This purchase invoice is not linked to this maintenance job.";
            }

            // The link is always removed from the in-memory list.
            maintenanceJob.MaintenanceJobInvoices.Remove(linkInvoice);

            // Remove from database if it has an ID
            if (linkInvoice.Id != Guid.Empty)
            {
                // Only a link with a stored Id is deleted from the database; a link with an empty
                // Id exists only in memory.
                await _dao.DeleteAsync(linkInvoice);
            }

            return $"Purchase invoice {purchaseInvoice.Code} has been successfully unlinked from maintenance job {maintenanceJob.Code}.";
        }
        catch (BEException)
        {
            throw;
        }
        catch (Exception ex)
        {
            throw new BEException("Error unlinking purchase invoice: " + ex.Message, BEException.MessageNumber.ObjectDoesnotExsit);
        }
    }

}
