/*
 * Tells NHibernate, through the Fluent mapping API, how to persist InvoicePropertiesVO: the
 * settings record behind one kind of invoice, covering numbering, printing, point-of-sale layout,
 * settlement and the default accounts to post to. The constructor does all the work. It sets the
 * caching strategy, maps each scalar property to a column of the same name, maps single links to
 * other entities by explicit foreign-key columns, and maps child collections keyed by the
 * "InvoiceProperty" column. How columns are named and the identity and name members are mapped
 * comes from the EntityWithNameMapping base.
 */
using Data.Mapping;

namespace Data.VO.Store
{
	public class InvoicePropertiesMap :  EntityWithNameMapping<InvoicePropertiesVO>
	{
		public InvoicePropertiesMap()
		{
			// Nonstrict read-write second-level caching takes no cache locks on update, so another
			// session may briefly read a stale copy of these settings after a change; this suits
			// rows that are read often and edited rarely.
			this.Cache.NonStrictReadWrite();

			// Only Code gets a named database index, which speeds up lookups of invoice kinds by
			// code when schema generation creates it.
			this.Map(e => e.Code).Index("InvoicePropertiesVO_Code");
			this.Map(e => e.AutoNumber);
			this.Map(e => e.InvoiceKind);
			this.Map(e => e.BookNumber);
			this.Map(e => e.Document);
			this.Map(e => e.FormWidth);
			this.Map(e => e.FormHeight);
			this.Map(e => e.SpecialNumber);
			this.Map(e => e.UniqueSpecialNumber);
			this.Map(e => e.Note);
			this.Map(e => e.IsPost);
			this.Map(e => e.AutoSettlement);
			this.Map(e => e.ExpiryDateAggregation);
			this.Map(e => e.IsManufacturing);
			this.Map(e => e.ShowCustomerParentOnly);
			this.Map(e => e.IsDefault);
			this.Map(e => e.IdNumber);
			this.Map(e => e.PricePolicy);
			this.Map(e => e.IsPointOfSale);
			this.Map(e => e.PrinterName);
			this.Map(e => e.AutoFollowup);
			this.Map(e => e.QuantityFraction);
			this.Map(e => e.QuantityRound);
			this.Map(e => e.ItemPriceRound);
			this.Map(e => e.ItemPriceFraction);
			this.Map(e => e.IsQuantityCollect);
			this.Map(e => e.IsTouchScreen);
			this.Map(e => e.IsFullScreen);
			this.Map(e => e.IsPlayingSound);
			// Setting the length to int.MaxValue makes schema generation choose an unbounded
			// large-object column, so an icon image is not cut to the default column length.
			this.Map(e => e.ImageIco).Length(int.MaxValue);
			this.Map(e => e.CloseFavoriteFormAfterSelecting);
			this.Map(e => e.RemoveRowKind);
			this.Map(e => e.MaxTicketNumber);
			this.Map(e => e.UseSystemDate);
			this.Map(e => e.EnableCardMachine);
			this.Map(e => e.DirectCashPayment);
			this.Map(e => e.IsLayoutLocked);
			this.Map(e => e.IsClientCompulsory);
			this.Map(e => e.IgnoreClientCreditValidation);
			this.Map(e => e.EnforceInsertSalePriceMoreCost);
			this.Map(e => e.ValidateSalePriceMoreCost);
			this.Map(e => e.IsDiscountInclusiveTax);
			this.Map(e => e.GroupTileHeight);
			this.Map(e => e.GroupTileWidth);
			this.Map(e => e.ItemTileHeight);
			this.Map(e => e.ItemTileWidth);
			this.Map(e => e.PrintAfterSave);
			this.Map(e => e.PrintAfterSaveOnly);
			this.Map(e => e.IsProfitCalculationAmount);
			this.Map(e => e.AccountCreditHide);
			this.Map(e => e.AccountCreditLock);
			this.Map(e => e.AccountDebitHide);
			this.Map(e => e.AccountDebitLock);
			this.Map(e => e.AccountDiscountHide);
			this.Map(e => e.AccountDiscountLock);
			this.Map(e => e.CostCenterKind);
			this.Map(e => e.BlockMultiWindows);
			this.Map(e => e.EnforceSaving);
			this.Map(e => e.PrintOnHold);
			this.Map(e => e.VoucherAggregate);
			this.Map(e => e.NewAfterPrint);
			this.Map(e => e.CloseAfterSave);
			this.Map(e => e.OpenCashDrawerForCashPayments);
			this.Map(e => e.IsLoyaltyPointsEnabled);
			this.Map(x => x.IgnoreLayoutDesign);
			this.Map(x => x.HeaderHeight);
			this.Map(x => x.HeaderTop);
			this.Map(x => x.HeaderWidth);
			this.Map(x => x.CustomerAutoAdding);
			this.Map(x => x.ContractingEnable);
			this.Map(x => x.ContractingVatEnable);
			this.Map(x => x.ShowVoucherAfterSave);
			this.Map(x => x.UnassignedToCurrentInvoice);
			this.Map(x => x.SettlementLessAmount);
			this.Map(x => x.SettlementByEntry);
			this.Map(x => x.IsBranchMandatory);
			this.Map(x => x.LockWithPost);
			this.Map(x => x.TerminalId);
			this.Map(x => x.OrderImportType);
			this.Map(x => x.NoCreditMultiWindows);
			this.Map(x => x.CustomerFormType);
			this.Map(x => x.ZeroQuantityForOrderImport);
			this.Map(x => x.ShowFindPanel);
			this.Map(x => x.IgnoreCalcCount);
			this.Map(x => x.CreateDeliveryEntry);
			this.Map(x => x.IsReturnOnly);
			this.Map(x => x.AutoTransfer);
			this.Map(x => x.TransferZeroBalanceOnly);
			this.Map(x => x.CostCenterCompulsory);
			this.Map(x => x.UpdateSalesPrice);
			this.Map(x => x.MarkupCalcOf);
			this.Map(x => x.TaxKind);
			this.Map(x => x.IsRepresentativeMandatory);
			this.Map(x => x.ActivateTips);
			this.Map(e => e.ReturnType);
			this.Map(x => x.ShowCurrencyNote);
			this.Map(x => x.DefaultStatus);
			this.Map(x => x.EnableShelf);
			this.Map(x => x.IsMixMatchEnable);
			this.Map(x => x.WhatsAppTemplate);

			// Each References call maps a many-to-one link on the named foreign-key column. With
			// Cascade.None, saving or deleting these settings never saves or deletes the linked
			// record. Not.LazyLoad loads the linked record along with the parent, so it can be
			// read after the session closes.
			References(e => e.TipItem, "TipItem").Cascade.None().Not.LazyLoad();
			// Branch and CostCenter stay lazy, so reading them outside an open session can fail.
			References(e => e.Branch, "Branch").Cascade.None();
			References(e => e.Currency, "Currency").Cascade.None().Not.LazyLoad();
			References(e => e.CostCenter, "CostCenter").Cascade.None();
			References(e => e.AccountDebit, "AccountDebit").Not.LazyLoad().Cascade.None();
			References(e => e.AccountCredit, "AccountCredit").Not.LazyLoad().Cascade.None();
			References(e => e.AccountDiscount, "AccountDiscount").Not.LazyLoad().Cascade.None();
			// In this link and the next, the column name is not the property name: AccountStock is
			// stored in "StockAccount" and AccountCost in "CostAccount". A rename must change both
			// sides together.
			References(x => x.AccountStock, "StockAccount").Not.LazyLoad().Cascade.None();
			References(x => x.AccountCost, "CostAccount").Not.LazyLoad().Cascade.None();
			References(x => x.AccountCreditCard, "AccountCreditCard").Not.LazyLoad().Cascade.None();
			References(x => x.SettlementAccount, "SettlementAccount").Not.LazyLoad().Cascade.None();
			References(x => x.DeliveryTempAccount, "DeliveryTempAccount").Not.LazyLoad().Cascade.None();
			References(x => x.AccountAdvance, "AccountAdvance").Not.LazyLoad().Cascade.None();
			References(x => x.AccountRetention, "AccountRetention").Not.LazyLoad().Cascade.None();
			// ContractingVat is stored in the "AccountVat" column.
			References(x => x.ContractingVat, "AccountVat").Not.LazyLoad().Cascade.None();
			References(x => x.DefaultTax, "DefaultTax").Not.LazyLoad().Cascade.None();

			References(x => x.Store, "Store").Not.LazyLoad().Cascade.None();
			References(x => x.InvoiceReturnProperty, "InvoiceReturnProperty").Not.LazyLoad().Cascade.None(); 

			References(e => e.UserFollowup, "UserFollowup").Cascade.None().Not.LazyLoad();
			References(e => e.AccountLoyaltyPoints, "AccountLoyaltyPoints").Not.LazyLoad().Cascade.None();
			// Fetch.Select loads the voucher settings with a separate SELECT, not a join, yet
			// still eagerly.
			References(e => e.VoucherProperty, "VoucherProperty").Cascade.None().Not.LazyLoad().Fetch.Select();
			// This is the only reference with Cascade.All: saving or deleting these settings also
			// saves or deletes the linked form control. It is lazy, so it loads only when first
			// accessed.
			References(x => x.FormControl, "FormControl").Cascade.All().LazyLoad();
			References(x => x.CustomerParent, "CustomerParent").Not.LazyLoad().Cascade.None();
			References(x => x.DefaultCustomer, "DefaultCustomer").Not.LazyLoad().Cascade.None();
			References(x => x.AutoInsertItem, "AutoInsertItem").Not.LazyLoad().Cascade.None();
			References(x => x.StoreTransferFrom, "StoreTransferFrom").Not.LazyLoad().Cascade.None();
			References(x => x.StockTransferProperty, "StockTransferProperty").Not.LazyLoad().Cascade.None();
			References(x => x.CostingSheetProperty, "CostingSheetProperty").LazyLoad().Cascade.None();
			

			// Inverse means the child rows own the "InvoiceProperty" key, so each child must point
			// back to its parent before saving. The key is not nullable and never updated.
			// Fetch.Join loads the grid in the same query as the parent. Cascade.All, unlike the
			// lists below, does not delete a child that is only removed from the collection.
			HasMany(e => e.InvoicePropertyGrid).KeyColumn("InvoiceProperty").Not.LazyLoad().Cascade.All().Inverse().Not.KeyNullable().Not.KeyUpdate().Fetch.Join().BatchSize(25);
			// Extra-lazy loading lets Count and Contains run as small queries without loading
			// every user row. BatchSize(25) loads these collections for up to 25 parents in one
			// query.
			HasMany(e => e.PropertyUsers).KeyColumn("InvoiceProperty").Cascade.AllDeleteOrphan().Inverse().Not.KeyNullable().Not.KeyUpdate().ExtraLazyLoad().Fetch.Select().BatchSize(25);

			// AllDeleteOrphan deletes a child row once it is removed from this collection, and the
			// same holds for the four lists that follow. All five load eagerly, 25 parents per
			// batch.
			HasMany(e => e.InvoicePropertyTypes).KeyColumn("InvoiceProperty").Not.LazyLoad().Cascade.AllDeleteOrphan().Inverse().Not.KeyNullable().Not.KeyUpdate().BatchSize(25);
			HasMany(e => e.InvoiceItemGroups).KeyColumn("InvoiceProperty").Not.LazyLoad().Cascade.AllDeleteOrphan().Inverse().Not.KeyNullable().Not.KeyUpdate().BatchSize(25);
			HasMany(e => e.InvoiceDefaultValueList).KeyColumn("InvoiceProperty").Not.LazyLoad().Cascade.AllDeleteOrphan().Inverse().Not.KeyNullable().Not.KeyUpdate().BatchSize(25);
			HasMany(e => e.PaymentOptionList).KeyColumn("InvoiceProperty").Not.LazyLoad().Cascade.AllDeleteOrphan().Inverse().Not.KeyNullable().Not.KeyUpdate().BatchSize(25);
			HasMany(e => e.CurrencyNoteList).KeyColumn("InvoiceProperty").Not.LazyLoad().Cascade.AllDeleteOrphan().Inverse().Not.KeyNullable().Not.KeyUpdate().BatchSize(25);
		}
	}
}
