/*
 * Manages cash-up settings, each holding cash, surplus and shortage accounts and a list of cash
 * notes. GetNew fills a template from the default accounts. Persist cleans the note list and
 * assigns numbering before saving, and Delete refuses the default setting. GetCashupPropertiesBy
 * creates a default setting when none matches an empty code, and on every call it makes sure a
 * default cash-up entry voucher property exists. GetBy maps positional rows for a user into light
 * objects.
 */
using System.Collections;
using Data;
using Data.DAO;
using Data.DAO.Accounts;
using Data.DAO.Accounts.Cashup;
using Data.VO.Accounts;
using Data.VO.Accounts.Cashup;
namespace Business.Accounts.Cashup;
public class CashUpPropertyBE
{
    /// <summary>
    /// A setting with IsDefault 1 cannot be removed; the BEException carries its Name.
    /// </summary>
    public async Task<string> Delete(CashUpPropertyVO cashUpProperty)
    {
        CashUpPropertyDAO _dao = new CashUpPropertyDAO();

        if (cashUpProperty.IsDefault == 1)
        { throw new BEException(cashUpProperty.Name, BEException.MessageNumber.CanNOTDeleteDefaultProperty); }

        return await _dao.DeleteAsync(cashUpProperty);
    }
    public async Task<CashUpPropertyVO> GetNew()
    {
        CashUpPropertyDAO _dao = new();
        CashUpPropertyVO pro = new CashUpPropertyVO();
        AccountDefaultDAO daoAccountDefault = new AccountDefaultDAO();
        // The code is "00" followed by the DAO's last id number, so 7 gives "007" and 12 gives
        // "0012".
        pro.Code = "00" + await _dao.getLastIdNumber();
        pro.AccountSurplus = await daoAccountDefault.GetAccountByDefaultTypes(AccountDefaultVO.DefaultAccountsTypes.general_assembly_surplus_account_cashup);
        pro.AccountShortage = await daoAccountDefault.GetAccountByDefaultTypes(AccountDefaultVO.DefaultAccountsTypes.deficit_account_CashUp);
        pro.AccountCash = await daoAccountDefault.GetAccountByDefaultTypes(AccountDefaultVO.DefaultAccountsTypes.cashAccount);
        pro.CashNoteList = new List<CashNoteVO>();
        return pro;
    }
    public async Task<string> Persist(CashUpPropertyVO cashUpProperty)
    {
        CashUpPropertyDAO dao = new();
        // Notes with a NoteUnit of zero or less are dropped, and the rest are renumbered 1 to n in
        // list order, so sequence numbers have no gaps.
        cashUpProperty.CashNoteList = cashUpProperty.CashNoteList.Where(x => x.NoteUnit > 0).ToList();
        for (var i = 0; i < cashUpProperty.CashNoteList.Count; i++)
            cashUpProperty.CashNoteList[i].SequenceNumber = i + 1;
        // Only new settings (empty Id) get an IdNumber; existing ones keep theirs.
        if (cashUpProperty.Id == Guid.Empty)
            cashUpProperty.IdNumber = await dao.getLastIdNumber();
        // The DAO's answer can only switch IsDefault on here; this method never clears it.
        if (await dao.IsDefaultCashupProperty(cashUpProperty))
        { cashUpProperty.IsDefault = 1; }
        return await dao.PersistAsync(cashUpProperty);
    }
    public async Task<IList<CashUpPropertyVO>> GetCashupPropertiesBy(string? code)
    {
        CashUpPropertyDAO dao = new CashUpPropertyDAO();
        AccountDefaultDAO daoAccountDefault = new AccountDefaultDAO();
        var list = await dao.GetCashupPropertiesBy(code);
        // When nothing matches and no code was given, a default setting is created with the default
        // cash, surplus and shortage accounts and the list is read again, so such callers never get
        // an empty list back.
        if (list.Count == 0 && string.IsNullOrEmpty(code))
        {
            CashUpPropertyVO prop = await GetNew();
            prop.IsDefault = 1;
            prop.LocalName = "أغلاق اليومية";
            prop.EnglishName = "Cash up";
            prop.AccountCash = await daoAccountDefault.GetAccountByDefaultTypes(AccountDefaultVO.DefaultAccountsTypes.cashAccount);
            prop.AccountSurplus = await daoAccountDefault.GetAccountByDefaultTypes(AccountDefaultVO.DefaultAccountsTypes.general_assembly_surplus_account_cashup);
            prop.AccountShortage = await daoAccountDefault.GetAccountByDefaultTypes(AccountDefaultVO.DefaultAccountsTypes.deficit_account_CashUp);
            // Saving through Persist applies the same note cleanup and numbering.
            await Persist(prop);
            list = await dao.GetCashupPropertiesBy(code);
        }
        // Runs whether or not a default setting was just created.
        await CreateDwfualtEntryVoucherCashUp();
        return list;
    }
    /// <summary>
    /// If a default EntryVoucherCashUp property already exists, this returns at once. Otherwise it
    /// saves one with number and special number 1, book "A", code "1", posting on and the main
    /// currency.
    /// </summary>
    private async Task CreateDwfualtEntryVoucherCashUp()
    {
        Data.DAO.Accounts.VoucherPropertiesDAO dao = new();
        CurrencyDAO daoCurrency = new CurrencyDAO();
        UserDAO dbUser = new UserDAO();
        VoucherPropertiesVO voucherProp = new VoucherPropertiesVO();
        if (await dao.GetVoucherPropertyDefault(VoucherVO.VoucherKinds.EntryVoucherCashUp, null) != null)
            return;
        voucherProp.SpecialNumber = 1;
        voucherProp.VoucherKind = Data.VO.Accounts.VoucherVO.VoucherKinds.EntryVoucherCashUp;
        voucherProp.LocalName = "فاتورة";
        voucherProp.EnglishName = "Entry Voucher CashUp";
        voucherProp.BookNumber = "A";
        voucherProp.Code = "1";
        voucherProp.Number = 1;
        voucherProp.IsDefault = 1;
        voucherProp.IsPost = true;
        voucherProp.IdNumber = await dao.getLastIdNumber();
        voucherProp.Currency = await daoCurrency.GetCurrencyBy(Data.VO.Accounts.CurrencyVO.Types.Main);
        await dao.PersistAsync(voucherProp);
    }
    /// <summary>
    /// Returns id, number, names and icon for the settings the DAO finds for this code and user,
    /// with readOnly passed on unchanged.
    /// </summary>
    public async Task<IList<CashUpPropertyVO>> GetBy(string? code, UserVO user, bool readOnly = false)
    {
        CashUpPropertyDAO dao = new();
        IList list = await dao.GetBy(code, user, readOnly);
        IList<CashUpPropertyVO> ls = new List<CashUpPropertyVO>();
        int i = 0;
        foreach (IList l in list)
        {
            // The column index restarts for each row, in the order Id, IdNumber, LocalName,
            // EnglishName, ImageIco.
            i = 0;
            CashUpPropertyVO v = new CashUpPropertyVO();
            v.Id = (Guid)l[i++];
            // Convert.ToInt32 accepts any numeric column type, while a direct unboxing cast would
            // need an exact int.
            v.IdNumber = Convert.ToInt32(l[i++]);
            v.LocalName = Convert.ToString(l[i++])!;
            v.EnglishName = Convert.ToString(l[i++])!;
            v.ImageIco = ((Byte[])l[i++])!;
            ls.Add(v);
        }
        return ls;
    }
}
