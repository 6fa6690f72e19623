/*
 * Business logic for customer and supplier records: building new records with generated numbers,
 * validating and saving them with their ledger accounts, moving them between groups, importing
 * them and their special item prices from Excel tables, reading identity card data into them, and
 * loading lists with account balances. Saving runs through Persist, which numbers, validates,
 * trims price rows, creates accounts for new records and sets credit limits before persisting or
 * merging. Most list loaders map positional object[] rows from CustomerSupplierDAO into new value
 * objects, and several send ids or codes in batches of 2000. Persist, the numbering helpers and
 * the transfer helpers share the single dao field.
 */
using System;
using Data;
using System.Collections.Generic;
using System.Net.Mail;
using Data.VO;
using System.Linq;
using Data.DAO;
using Data.DAO.Commons;
using System.Threading.Tasks;
using Data.VO.Accounts;
using Data.VO.Commons;
using System.Data;
using Data.DAO.Settings;
using Business.Commons;
using System.Data.SqlClient;
using Data.VO.Online;
using Data.VO.Accounts.Representative;
using Data.DAO.Accounts;
using Business.Online;
using AE.EmiratesId.IdCard.DataModels;
using System.Text.Json;
using Data.CommonMethods;
using System.IO;
using Plugins.IDReaderUAE2;
using System.Reflection;
using Data.VO.Store;
using Data.DAO.Store;
using Data.VO.CRM;
using Data.VO.HR;

namespace Business.Accounts
{
    /// <summary>
    /// Derives from BaseBE for CustomerSupplierVO; apart from the dao field, no method keeps state
    /// between calls.
    /// </summary>
    public class CustomerSupplierBE : BaseBE<CustomerSupplierVO>
    {
        /// <summary>
        /// One DAO instance per BE object, used for numbering, existence checks, transfers, saving
        /// and most loaders; other DAOs (settings, accounts, teachers, items) are created fresh
        /// inside the methods that need them.
        /// </summary>
        CustomerSupplierDAO dao = new CustomerSupplierDAO();

        /// <summary>
        /// Builds an unsaved record under the given group. It copies the parent's branch and lead
        /// flag, numbers the record through GetCustomerSupplierCode, adds fifty blank special price
        /// rows and sets AddAcountByDefault when the settings ask for an account per customer or
        /// per supplier of the matching kind. A null parent gives a root record numbered 10001.
        /// </summary>
        public async Task<CustomerSupplierVO> GetNewCustSupp(CustomerSupplierVO parent, CustomerSupplierVO.Kinds kind)
        {
            // A null setting is tolerated here and simply leaves AddAcountByDefault false.
            var customerSupplierSetting = await new CustomerSupplierSettingDAO().GetCustomerSupplierSetting();
            var custSupp = new CustomerSupplierVO
            {
                IsActive = true,
                Parent = parent,
                Kind = kind,
            };

            if (parent != null && parent.Branch != null)
            {
                custSupp.Branch = parent.Branch;
            }

            // Must run after Parent and Kind are set, because the numbering reads both.
            await GetCustomerSupplierCode(custSupp);

            custSupp.CustomerSupplierItemPrices = new List<CustomerSupplierItemPricesVO>();
            // Fifty empty rows are pre-allocated; Persist later drops every row whose Item is
            // still null, so unused rows are not kept.
            for (int i = 0; i < 50; i++)
            {
                custSupp.CustomerSupplierItemPrices.Add(new CustomerSupplierItemPricesVO());
            }

            // The customer and supplier flags are checked separately, so AccountForeachCustomer
            // has no effect on a supplier and the reverse.
            if (customerSupplierSetting != null && customerSupplierSetting.AccountForeachCustomer && custSupp.Kind == CustomerSupplierVO.Kinds.Customer)
            {
                custSupp.AddAcountByDefault = true;
            }
            else if (customerSupplierSetting != null && customerSupplierSetting.AccountForeachSupplier && custSupp.Kind == CustomerSupplierVO.Kinds.Supplier)
            {
                custSupp.AddAcountByDefault = true;
            }
            
            if (parent != null)
            {
                custSupp.IsLead = parent.IsLead;
            }

            return custSupp;
        }

        /// <summary>
        /// Sets Number and Code together, Code being the number as text. A root record gets 10001;
        /// the first child of a group gets the parent's number with a 1 appended, so parent 10001
        /// gives 100011 and its first child 1000111; any later child takes the number the DAO
        /// reports for the parent's group and kind. Each level adds a digit, and Convert.ToInt32
        /// throws OverflowException once the text exceeds 2147483647.
        /// </summary>
        public async Task GetCustomerSupplierCode(CustomerSupplierVO custSupp)
        {
            if (custSupp.Parent == null)
            {
                custSupp.Number = Convert.ToInt32("10001");
                custSupp.Code = custSupp.Number.ToString();
            }
            else if (await dao.isFirstItemInGroup(custSupp.Parent))
            {
                custSupp.Number = Convert.ToInt32(custSupp.Parent.Number + "1");
                custSupp.Code = custSupp.Number.ToString();
            }
            else
            {
                // Whether this number is still free is checked later by Persist, which replaces a
                // taken one.
                custSupp.Number = await dao.GetLastNumberByGroup(custSupp.Parent.Id, custSupp.Kind);
                custSupp.Code = custSupp.Number.ToString();
            }
        }

        /// <summary>
        /// Moves the records flagged IsToTransfer into toCategory by replacing their Parent, then
        /// merges them in one call. Only when the target category has an account are the records'
        /// voucher items, invoices, orders and teacher rows repointed to that account first;
        /// without one, just the Parent changes. fromCategory is checked only for null and for an
        /// Id different from toCategory's. Returns the merge result, or a fixed message when
        /// nothing was flagged.
        /// </summary>
        public async Task<string> Transfer(IList<CustomerSupplierVO> list, CustomerSupplierVO fromCategory, CustomerSupplierVO toCategory)
        {
            if (fromCategory == null || toCategory == null)
            {
                throw new BEException("From Category is null OR To Category is null", BEException.MessageNumber.FieldIsNull);
            }
            if (fromCategory.Id == toCategory.Id)
            {
                throw new BEException("the transfer Con NOT From and To the same Category", BEException.MessageNumber.FieldIsNull);
            }

            // Reassigning the parameter filters only the local view; the caller's list keeps every
            // record, flagged or not.
            list = (list.Where(o => o.IsToTransfer)).ToList();
            var daoTeacher = new TeacherDAO();

            foreach (CustomerSupplierVO customerSupplier in list)
            {
                // Parent is set first so that the account read on the next line is the target
                // category's account.
                customerSupplier.Parent = toCategory;

                if (customerSupplier.Parent.Account != null)
                {
                    var newAccount = customerSupplier.Parent.Account;

                    // Voucher items are moved first, then invoices, orders and teacher rows; each
                    // helper issues one single-column update per row it finds.
                    await transferVouchers(customerSupplier, newAccount);

                    await transferInvoices(customerSupplier, newAccount);

                    await transferOrders(customerSupplier, newAccount);

                    // Teacher rows tied to the record have their Account replaced and are saved
                    // back as one list.
                    var teacherList = await daoTeacher.GetCustomerSupplierTeachersBy(customerSupplier.Id);

                    for (int i = 0; i < teacherList.Count; i++)
                    {
                        teacherList[i].Account = newAccount;
                    }
                    await daoTeacher.PersistList(teacherList);
                }
            }

            // MergeList runs only when at least one record was flagged, so an empty selection
            // writes nothing.
            if (list.Count > 0)
            {
                return await dao.MergeList(list);
            }

            return "No data to be transfered";
        }

        /// <summary>
        /// Fetches the ids of the record's orders through OrderDAO and sets AccountClient.Id on
        /// each to the new account; a bare OrderVO holding only the Id is passed as the target of
        /// each update.
        /// </summary>
        private async Task transferOrders(CustomerSupplierVO customerSupplier, AccountVO newAccount)
        {
            var orderIdList = await new OrderDAO().GetOrdersForTransferBy(customerSupplier);
            foreach (var orderId in orderIdList)
            {
                var orderVO = new OrderVO();
                orderVO.Id = (Guid)orderId;
                await dao.UpdateAsync(orderVO, "AccountClient.Id", newAccount.Id);
            }
        }

        private async Task transferInvoices(CustomerSupplierVO customerSupplier, AccountVO newAccount)
        {
            // Each returned row is an object[] whose first cell is the invoice Id and whose second
            // is its kind; the kind decides which account column of the invoice is updated.
            var idList = await new InvoiceDAO().GetInvoiceItemsBy(customerSupplier);
            foreach (object[] ids in idList)
            {
                var invoiceVO = new InvoiceVO();
                invoiceVO.Id = (Guid)ids[0];
                var kind = (InvoiceVO.Kinds)ids[1];

                // Sales, delivery notes and purchase returns keep the party on the debit side.
                // Sales returns, goods receipt notes and purchases keep it on the credit side.
                // Any other invoice kind is left untouched.
                if (
                    kind == InvoiceVO.Kinds.Sale ||
                    kind == InvoiceVO.Kinds.DeliveryNote ||
                    kind == InvoiceVO.Kinds.ReturnPurchase)
                {
                    await dao.UpdateAsync(invoiceVO, "AccountDebit.Id", newAccount.Id);
                }
                else if (
                    kind == InvoiceVO.Kinds.ReturnSale ||
                    kind == InvoiceVO.Kinds.GoodsReceiptNote ||
                    kind == InvoiceVO.Kinds.Purchase)
                {
                    await dao.UpdateAsync(invoiceVO, "AccountCredit.Id", newAccount.Id);
                }
            }
        }

        private async Task transferVouchers(CustomerSupplierVO customerSupplier, AccountVO newAccount)
        {
            // The voucher DAO receives the new account as well as the record when selecting item
            // ids; each returned id becomes a VoucherItemVO whose Account.Id is updated.
            var idList = await new VoucherDAO().GetvoucherItemsBy(customerSupplier, newAccount);

            foreach (var id in idList)
            {
                var voucherItemVO = new VoucherItemVO();
                voucherItemVO.Id = (Guid)id;
                await dao.UpdateAsync(voucherItemVO, "Account.Id", newAccount.Id);
            }
        }

        /// <summary>
        /// Called by Persist when the number is already taken. The first loop swaps in
        /// dao.GetLastCode until the code is free, and the second swaps in dao.GetLastNumber until
        /// the number is free; each loop ends only once the DAO returns a value that no record of
        /// that kind holds. Code and number are replaced independently, so afterwards they need not
        /// match as they do after GetCustomerSupplierCode.
        /// </summary>
        private async Task GetLastCustomerCode(CustomerSupplierVO custSupp)
        {
            // check if the  number or code is exist
            while (await dao.IsCodeExist(custSupp, custSupp.Kind))
            {
                custSupp.Code = await dao.GetLastCode(custSupp.Kind);
            }

            while (await dao.IsNumberExist(custSupp, custSupp.Kind))
            {
                custSupp.Number = await dao.GetLastNumber(custSupp.Kind);
            }
        }

        /// <summary>
        /// Validates and saves one record and returns the DAO's result string. In order it fills a
        /// missing code, rejects a taken code and renumbers a taken number, checks name, email and
        /// cell phone, clears an empty classification, enforces the main and sub parent rules,
        /// drops empty price rows, runs the online user validation, creates the ledger account for
        /// a new record, applies the automatic credit limit, then persists or merges. All checks
        /// that throw BEException run before the first write.
        /// </summary>
        public async Task<string> Persist(CustomerSupplierVO custSupp, bool addAccount, bool isPersist = false)
        {
            var daoAccount = new AccountDAO();
            var daoAccountFinal = new AccountFinalDAO();
            var daoAccountDefault = new AccountDefaultDAO();

            // Read once here for the cell phone rules and used without a null check, so the
            // setting must exist when Persist runs.
            var customerSupplierSetting = await new CustomerSupplierSettingDAO().GetCustomerSupplierSetting();


            // Only a blank code is generated; a code that is already set is kept and checked for
            // duplicates below.
            if (string.IsNullOrEmpty(custSupp.Code))
            {
                await GetCustomerSupplierCode(custSupp);
            }

            // A taken code throws NumerExist carrying the code, while a taken number is replaced
            // through GetLastCustomerCode without any error.
            if (await dao.IsCodeExist(custSupp, custSupp.Kind))
            {
                throw new BEException(custSupp.Code, BEException.MessageNumber.NumerExist);
            }
            else
            {
                if (await dao.IsNumberExist(custSupp, custSupp.Kind))
                {
                    await GetLastCustomerCode(custSupp);
                }
            }

            if (string.IsNullOrEmpty(custSupp.LocalName))
            {
                throw new BEException("Name", BEException.MessageNumber.FieldIsNull);
            }

            // An empty email is allowed; a non-empty one must pass IsEmailAddressValid, and the
            // error carries the record's number.
            if (!string.IsNullOrEmpty(custSupp.Email) && !custSupp.Email.IsEmailAddressValid())
            {
                throw new BEException(custSupp.Number.ToString(), BEException.MessageNumber.InValidEmailAddress);
            }

            // Both cell phone rules come from the settings: mandatory rejects an empty phone, and
            // unique looks for the same CellPhone value among records, with the record's type and
            // Id passed along; an empty phone is never checked for uniqueness.
            if (customerSupplierSetting.IsCellPhoneMandatory && string.IsNullOrEmpty(custSupp.CellPhone))
            {
                throw new BEException($"{custSupp.Number}\n Cell Phone ", BEException.MessageNumber.FieldIsNull);
            }

            if (customerSupplierSetting.IsCellPhoneUnique && !string.IsNullOrEmpty(custSupp.CellPhone) && await dao.IsCodeExist(custSupp.GetType(), custSupp.Id, custSupp.CellPhone, "CellPhone", ""))
            {
                throw new BEException($"{custSupp.Number}\n Cell Phone ", BEException.MessageNumber.NumerExist);
            }

            // A classification with an empty Id is treated as none and replaced by null before
            // saving.
            if (custSupp.Classification != null && custSupp.Classification.Id == Guid.Empty)
            {
                custSupp.Classification = null;
            }

            // A Sub record must have a parent, and any parent must be a Main node, so subs cannot
            // sit under subs.
            if (custSupp.NodeType == CustomerSupplierVO.NodeTypes.Sub && custSupp.Parent == null)
            {
                throw new BEException("Parent", BEException.MessageNumber.SelectParent);
            }
            if (custSupp.Parent != null && custSupp.Parent.NodeType == CustomerSupplierVO.NodeTypes.Sub)
            {
                throw new BEException("Parent", BEException.MessageNumber.ParentMustBeMain);
            }
            // Price rows without an Item are removed first, including the blank rows from
            // GetNewCustSupp; the remaining rows are grouped by item Id and unit Id to find
            // repeated item and unit pairs.
            if (custSupp.CustomerSupplierItemPrices.Count > 0)
            {
                custSupp.CustomerSupplierItemPrices = custSupp.CustomerSupplierItemPrices.Where(o => o.Item != null).ToList().Cast<CustomerSupplierItemPricesVO>().ToList();
                var final = custSupp.CustomerSupplierItemPrices;
                var groupedItems = new Dictionary<(Guid ItemId, Guid? UnitId), List<int>>();
                for (int i = 0; i < final.Count; i++)
                {
                    CustomerSupplierItemPricesVO item = final[i];

                    item.Item = item.Item.Unproxy();

                    // A row without a unit keys on a null unit Id. Example: item A with unit U at
                    // indices 0 and 3 and item A with no unit at index 1 give the groups (A, U)
                    // with [0, 3] and (A, null) with [1].
                    var key = (item.Item.Id, item.Unit?.Id);
                    if (!groupedItems.TryGetValue(key, out var indices))
                    {
                        indices = new List<int>();
                        groupedItems[key] = indices;
                    }
                    indices.Add(i);
                }


                var itemsToRemove = new List<CustomerSupplierItemPricesVO>();
                foreach (var group in groupedItems)
                {
                    if (group.Value.Count > 1) // Duplicate items found
                    {
                        var minIndex = group.Value.Min(); // Find the smallest index
                        var itemToKeep = final[minIndex];
                        itemsToRemove.Add(itemToKeep);
                    }
                }

                foreach (var item in itemsToRemove)
                {
                    final.Remove(item); // Remove the objects from the 'final' collection
                }
            }
            // The online user checks run on the record before any account is created or saved.
            await new OnlineUserBE().Validation(custSupp);
            AccountVO acc = new AccountVO();
            // Accounts are created only for a new record (empty Id), either when addAccount is
            // asked for or when the record is a Main group; an existing record never gets an
            // account here. The single & evaluates both bool sides but gives the same result as
            // &&.
            if ((custSupp.Id == Guid.Empty & addAccount) || (custSupp.Id == Guid.Empty && custSupp.NodeType == CustomerSupplierVO.NodeTypes.Main))
            {
                // A new Main group first gets its own group account under the default Customers or
                // Suppliers account, named after the record and saved at once; acc then becomes a
                // new child of that group account, which is the account the record itself
                // receives.
                if (custSupp.Id == Guid.Empty && custSupp.NodeType == CustomerSupplierVO.NodeTypes.Main)
                {
                    var accountMain = new AccountVO();

                    if (custSupp.Kind == CustomerSupplierVO.Kinds.Customer)
                    {
                        accountMain.Parent = await daoAccountDefault.GetAccountByDefaultTypes(AccountDefaultVO.DefaultAccountsTypes.Customers);

                        acc = await new AccountBE().GetNewAccount(accountMain.Parent);
                        accountMain = acc;
                        accountMain.AccountType = AccountVO.AccountTypes.AccountsReceivable;
                    }
                    else if (custSupp.Kind == CustomerSupplierVO.Kinds.Supplier)
                    {
                        accountMain.Parent = await daoAccountDefault.GetAccountByDefaultTypes(AccountDefaultVO.DefaultAccountsTypes.Suppliers);

                        acc = await new AccountBE().GetNewAccount(accountMain.Parent);
                        accountMain = acc;
                        accountMain.AccountType = AccountVO.AccountTypes.AccountsPayable;
                    }

                    accountMain.Type = AccountVO.NodeTypes.Main;
                    accountMain.AccountFinal = await daoAccountFinal.GetBy(accountMain.AccountType);
                    // The level is one below the parent: a default account at level 2 gives the
                    // group account level 3.
                    accountMain.AccountLevel = acc.Parent != null ? acc.Parent.AccountLevel + 1 : 1;
                    accountMain.LocalName = custSupp.LocalName;
                    accountMain.EnglishName = custSupp.EnglishName;
                    await dao.PersistAsync(accountMain);

                    // acc is the group account itself: its child is numbered under it (setting
                    // acc.Parent would make the group account its own parent).
                    acc = await new AccountBE().GetNewAccount(accountMain);
                }

                // acc still has Code 0 when the Main branch did not run, as for a new Sub record
                // with addAccount, because it is the AccountVO created before the branch; it is
                // then numbered under the parent of the group's own account, so the group must
                // already have an account.
                if (acc.Code == 0)
                {
                    acc = await new AccountBE().GetNewAccount(custSupp.Parent.Account.Parent);
                }

                // Whichever path produced acc, it becomes a Sub account, receivable for customers
                // and payable for suppliers, and falls back to the default Customers or Suppliers
                // account when it has no parent.
                acc.Type = AccountVO.NodeTypes.Sub;

                if (custSupp.Kind == CustomerSupplierVO.Kinds.Customer)
                {
                    if(acc.Parent == null)                    
                        acc.Parent = await daoAccountDefault.GetAccountByDefaultTypes(AccountDefaultVO.DefaultAccountsTypes.Customers);

                    acc.AccountType = AccountVO.AccountTypes.AccountsReceivable;
                }
                else if (custSupp.Kind == CustomerSupplierVO.Kinds.Supplier)
                {
                    if (acc.Parent == null)
                        acc.Parent = await daoAccountDefault.GetAccountByDefaultTypes(AccountDefaultVO.DefaultAccountsTypes.Suppliers);

                    acc.AccountType = AccountVO.AccountTypes.AccountsPayable;
                }

                // The final account is looked up by account type; the level is the parent's plus
                // one, or 1 with no parent.
                acc.AccountFinal = await daoAccountFinal.GetBy(acc.AccountType);
                acc.AccountLevel = acc.Parent != null ? acc.Parent.AccountLevel + 1 : 1;

                // The account is attached to the record and given its names; unlike the group
                // account, no separate save call is made for it here.
                custSupp.Account = acc;
                custSupp.Account.LocalName = custSupp.LocalName;
                custSupp.Account.EnglishName = custSupp.EnglishName;

            }

            // Called on every save but changes only new records.
            await setAutoCreditLimit(custSupp);
            // With isPersist the result of PersistAsync is returned directly and no generated Id
            // is copied back to the record.
            if (isPersist)
            {
                return await dao.PersistAsync(custSupp);
            }

            var grn = await dao.MergeAsync(custSupp);

            // For a new record the Id is read from the static entityId field of AuditableListener
            // right after MergeAsync, so the caller's object carries the saved Id; grn, the
            // merge's result string, is returned unchanged.
            if(custSupp.Id == Guid.Empty)
            {
                custSupp.Id = Data.DAO.Commons.NHListener.AuditableListener.entityId;
            }
            return grn;
            
        }

        /// <summary>
        /// Writes the record's public properties of value types and string to an indented JSON file
        /// under OnlineFile\Files in the application base directory. Other reference-typed
        /// properties, such as Parent or Account, are left out, and null values are not written.
        /// Any exception, including a missing folder, is caught and printed to the console, so
        /// callers never see a failure.
        /// </summary>
        public async Task SerializeCustomerSupplierToFile(CustomerSupplierVO data)
        {
            try
            {
                Dictionary<string, object> propertyDict = (from p in data.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public) where (p.PropertyType.IsPrimitive || p.PropertyType == typeof(string) || p.PropertyType == typeof(decimal) || p.PropertyType == typeof(DateTime) || p.PropertyType.IsValueType) select new { Name = p.Name, Value = p.GetValue(data) }).ToDictionary(p => p.Name, p => p.Value);
                // The file name ends with the time of day without colons: at 14:05:09.1234567 it
                // is CustomerSupplier140509.1234567.json.
                string filePath = AppDomain.CurrentDomain.BaseDirectory + ("OnlineFile\\Files\\CustomerSupplier" + DateTime.Now.TimeOfDay.ToString().Replace(":", "") + ".json");
                using (FileStream fs = File.Create(filePath))
                {
                    await JsonSerializer.SerializeAsync(fs, propertyDict, new JsonSerializerOptions
                    {
                        DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull,
                        WriteIndented = true
                    });
                    Console.WriteLine("Data successfully written to file.");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error writing file: " + ex.Message);
            }
        }

        /// <summary>
        /// Gives a new record the configured automatic credit limit of its kind; saved records keep
        /// theirs. The flag must be on and the amount above zero. Example: CustomerAutoCreditLimit
        /// on with amount 5000 sets a new customer's CreditLimit to 5000, replacing any value
        /// already set; with amount 0 that value stays.
        /// </summary>
        private async Task setAutoCreditLimit(CustomerSupplierVO custSupp)
        {
            if (custSupp.Id != Guid.Empty)
            {
                return;
            }

            // The setting is read again here rather than passed in from Persist.
            var customerSupplierSetting = await new CustomerSupplierSettingDAO().GetCustomerSupplierSetting();
            if (customerSupplierSetting.CustomerAutoCreditLimit
                && customerSupplierSetting.CustomerAutoCreditLimitAmount > 0
                && custSupp.Kind == CustomerSupplierVO.Kinds.Customer)
            {
                custSupp.CreditLimit = customerSupplierSetting.CustomerAutoCreditLimitAmount;
            }
            else if (customerSupplierSetting.SupplierAutoCreditLimit
                && customerSupplierSetting.SupplierAutoCreditLimitAmount > 0
                && custSupp.Kind == CustomerSupplierVO.Kinds.Supplier)
            {
                custSupp.CreditLimit = customerSupplierSetting.SupplierAutoCreditLimitAmount;
            }
        }

        public async Task UpdateOpeningBalance(CustomerSupplierVO customerSupplier)
        {
            // The opening balance is debit minus credit, as SumBalance is: a positive one is written
            // to OpeningDebit of the linked account and a negative one to its OpeningCredit, the
            // other side being zero.
            await dao.UpdateAsync(customerSupplier, "OpeningBalance", customerSupplier.OpeningBalance);

            // Only a linked account gets the split; without one, just the record's own column
            // changes.
            if (customerSupplier.Account != null)
            {
                // Example: OpeningBalance 300 writes OpeningDebit 300 and OpeningCredit 0; -250
                // writes OpeningCredit 250 and OpeningDebit 0; zero writes zero to both.
                await dao.UpdateAsync(customerSupplier.Account, "OpeningCredit", Math.Max(-customerSupplier.OpeningBalance, 0));
                await dao.UpdateAsync(customerSupplier.Account, "OpeningDebit", Math.Max(customerSupplier.OpeningBalance, 0));
            }
        }

        /// <summary>
        /// Loads records by code in batches of 2000, then copies each one's Account from the row
        /// with the same Id in customerSupplierGrid. Example with 4500 codes: ranges start at 0,
        /// 2000 and 4000 with lengths 2000, 2000 and 500, and the loop stops when indexCount
        /// reaches -1500. Each batch's kind comes from the first grid row, so the grid must hold a
        /// row whenever codes are given.
        /// </summary>
        public async Task<IList<CustomerSupplierVO>> GetCustomerSuppliersBy(List<string> customerCodes, bool readOnly, IList<CustomerSupplierVO> customerSupplierGrid)
        {
            IList<CustomerSupplierVO> customerSuppliers = new List<CustomerSupplierVO>();
            int indexStart = 0;
            var indexCount = customerCodes.Count;
            while ((indexCount) > 0)
            {
                var codes = customerCodes.GetRange(indexStart, Math.Min(indexCount, 2000)).ToList();

                customerSuppliers.AddListBE(await dao.GetCustomerSuppliersBy(codes, readOnly, customerSupplierGrid[0].Kind));

                indexStart += 2000;
                indexCount -= 2000;
            }

            bindCustomerSupplierBalance(ref customerSuppliers, ref customerSupplierGrid);
            return customerSuppliers;
        }

        /// <summary>
        /// Each loaded record takes the Account object of the grid row with the same Id, so every
        /// loaded Id must be present in the grid; with no match, FirstOrDefault gives null and
        /// reading its Account throws.
        /// </summary>
        private void bindCustomerSupplierBalance(ref IList<CustomerSupplierVO> customerSuppliers, ref IList<CustomerSupplierVO> customerSupplierGrid)
        {
            Guid id = Guid.Empty;
            for (int i = 0; i < customerSuppliers.Count; i++)
            {
                id = customerSuppliers[i].Id;
                customerSuppliers[i].Account = customerSupplierGrid.FirstOrDefault(o => o.Id == id).Account;
            }
        }

        /// <summary>
        /// Returns the record's own account, else its parent's; null input gives null. When the
        /// parent in memory has no account, the parent is reloaded by Id, replaces the one on the
        /// record, and its stored account is returned.
        /// </summary>
        public async Task<AccountVO> GetCustomerSupplierAccoun(CustomerSupplierVO customerSupplier)
        {
            if (customerSupplier == null)
            {
                return null;
            }
            if (customerSupplier.Account != null)
            {
                return customerSupplier.Account;
            }
            if (customerSupplier.Parent != null && customerSupplier.Parent.Account != null)
            {
                return customerSupplier.Parent.Account;
            }

            customerSupplier.Parent = await dao.GetCustomerSupplierBy(customerSupplier.Parent.Id);
            return customerSupplier.Parent.Account;
        }

        /// <summary>
        /// Creates one Sub record per table row under the template's parent and kind and saves each
        /// through Persist with the given addAccount, so every row passes the same checks as a
        /// manual save. LocalName and EnglishName are required columns; other columns are read only
        /// when present and non-empty. The returned count is the table's row count, and an
        /// exception from any row ends the import.
        /// </summary>
        public async Task<string> ImportFromExcel(CustomerSupplierVO custSupp, DataTable dataTable, bool addAccount)
        {
            if (dataTable == null)
            {
                return $"{dataTable} is null";
            }

            var NationalityVOList = await new NationalityDAO().GetAllNationality("");

            foreach (DataRow dr in dataTable.Rows)
            {
                var customerSupplierVOCurrent = new CustomerSupplierVO();
                // A fresh number is requested for every row; Persist checks it again and replaces
                // it if taken.
                customerSupplierVOCurrent.Number = await dao.GetLastNumber(custSupp.Kind);
                customerSupplierVOCurrent.IsActive = true;
                customerSupplierVOCurrent.Parent = custSupp.Parent;
                customerSupplierVOCurrent.Kind = custSupp.Kind;
                customerSupplierVOCurrent.NodeType = CustomerSupplierVO.NodeTypes.Sub;

                // A Code cell is used as given and must not belong to another record of the kind,
                // or Persist throws; without one the DAO's last code is used.
                if (dr.Table.Columns.Contains("Code") && !string.IsNullOrEmpty(dr["Code"].ToString()))
                {
                    customerSupplierVOCurrent.Code = Convert.ToString(dr["Code"]);
                }
                else
                {
                    customerSupplierVOCurrent.Code = await dao.GetLastCode(custSupp.Kind);
                }

                customerSupplierVOCurrent.LocalName = Convert.ToString(dr["LocalName"]);
                customerSupplierVOCurrent.EnglishName = Convert.ToString(dr["EnglishName"]);

                if (dr.Table.Columns.Contains("DateOfBirth") && !string.IsNullOrEmpty(dr["DateOfBirth"].ToString()))
                {
                    // The cell is cast directly, so the DateOfBirth column must hold DateTime
                    // values rather than text.
                    customerSupplierVOCurrent.DateOfBirth = (DateTime)dr["DateOfBirth"];
                }
                if (dr.Table.Columns.Contains("TaxNumber") && !string.IsNullOrEmpty(dr["TaxNumber"].ToString()))
                {
                    customerSupplierVOCurrent.TaxNumber = Convert.ToString(dr["TaxNumber"]);
                }
                if (dr.Table.Columns.Contains("LandPhone") && !string.IsNullOrEmpty(dr["LandPhone"].ToString()))
                {
                    customerSupplierVOCurrent.LandPhone = Convert.ToString(dr["LandPhone"]);
                }
                if (dr.Table.Columns.Contains("CellPhone") && !string.IsNullOrEmpty(dr["CellPhone"].ToString()))
                {
                    customerSupplierVOCurrent.CellPhone = Convert.ToString(dr["CellPhone"]);
                }
                if (dr.Table.Columns.Contains("Fax") && !string.IsNullOrEmpty(dr["Fax"].ToString()))
                {
                    customerSupplierVOCurrent.Fax = Convert.ToString(dr["Fax"]);
                }
                if (dr.Table.Columns.Contains("Email") && !string.IsNullOrEmpty(dr["Email"].ToString()))
                {
                    customerSupplierVOCurrent.Email = Convert.ToString(dr["Email"]);
                }
                if (dr.Table.Columns.Contains("PostCode") && !string.IsNullOrEmpty(dr["PostCode"].ToString()))
                {
                    customerSupplierVOCurrent.PostCode = Convert.ToString(dr["PostCode"]);
                }
                if (dr.Table.Columns.Contains("CreditDays") && !string.IsNullOrEmpty(dr["CreditDays"].ToString()))
                {
                    // Convert.ToInt32 and Convert.ToDecimal parse text cells with the current
                    // culture and throw FormatException on text that is not a number.
                    customerSupplierVOCurrent.CreditDays = Convert.ToInt32(dr["CreditDays"]);
                }
                if (dr.Table.Columns.Contains("CreditLimit") && !string.IsNullOrEmpty(dr["CreditLimit"].ToString()))
                {
                    customerSupplierVOCurrent.CreditLimit = Convert.ToDecimal(dr["CreditLimit"]);
                }
                if (dr.Table.Columns.Contains("Note") && !string.IsNullOrEmpty(dr["Note"].ToString()))
                {
                    customerSupplierVOCurrent.Note = Convert.ToString(dr["Note"]);
                }
                if (dr.Table.Columns.Contains("HomeAdrees") && !string.IsNullOrEmpty(dr["HomeAdrees"].ToString()))
                {
                    customerSupplierVOCurrent.HomeAdrees = Convert.ToString(dr["HomeAdrees"]);
                }
                if (dr.Table.Columns.Contains("WorkAdrees") && !string.IsNullOrEmpty(dr["WorkAdrees"].ToString()))
                {
                    customerSupplierVOCurrent.WorkAdrees = Convert.ToString(dr["WorkAdrees"]);
                }

                if (dr.Table.Columns.Contains("WebSite") && !string.IsNullOrEmpty(dr["WebSite"].ToString()))
                {
                    customerSupplierVOCurrent.WebSite = Convert.ToString(dr["WebSite"]);
                }
                // Nationality is matched by Code against the list loaded once before the loop, and
                // no match leaves it null; unlike the optional columns, NationalityCode is read
                // without a presence check, so the column must exist.
                customerSupplierVOCurrent.Nationality=  NationalityVOList.FirstOrDefault(o => o.Code ==dr["NationalityCode"].ToString());

                // Every imported record is given the template's price list object itself; Persist
                // then filters it into a new list for each record.
                customerSupplierVOCurrent.CustomerSupplierItemPrices = custSupp.CustomerSupplierItemPrices;

                await Persist(customerSupplierVOCurrent, addAccount);
            }

            return $"{dataTable.Rows.Count} have been imported";
        }

        /// <summary>
        /// Passes the record to the DAO's delete and returns its result string.
        /// </summary>
        public async Task<string> Delete(CustomerSupplierVO custSupp)
        {
            return await dao.DeleteAsync(custSupp);
        }

        /// <summary>
        /// Loads records through GetCustomerSupplierListBy, then fills each one's Account with
        /// debit and credit sums up to toDate. Records that already hold an account are summed by
        /// account Id; the rest are sent as customer ids in batches of 2000 and get a new AccountVO
        /// from their first returned row. Each row is an object[] of local debit, local credit,
        /// main debit, main credit, customer Id (null for account rows) and account Id. The session
        /// is cleared at the end, but not on the early return when the DAO gives null.
        /// </summary>
        public async Task<IList<CustomerSupplierVO>> GetAll(string code, Guid parentId, CustomerSupplierVO.Kinds kind,
            DateTime? toDate, IList<Guid> repIds, Guid? customerId = null, bool includeLeads = false)
        {
            var daoTeacher = new TeacherDAO();
            IList<CustomerSupplierVO> customerList = new List<CustomerSupplierVO>();

            customerList = await GetCustomerSupplierListBy(code, parentId, kind, repIds: repIds, customerId: customerId, includeLeads: includeLeads);

            // Records without an account are queried by their own Id, records with one by their
            // account's Id.
            var customerIds = customerList.Where(o => o.Account == null).Select(o => o.Id).ToList();
            var accountIds = customerList.Where(o => o.Account != null).Select(o => o.Account.Id).ToList();
            // When every record has an account, one new random Guid, which matches no record, is
            // added so the loop still runs once and the account sums are still fetched.
            if (customerIds.Count == 0)
            {
                customerIds.Add(Guid.NewGuid());
            }
            // Customer ids are sent in chunks of 2000. The full accountIds list goes with every
            // chunk, so rows on those accounts come back once per chunk and are summed from the
            // first chunk only.
            var isFirstChunk = true;
            while (customerIds.Count > 0)
            {
                var _customerIds = customerIds.Take(2000).ToList();
                customerIds.RemoveRange(0, _customerIds.Count());

                var List = await daoTeacher.GetAccountSumForCustomerSupply(_customerIds, accountIds, toDate);

                if (List == null)
                {
                    return customerList;
                }

                foreach (object[] item in List)
                {
                    Guid accountId;
                    if (!isFirstChunk && item[5] != null && accountIds.Contains((Guid)item[5]))
                    {
                        continue;
                    }
                    // A null customer cell marks a row summed per account: it is added to the
                    // record whose Account.Id equals the account cell, and Single throws if two
                    // listed records share that account.
                    if (item[4] == null)
                    {
                        accountId = (Guid)item[5];

                        customerList.Where(o => o.Account != null).Single(o => o.Account.Id == accountId).Account.LocalDebit += (decimal)item[0];
                        customerList.Where(o => o.Account != null).Single(o => o.Account.Id == accountId).Account.LocalCredit += (decimal)item[1];
                        customerList.Where(o => o.Account != null).Single(o => o.Account.Id == accountId).Account.MainDebit += (decimal)item[2];
                        customerList.Where(o => o.Account != null).Single(o => o.Account.Id == accountId).Account.MainCredit += (decimal)item[3];
                    }
                    else
                    {
                        // Otherwise the row belongs to a record without a preloaded account. The
                        // first such row creates its AccountVO with the returned account Id and
                        // sets the sums; later rows for the same record find that account and add
                        // to it. Example: rows (100, 0, 100, 0) and (0, 40, 0, 40) for one record
                        // give LocalDebit 100 and LocalCredit 40.
                        accountId = (Guid)item[4];

                        if (customerList.Where(o => o.Account != null).Any(o => o.Id == accountId))
                        {
                            customerList.Where(o => o.Account != null).Single(o => o.Id == accountId).Account.LocalDebit += (decimal)item[0];
                            customerList.Where(o => o.Account != null).Single(o => o.Id == accountId).Account.LocalCredit += (decimal)item[1];
                            customerList.Where(o => o.Account != null).Single(o => o.Id == accountId).Account.MainDebit += (decimal)item[2];
                            customerList.Where(o => o.Account != null).Single(o => o.Id == accountId).Account.MainCredit += (decimal)item[3];
                        }
                        else
                        {
                            customerList.Single(o => o.Id == accountId).Account = new AccountVO();
                            customerList.Single(o => o.Id == accountId).Account.Id = (Guid)item[5];
                            customerList.Single(o => o.Id == accountId).Account.LocalDebit = (decimal)item[0];
                            customerList.Single(o => o.Id == accountId).Account.LocalCredit = (decimal)item[1];
                            customerList.Single(o => o.Id == accountId).Account.MainDebit = (decimal)item[2];
                            customerList.Single(o => o.Id == accountId).Account.MainCredit = (decimal)item[3];
                        }
                    }
                }
                isFirstChunk = false;
            }

            RepositoryBase.SessionClear();
            return customerList;
            
        }

        /// <summary>
        /// Maps DAO rows, cells 0 to 19, into light records: id, number, code, names, phones,
        /// email, note, photo, parent names, gender, tax number, classification and nationality
        /// names and created date. Every record gets the requested kind and fresh Classification
        /// and Nationality objects holding only names, and a Parent only when the parent name cell
        /// is not null. Representatives are then loaded for all ids and attached to their records.
        /// </summary>
        public async Task<IList<CustomerSupplierVO>> GetCustomerSupplierListBy(string code, Guid parentId, CustomerSupplierVO.Kinds kind, CustomerSupplierVO.NodeTypes nodeType = CustomerSupplierVO.NodeTypes.Sub, bool? isActive = null, bool? isCompany = null, List<Guid> parentIds = null, Guid? representativeId = null, IList<Guid> repIds = null, CustomerSupplierVO customerParent = null, Guid? customerId = null, bool includeLeads = false)
        {
            var List = await dao.GetAllAsync(code, parentId, kind, nodeType, isActive, isCompany, parentIds, representativeId, repIds, customerParent, customerId, includeLeads);
            IList<CustomerSupplierVO> customerSupplierList = new List<CustomerSupplierVO>();

            foreach (object[] tableRow in List)
            {
                var customerSupplier = new CustomerSupplierVO();
                customerSupplier.Id = (Guid)tableRow[0];
                customerSupplier.Number = Convert.ToInt32(tableRow[1]);
                customerSupplier.Code = Convert.ToString(tableRow[2]);
                customerSupplier.LocalName = Convert.ToString(tableRow[3]);
                customerSupplier.EnglishName = Convert.ToString(tableRow[4]);
                customerSupplier.CellPhone = Convert.ToString(tableRow[5]);
                customerSupplier.LandPhone = Convert.ToString(tableRow[6]);
                customerSupplier.Fax = Convert.ToString(tableRow[7]);
                customerSupplier.Email = Convert.ToString(tableRow[8]);
                customerSupplier.Note = Convert.ToString(tableRow[9]);
                // A null cell leaves Photo null; otherwise the returned byte array is used.
                customerSupplier.Photo = tableRow[10] != null ? (byte[])tableRow[10] : null;
                if (tableRow[11] != null)
                {
                    customerSupplier.Parent = new CustomerSupplierVO();
                    customerSupplier.Parent.LocalName = Convert.ToString(tableRow[11]);
                    customerSupplier.Parent.EnglishName = Convert.ToString(tableRow[12]);
                }
                if (tableRow[13] != null)
                {
                    customerSupplier.Gender = (EmployeeVO.Genders)tableRow[13];
                }
                customerSupplier.TaxNumber = Convert.ToString(tableRow[14]);
                customerSupplier.Classification = new ClassificationVO();
                customerSupplier.Classification.LocalName = Convert.ToString(tableRow[15]);
                customerSupplier.Classification.EnglishName = Convert.ToString(tableRow[16]);
 
                customerSupplier.CreatedDate = Convert.ToDateTime(tableRow[17]);
                customerSupplier.Nationality = new NationalityVO();
                customerSupplier.Nationality.LocalName = Convert.ToString(tableRow[18]);
                customerSupplier.Nationality.EnglishName = Convert.ToString(tableRow[19]);

                customerSupplier.Kind = kind;
                customerSupplierList.Add(customerSupplier);
            }

            var ids = customerSupplierList.Select(o => o.Id).ToList();

            // ids.ToList() hands over a new list, because GetCustomerSupplierRepresentativeListBy
            // empties the list it receives.
            IList<CustomerSupplierRepresentativeVO> customerSupplierRepresentativeList = await GetCustomerSupplierRepresentativeListBy(ids.ToList());
            if (customerSupplierRepresentativeList != null && customerSupplierRepresentativeList.Count > 0)
            {
                // When no representative is found, Representatives is left untouched on every
                // record rather than set to an empty list.
                customerSupplierList.Modify(o => o.Representatives = customerSupplierRepresentativeList.Where(r => r.CustomerSupplier.Id == o.Id).ToList());
            }

            return customerSupplierList;
        }

        /// <summary>
        /// Loads representative links for the given record ids in batches of 2000 and maps each
        /// six-cell row into a link holding the record's Id and names and the representative's Id
        /// and names. It consumes the caller's list: each batch is removed from the front, so the
        /// list is empty afterwards. An empty input returns an empty list without a query.
        /// </summary>
        public async Task<IList<CustomerSupplierRepresentativeVO>> GetCustomerSupplierRepresentativeListBy(List<Guid> customerIdList)
        {
            if (customerIdList.Count == 0)
            {
                return (new List<CustomerSupplierRepresentativeVO>());
            }

            IList<CustomerSupplierRepresentativeVO> customerSupplierRepresentativeList = new List<CustomerSupplierRepresentativeVO>();
            var index = 0;
            while (customerIdList.Count > 0)
            {
                IList<Guid> IdList = customerIdList.Take(2000).ToList();
                customerIdList.RemoveRange(0, IdList.Count());

                foreach (object[] tableRow in await dao.GetCustomerSupplierRepresentativeListBy(IdList))
                {
                    index = 0;
                    var e = new CustomerSupplierRepresentativeVO();
                    e.CustomerSupplier = new CustomerSupplierVO();
                    e.CustomerSupplier.Id = (Guid)tableRow[index++]; 
                    e.CustomerSupplier.LocalName = Convert.ToString(tableRow[index++]);
                    e.CustomerSupplier.EnglishName = Convert.ToString(tableRow[index++]);

                    e.Representative = new RepresentativeVO();
                    e.Representative.Id = (Guid)tableRow[index++]; 
                    e.Representative.LocalName = Convert.ToString(tableRow[index++]);
                    e.Representative.EnglishName = Convert.ToString(tableRow[index++]);

                    customerSupplierRepresentativeList.Add(e);
                }
            }
            return customerSupplierRepresentativeList;
        }

        

        /// <summary>
        /// Adds debit and credit sums up to toDate onto the accounts of records the caller already
        /// has, with the same row layout and matching as GetAll but without clearing the session.
        /// Records with an account are summed by account Id; the rest are queried by their own Id
        /// in batches of 2000, and the first returned row for such a record creates its AccountVO.
        /// The given list is changed in place and also returned.
        /// </summary>
        public async Task<IList<CustomerSupplierVO>> GetCustomerBalance(IList<CustomerSupplierVO> customerList, DateTime? toDate)
        {
            List<Guid> customerIds = customerList.Where(o => o.Account == null).Select(o => o.Id).ToList();
            List<Guid> accountIds = customerList.Where(o => o.Account != null).Select(o => o.Account.Id).ToList();
            if (customerIds.Count == 0)
            {
                customerIds.Add(Guid.NewGuid());
            }

            while (customerIds.Count > 0)
            {
                List<Guid> _customerIds = customerIds.Take(2000).ToList();
                customerIds.RemoveRange(0, _customerIds.Count());

                var List = await new TeacherDAO().GetAccountSumForCustomerSupply(_customerIds, accountIds, toDate);

                if (List == null)
                {
                    return customerList;
                }

                foreach (object[] item in List)
                {
                    Guid accountId;
                    if (item[4] == null)
                    {
                        accountId = (Guid)item[5];

                        customerList.Where(o => o.Account != null).Single(o => o.Account.Id == accountId).Account.LocalDebit += (decimal)item[0];
                        customerList.Where(o => o.Account != null).Single(o => o.Account.Id == accountId).Account.LocalCredit += (decimal)item[1];
                        customerList.Where(o => o.Account != null).Single(o => o.Account.Id == accountId).Account.MainDebit += (decimal)item[2];
                        customerList.Where(o => o.Account != null).Single(o => o.Account.Id == accountId).Account.MainCredit += (decimal)item[3];
                    }
                    else
                    {
                        accountId = (Guid)item[4];

                        if (customerList.Where(o => o.Account != null).Any(o => o.Id == accountId))
                        {
                            customerList.Where(o => o.Account != null).Single(o => o.Id == accountId).Account.LocalDebit += (decimal)item[0];
                            customerList.Where(o => o.Account != null).Single(o => o.Id == accountId).Account.LocalCredit += (decimal)item[1];
                            customerList.Where(o => o.Account != null).Single(o => o.Id == accountId).Account.MainDebit += (decimal)item[2];
                            customerList.Where(o => o.Account != null).Single(o => o.Id == accountId).Account.MainCredit += (decimal)item[3];
                        }
                        else
                        {
                            customerList.Single(o => o.Id == accountId).Account = new AccountVO();
                            customerList.Single(o => o.Id == accountId).Account.Id = (Guid)item[5];
                            customerList.Single(o => o.Id == accountId).Account.LocalDebit = (decimal)item[0];
                            customerList.Single(o => o.Id == accountId).Account.LocalCredit = (decimal)item[1];
                            customerList.Single(o => o.Id == accountId).Account.MainDebit = (decimal)item[2];
                            customerList.Single(o => o.Id == accountId).Account.MainCredit = (decimal)item[3];
                        }
                    }
                }
            }
            return customerList;
        }

        /// <summary>
        /// Throws ObjectDoesnotExsit for a null record and does nothing otherwise.
        /// </summary>
        public void CheckCustomerExistence(CustomerSupplierVO customerSupplier)
        {
            if (customerSupplier == null)
            {
                throw new BEException("", BEException.MessageNumber.ObjectDoesnotExsit);
            }
        }

        /// <summary>
        /// Reads card data through IDCardReaderV2, copies it into the record with
        /// FillPublicDataTextFields and appends a card log entry with the card's Id number and the
        /// read time. The entry is saved at once only for a record that already has an Id; for a
        /// new record it is only added to CardLogList. Returns the same record object it was given.
        /// </summary>
        public async Task<CustomerSupplierVO> GetDataFromIdReader(CustomerSupplierVO customerSupplier)
        {
            // Publicdata: get Data from Idreader
            IDCardReaderV2 iDCardReaderV2 = new IDCardReaderV2();

            CardPublicData cardPublicDataObj = iDCardReaderV2.InitializeToolkit();

            await FillPublicDataTextFields(cardPublicDataObj, customerSupplier);

            // Create CardLog record
            CardLogVO cardLog = new CardLogVO
            {
                CardNumber = cardPublicDataObj.IdNumber,
                CustomerSupplier = customerSupplier,
                ActionDate = DateTime.Now,
                Note = $"Data read from Emirates ID Card on {DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}"
            };

            // Add the CardLog record to the CustomerSupplier's collection
            customerSupplier.CardLogList.Add(cardLog);
            if (customerSupplier.Id != Guid.Empty)
            {
                await dao.PersistAsync(cardLog);
            }
            return customerSupplier;
        }

        /// <summary>
        /// Copies card data onto the record in three parts, each only when the card returned it:
        /// the fixed personal data (Id, card number and dates, names, gender, nationality, birth
        /// date), the changeable data (photo, sponsor and residency fields) and the home and work
        /// addresses. A new ContactVO built from the addresses is appended to ContactList on every
        /// call, even when neither address was read.
        /// </summary>
        public async Task FillPublicDataTextFields(CardPublicData cardPublicDataObj, CustomerSupplierVO customerSupplier)
        {
            if (cardPublicDataObj.NonModifiablePublicData != null)
            {
                customerSupplier.IdNumber = cardPublicDataObj.IdNumber;

                // IDExpiry is parsed only when present, while CardExpiryDate keeps the card's text
                // as read.
                if (!string.IsNullOrEmpty(cardPublicDataObj.NonModifiablePublicData.ExpiryDate))
                    customerSupplier.IDExpiry = Convert.ToDateTime(cardPublicDataObj.NonModifiablePublicData.ExpiryDate);

                customerSupplier.CardNumber = cardPublicDataObj.CardNumber;
                customerSupplier.CardIssueDate = cardPublicDataObj.NonModifiablePublicData.IssueDate;
                customerSupplier.CardExpiryDate = cardPublicDataObj.NonModifiablePublicData.ExpiryDate;

                // The Arabic name is decoded and reformatted; a null English name becomes an empty
                // string before formatting.
                customerSupplier.LocalName = cardPublicDataObj.NonModifiablePublicData.FullNameArabic.ArabicDecodeUnicode().NameFormatForIdcardReader();
                customerSupplier.EnglishName = (cardPublicDataObj.NonModifiablePublicData.FullNameEnglish ?? "").NameFormatForIdcardReader();

                // Only "M" gives Male; any other value, including an empty one, gives Female.
                if (cardPublicDataObj.NonModifiablePublicData.Gender.Equals("M"))
                    customerSupplier.Gender = EmployeeVO.Genders.Male;
                else
                    customerSupplier.Gender = EmployeeVO.Genders.Female;

                // An existing nationality is kept; otherwise one is obtained from NationalityBE by
                // the card's Arabic and English names.
                if (customerSupplier.Nationality == null)
                    customerSupplier.Nationality = await new NationalityBE().GetNewByName(cardPublicDataObj.NonModifiablePublicData.NationalityArabic, cardPublicDataObj.NonModifiablePublicData.NationalityEnglish);

                // ConvertToDate turns a missing or unreadable birth date into the current time
                // instead of failing.
                customerSupplier.DateOfBirth = ConvertToDate(cardPublicDataObj.NonModifiablePublicData.DateOfBirth);
            }


            if (cardPublicDataObj.ModifiablePublicData != null)
            {
                // The photo is copied into a new array whenever the changeable data is present.
                customerSupplier.Photo = cardPublicDataObj.CardHolderPhoto.ToArray();
                if (!string.IsNullOrEmpty(cardPublicDataObj.ModifiablePublicData.OccupationTypeArabic))
                {
                    customerSupplier.WorkAdrees = cardPublicDataObj.ModifiablePublicData.OccupationTypeArabic;
                }
                if (!string.IsNullOrEmpty(cardPublicDataObj.ModifiablePublicData.OccupationTypeEnglish))
                {
                    customerSupplier.HomeAdrees = cardPublicDataObj.ModifiablePublicData.OccupationTypeEnglish;
                }
                if (!string.IsNullOrEmpty(cardPublicDataObj.ModifiablePublicData.SponsorName))
                {
                    customerSupplier.SponsorName = cardPublicDataObj.ModifiablePublicData.SponsorName;
                }
                if (!string.IsNullOrEmpty(cardPublicDataObj.ModifiablePublicData.SponsorTypeCode))
                {
                    customerSupplier.SponsorType = cardPublicDataObj.ModifiablePublicData.SponsorTypeCode;
                }
                if (!string.IsNullOrEmpty(cardPublicDataObj.ModifiablePublicData.SponsorUnifiedNumber))
                {
                    customerSupplier.SponsorNumber = cardPublicDataObj.ModifiablePublicData.SponsorUnifiedNumber;
                }
                if (!string.IsNullOrEmpty(cardPublicDataObj.ModifiablePublicData.ResidencyNumber))
                {
                    customerSupplier.ResidencyNumber = cardPublicDataObj.ModifiablePublicData.ResidencyNumber;
                }
                // Unlike the other changeable fields, residency expiry is always assigned,
                // becoming the current time when the card has none.
                customerSupplier.ResidencyExpiryDate = ConvertToDate(cardPublicDataObj.ModifiablePublicData.ResidencyExpiryDate);
                if (!string.IsNullOrEmpty(cardPublicDataObj.ModifiablePublicData.ResidencyTypeCode))
                {
                    customerSupplier.ResidencyType = cardPublicDataObj.ModifiablePublicData.ResidencyTypeCode;
                }

            }

            // The contact collects the address data; the record's own phone, email and post code
            // are set in the same assignments wherever the card has them.
            ContactVO contact = new ContactVO();
            if (cardPublicDataObj.HomeAddress != null)
            {
                if (!string.IsNullOrEmpty(cardPublicDataObj.HomeAddress.MobilePhoneNumber))
                {
                    customerSupplier.CellPhone = contact.CellPhone = cardPublicDataObj.HomeAddress.MobilePhoneNumber;
                }
                // The home address joins area, street, building and flat with " / ", skipping
                // empty parts after the area: area A, street S and flat 12 give "A / S / 12". It
                // is stored on the contact only.
                contact.HomeAdrees = cardPublicDataObj.HomeAddress.AreaArabic;
                if (!string.IsNullOrEmpty(cardPublicDataObj.HomeAddress.StreetArabic))
                {
                    contact.HomeAdrees = $"{contact.HomeAdrees} / {cardPublicDataObj.HomeAddress.StreetArabic}";
                }
                if (!string.IsNullOrEmpty(cardPublicDataObj.HomeAddress.BuildingNameArabic))
                {
                    contact.HomeAdrees = $"{contact.HomeAdrees} / {cardPublicDataObj.HomeAddress.BuildingNameArabic}";
                }
                if (!string.IsNullOrEmpty(cardPublicDataObj.HomeAddress.FlatNumber))
                {
                    contact.HomeAdrees = $"{contact.HomeAdrees} / {cardPublicDataObj.HomeAddress.FlatNumber}";
                }
            }
            if (cardPublicDataObj.WorkAddress != null)
            {
                if (!string.IsNullOrEmpty(cardPublicDataObj.WorkAddress.Email))
                {
                    customerSupplier.Email = contact.Email = cardPublicDataObj.WorkAddress.Email;
                }
                if (!string.IsNullOrEmpty(cardPublicDataObj.WorkAddress.PoBox))
                {
                    customerSupplier.PostCode = contact.PostCode = cardPublicDataObj.WorkAddress.PoBox;
                }
                if (!string.IsNullOrEmpty(cardPublicDataObj.WorkAddress.LandPhoneNumber))
                {
                    customerSupplier.LandPhone = contact.LandPhone = cardPublicDataObj.WorkAddress.LandPhoneNumber;
                }
                // When the work city is present, the work address is city, street and building
                // separated by two spaces each, a null part adding nothing, and it overwrites any
                // WorkAdrees set from the occupation above. Example: city C, null street and
                // building B give "C    B".
                if (!string.IsNullOrEmpty(cardPublicDataObj.WorkAddress.CityArabic))
                {
                    customerSupplier.WorkAdrees =
                        contact.WorkAdrees =
                        cardPublicDataObj.WorkAddress.CityArabic + "  " +
                        cardPublicDataObj.WorkAddress.StreetArabic + "  " +
                        cardPublicDataObj.WorkAddress.BuildingNameArabic;

                }
            }
            customerSupplier.ContactList.Add(contact);
        }

        /// <summary>
        /// Parses with Convert.ToDateTime in the current culture; empty text or any parse failure
        /// returns DateTime.Now, so a missing date is stored as the moment of reading.
        /// </summary>
        private DateTime ConvertToDate(string stringDate)
        {
            try
            {
                if (!string.IsNullOrEmpty(stringDate))
                {
                    return Convert.ToDateTime(stringDate);
                }
                return DateTime.Now;
            }
            catch (Exception)
            {
                return DateTime.Now;
            }
        }

        /// <summary>
        /// Loads the record in its light form and checks its balance against its credit limit,
        /// returning a one-entry dictionary from the record to a message that is null when no
        /// warning applies. With neither credit limit setting on, the balance is not read at all. A
        /// CreditLimit of 0 turns the check off. The exception is raised only when
        /// IgnoreCreditLimitStopTransaction is passed as false, since it defaults to true.
        /// </summary>
        public async Task<IDictionary<CustomerSupplierVO, string>> GetCustomerByid(Guid customerSupplierId, VoucherVO voucher = null, bool IgnoreCreditLimitStopTransaction = true)
        {
            IDictionary<CustomerSupplierVO, string> customerMessage = new Dictionary<CustomerSupplierVO, string>();
            var customer = await dao.GetCustomerSupplierBy_Lite(customerSupplierId);

            var customerSupplierSetting = await new CustomerSupplierSettingDAO().GetCustomerSupplierSetting();

            if (customerSupplierSetting == null || (!customerSupplierSetting.CreditLimitShowMessage && !customerSupplierSetting.CreditLimitStopTransaction))
            {
                customerMessage.Add(customer, null);
                return customerMessage;
            }

            // The voucher's Id, or Guid.Empty without a voucher, goes to the balance query; the
            // voucher's own lines for this record are then added as debit minus credit. Example:
            // balance 800 with lines of debit 300 and credit 50 gives 1050.
            var balance = await new TeacherDAO().GetCustomerSupplyBalance(customer, voucher == null ? Guid.Empty : voucher.Id);

            if (voucher != null)
            {
                var inputCredit = voucher.VoucherItems.Where(o => o.CustomerSupplier != null && o.CustomerSupplier.Id == customerSupplierId).Sum(o => o.InputCredit);
                var inputDebit = voucher.VoucherItems.Where(o => o.CustomerSupplier != null && o.CustomerSupplier.Id == customerSupplierId).Sum(o => o.InputDebit);
                balance += inputDebit;
                balance -= inputCredit;
            }

            // Reaching the limit already counts: with CreditLimit 1000, a balance of exactly 1000
            // triggers. A stop that applies wins over the message. Example: balance 1050 and limit
            // 1000 throw TransactionIsRefused when the stop is active and not ignored, and
            // otherwise give the message when CreditLimitShowMessage is on.
            if (!IgnoreCreditLimitStopTransaction && customerSupplierSetting.CreditLimitStopTransaction && (customer.CreditLimit > 0 && balance >= customer.CreditLimit))
            {
                throw new BEException($"customer: {customer.Name}, balance: {balance} > CreditLimit: {customer.CreditLimit}", BEException.MessageNumber.TransactionIsRefused);
            }
            else if (customerSupplierSetting.CreditLimitShowMessage && customer.CreditLimit > 0 && balance >= customer.CreditLimit)
            {
                if (customerSupplierSetting.CreditLimitShowMessage)
                {
                    customerMessage.Add(customer, $"customer: {customer.Name}, balance: {balance} > CreditLimit: {customer.CreditLimit}");
                    return customerMessage;
                }
            }
            else
            {
                customerMessage.Add(customer, null);
            }

            return customerMessage;
        }

        // 101. ImportSpecialPricesFromExcel
        public async Task<string> ImportItemSpecialPricesFromExcel(DataTable dataTable, CustomerSupplierVO custSupp)
        {

            // Merges special prices from the table into the record's price rows in memory; nothing
            // is saved. A trailing row without an item is dropped first. Each row needs Code, Sale
            // Price and Purchase Price columns; rows with both prices empty, or whose code matches
            // no item code or unit barcode, are skipped. The returned count covers only newly
            // appended rows, not rows updated in place.
            if (custSupp.CustomerSupplierItemPrices[custSupp.CustomerSupplierItemPrices.Count - 1].Item == null)
            {
                custSupp.CustomerSupplierItemPrices.RemoveAt(custSupp.CustomerSupplierItemPrices.Count - 1);
            }

            var count = 0;
            var dao_ItemUnit = new ItemUnitDAO();
            var itemCode = string.Empty;
            foreach (DataRow dr in dataTable.Rows)
            {
                if (string.IsNullOrEmpty(Convert.ToString(dr["Sale Price"])) && string.IsNullOrEmpty(Convert.ToString(dr["Purchase Price"])))
                {
                    continue;
                }

                ItemVO item = null;
                var customerSupplierItemPrice = new CustomerSupplierItemPricesVO();
                itemCode = Convert.ToString(dr["Code"]);
                // The code is tried as an item code first and then as a unit barcode; a barcode
                // match also records the code as the row's BarCode.
                item = await new ItemDAO().GetItemByCode(itemCode);

                if (item == null)
                {
                    item = await dao_ItemUnit.GetByItemUnitBarCode(itemCode);
                    if (item != null)
                    {
                        customerSupplierItemPrice.BarCode = itemCode;
                    }
                }

                if (item == null)
                {
                    continue;
                }

                // An existing row is reused only when it has the same item and its BarCode or
                // CodeDisplay equals the code; its prices are updated and the loop moves on
                // without counting it. When the item has a row only under another code, model is
                // null and a new row for the item is appended.
                if (custSupp.CustomerSupplierItemPrices.Any(o => o.Item != null && o.Item.Id == item.Id) || custSupp.CustomerSupplierItemPrices.Any(o => o.BarCode == itemCode || o.CodeDisplay == itemCode))
                {
                    var model = custSupp.CustomerSupplierItemPrices.FirstOrDefault(o => (o.BarCode == itemCode || o.CodeDisplay == itemCode) && o.Item != null && o.Item.Id == item.Id);
                    if (model != null)
                    {
                        customerSupplierItemPrice = model;

                        if (!string.IsNullOrEmpty(Convert.ToString(dr["Sale Price"])))
                        {
                            customerSupplierItemPrice.SalePrice = Convert.ToDecimal(dr["Sale Price"]);
                        }
                        if (!string.IsNullOrEmpty(Convert.ToString(dr["Purchase Price"])))
                        {
                            customerSupplierItemPrice.PurchasePrice = Convert.ToDecimal(dr["Purchase Price"]);
                        }
                        if (customerSupplierItemPrice != null)
                        {
                            continue;
                        }
                    }
                }

                if (customerSupplierItemPrice == null)
                {
                    customerSupplierItemPrice = new CustomerSupplierItemPricesVO();
                }

                customerSupplierItemPrice.Item = item;
                customerSupplierItemPrice.CustomerSupplier = custSupp;

                // Only a non-empty price cell is written, so a row with just a sale price leaves
                // PurchasePrice at its default.
                if (!string.IsNullOrEmpty(Convert.ToString(dr["Sale Price"])))
                {
                    customerSupplierItemPrice.SalePrice = Convert.ToDecimal(dr["Sale Price"]);
                }
                if (!string.IsNullOrEmpty(Convert.ToString(dr["Purchase Price"])))
                {
                    customerSupplierItemPrice.PurchasePrice = Convert.ToDecimal(dr["Purchase Price"]);
                }

                custSupp.CustomerSupplierItemPrices.Add(customerSupplierItemPrice);

                count++;
            }

            return $"{count} records have been imported";
        }

        /// <summary>
        /// Replaces the record's ContactList with the contacts stored for its Id.
        /// </summary>
        public async Task getCustSuppContact(CustomerSupplierVO custSupp)
        {
            custSupp.ContactList = await dao.GetContactListByCustomerSupplierId(custSupp.Id);


        }

        // 401. GetCustomerSupplierAccountListBy
        public async Task<IList<CustomerSupplierVO>> GetCustomerSupplierAccountListBy(IList<string> customerSupplierCodeList,
            CustomerSupplierVO.Kinds customerSupplierKind)
        {
            // Maps account rows for the given codes and kind into records holding id, code, names,
            // their own account and their parent's account. Cells 0 to 3 are the record, 4 to 7
            // its account and 8 to 11 the parent's account. Parent is always created, with Account
            // left null when the parent cells are empty.
            var List = await dao.GetCustomerSupplierAccountListBy(customerSupplierCodeList, customerSupplierKind);

            var index = 0;

            IList<CustomerSupplierVO> customerSupplierList = new List<CustomerSupplierVO>();

            foreach (object[] tableRow in List)
            {
                index = 0;

                var customerSupplier = new CustomerSupplierVO();
                customerSupplier.Id = (Guid)tableRow[index++];
                customerSupplier.Code = Convert.ToString(tableRow[index++]);
                customerSupplier.LocalName = Convert.ToString(tableRow[index++]);
                customerSupplier.EnglishName = Convert.ToString(tableRow[index++]);

                if (tableRow[index] != null)
                {
                    customerSupplier.Account = new AccountVO();
                    customerSupplier.Account.Id = (Guid)tableRow[index++];
                    customerSupplier.Account.Code = Convert.ToInt64(tableRow[index++]);
                    customerSupplier.Account.LocalName = Convert.ToString(tableRow[index++]);
                    customerSupplier.Account.EnglishName = Convert.ToString(tableRow[index++]);
                }
                else
                {
                    // Skipping four cells keeps index on the parent's account cells: with no own
                    // account, index moves from 4 to 8.
                    index += 4;
                }

                customerSupplier.Parent = new CustomerSupplierVO();
                if (tableRow[index] != null)
                {
                    customerSupplier.Parent.Account = new AccountVO();
                    customerSupplier.Parent.Account.Id = (Guid)tableRow[index++];
                    customerSupplier.Parent.Account.Code = Convert.ToInt64(tableRow[index++]);
                    customerSupplier.Parent.Account.LocalName = Convert.ToString(tableRow[index++]);
                    customerSupplier.Parent.Account.EnglishName = Convert.ToString(tableRow[index++]);
                }

                customerSupplierList.Add(customerSupplier);
            }

            return customerSupplierList;
        }

        //415. GetCustomerSupplierAccountIdListBy
        public async Task<(IList<Guid> custSuppAccList, IList<Guid> accList)> GetCustomerSupplierAccountIdListBy(IList<CustomerSupplierVO> customerSupplierList)
        {
            // Despite the tuple names, the second list holds record Ids of records without an
            // account, not account Ids; the first holds the account Ids of records whose account
            // has a local name.
            IList<Guid> custparentAccList = customerSupplierList.Where(o => o.Account == null).Select(o => o.Id).ToList();
            IList<Guid> custSuppAccList = customerSupplierList.Where(o => o.Account != null && !string.IsNullOrEmpty(o.Account.LocalName)).Select(o => o.Account.Id).ToList();

            if (custSuppAccList.Count == 0)
            {
                // The parent accounts are used only when no record has a named account of its own;
                // every record carries a Parent, whose Account is null when its group has none.
                custSuppAccList = customerSupplierList.Where(o => o.Parent.Account != null).Select(o => o.Parent.Account.Id).ToList();
            }

            return new(custSuppAccList, custparentAccList);
        }

        //391. GetAccountBy.
        public async Task<(AccountVO account, string accountNameLabel)> GetAccountBy(CustomerSupplierVO customerSupplier)
        {
            // Picks the account for a customer or supplier: its own, else its parent's, else a
            // default account chosen by kind, and builds the label "code : name / record name"
            // from it. The parent is read for a record without an account, so Parent must be set
            // in that case.
            AccountVO account = null;

            if (customerSupplier.Kind == CustomerSupplierVO.Kinds.Customer || customerSupplier.Kind == CustomerSupplierVO.Kinds.Supplier)
            {
                if (customerSupplier.Account != null)
                {
                    account = customerSupplier.Account;
                }
            }

            if (account == null && (customerSupplier.Kind == CustomerSupplierVO.Kinds.Customer || customerSupplier.Kind == CustomerSupplierVO.Kinds.Supplier))
            {
                if (customerSupplier.Parent.Account != null)
                {
                    account = customerSupplier.Parent.Account;
                }
            }

            if (account == null && customerSupplier.Kind == CustomerSupplierVO.Kinds.Customer)
            {
                account = await new AccountDefaultDAO().GetAccountByDefaultTypes(AccountDefaultVO.DefaultAccountsTypes.CostofSales);
            }
            else if (account == null && customerSupplier.Kind == CustomerSupplierVO.Kinds.Supplier)
            {
                account = await new AccountDefaultDAO().GetAccountByDefaultTypes(AccountDefaultVO.DefaultAccountsTypes.ReturnofSales);
            }

            return new(account, $"{account.Code} : {account.Name} / {customerSupplier.Name}");
        }

        //417. GetCardLogListBy.
        public async Task<IList<CardLogVO>> GetCardLogListBy(CustomerSupplierVO customerSupplier)
        {
            // Maps five-cell rows into card log entries: Id, card number, action date, note and
            // the record's Id.
            var List = await dao.GetCardLogListBy(customerSupplier);

            IList<CardLogVO> eventList = new List<CardLogVO>();
            int index = 0;

            foreach (object[] tableRow in List)
            {
                index = 0;
                var n = new CardLogVO();
                n.Id = (Guid)tableRow[index++];
                n.CardNumber = Convert.ToString(tableRow[index++]);
                n.ActionDate = Convert.ToDateTime(tableRow[index++]);
                n.Note = Convert.ToString(tableRow[index++]);

                n.CustomerSupplier = new CustomerSupplierVO();
                n.CustomerSupplier.Id = (Guid)tableRow[index++];
                eventList.Add(n);
            }

            return eventList;
        }


        //419. getCustomerSupplier.
        private async Task<CustomerSupplierVO> getCustomerSupplierBy(string columnName, string teamplate)
        {
            // Looks up one record by the given column name and value, passed straight to the DAO,
            // and maps its six cells into a light record; returns null when no row comes back.
            var tableRow = await dao.getCustomerSupplierBy(columnName, teamplate) as object[];
            CustomerSupplierVO customerSupplier = null;

            if (tableRow != null)
            {
                Byte index = 0;
                customerSupplier = new CustomerSupplierVO();
                customerSupplier.Id = (Guid)tableRow[index++];
                customerSupplier.Code = Convert.ToString(tableRow[index++]);
                customerSupplier.LocalName = Convert.ToString(tableRow[index++]);
                customerSupplier.EnglishName = Convert.ToString(tableRow[index++]);
                customerSupplier.CellPhone = Convert.ToString(tableRow[index++]);
                customerSupplier.Email = Convert.ToString(tableRow[index++]);
            }

            return customerSupplier;
        }

        //420. getCustomerSupplierByCellPhone.
        public async Task<CustomerSupplierVO> getCustomerSupplierByCellPhone(string cellPhone)
        {
            return await getCustomerSupplierBy("CellPhone", cellPhone);
        }

        //421. getCustomerSupplierByTenantEmail.
        public async Task<CustomerSupplierVO> getCustomerSupplierByTenantEmail(string tenantEmail)
        {
            return await getCustomerSupplierBy("Email", tenantEmail);
        }

        //422. getCustomerSupplierByTenantName.
        public async Task<CustomerSupplierVO> getCustomerSupplierByTenantName(string tenantName)
        {

            return await getCustomerSupplierBy("LocalName", tenantName);
        }

        //520.
        public async Task<CustomerSupplierVO> GetCustomerSupplierBy(Guid id)
        {
            // Loads the full record; a tenant user that has a tenant but neither user name nor
            // password is dropped, and the remaining tenant user, possibly null, is passed to
            // DecryptPassword.
            var customerSupplier = await new CustomerSupplierDAO().GetCustomerSupplierBy(id);


            if (customerSupplier.TenantUser != null && customerSupplier.TenantUser.Tenant != null && customerSupplier.TenantUser.UserName == null && customerSupplier.TenantUser.Password == null)
                customerSupplier.TenantUser = null;

            new OnlineUserBE().DecryptPassword(customerSupplier.TenantUser);

            return customerSupplier;
        }

        /// <summary>
        /// Sub customers and suppliers whose code, name or phone contains the text, and the one of the
        /// id, that meet the predicate.
        /// </summary>
        public async Task<IList<CustomerSupplierVO>> GetCustomerByFilters(string searchText, Guid id = default, System.Linq.Expressions.Expression<Func<CustomerSupplierVO, bool>> predicate = null)
            => await new CustomerSupplierDAO().GetBy(searchText, id, predicate);
    }
}
