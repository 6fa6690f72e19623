/*
 * Maps positional rows from TransactionDAO into TransactionVO objects, for a transaction search
 * and for a list of deleted items. GetSearchFor validates the code, queries the DAO and then hands
 * the raw result sets to convertSearchTransaction, which reads only the sets chosen by its flags.
 * GetDeletedItems reads four fixed result sets, one per item kind, and sorts the result. Both read
 * each row with a running column index that is reset per row. A null edited-user local name skips
 * both user-name columns.
 */
using Data.DAO.Settings;
using Data.VO.Settings;
using Data.VO.Accounts;
using Data.VO.Maintenance;
using Data.VO.Store;
using System.Collections;
using Data.VO.Commons;

namespace Business.Settings
{
    public class TransactionBE
    {
        TransactionDAO _dao = new TransactionDAO();
       
        /// <summary>
        /// The same isVoucher, isInvoice and isOrder flags decide which result sets the mapper
        /// reads.
        /// </summary>
        public async Task<IList<TransactionVO>> GetSearchFor(DateTime fromDate, DateTime toDate, Guid? currency, List<Guid> userIds, VoucherVO.VoucherKinds? voucherKind, InvoiceVO.Kinds? invoiceKind, BranchVO branch, string code, bool isVoucher, bool isInvoice, bool isOrder, TransactionVO.SearchParameters searchParameter)
        {
            validate(code, searchParameter);
            IList list = await _dao.GetSearchFor(fromDate, toDate, currency, userIds, voucherKind, invoiceKind, branch, code, isVoucher, isInvoice, isOrder, searchParameter);
            return convertSearchTransaction(list, isVoucher, isInvoice, isOrder);
        }
        
        private void validate(string code,TransactionVO.SearchParameters searchParameter)
        {
            // A null or empty code is rejected before any query is sent.
            if (string.IsNullOrEmpty(code))
            {
                throw new BEException(code, BEException.MessageNumber.FieldIsNull);
            }
            // With SearchParameters.None the code is treated as a number: "-5" is rejected with
            // FieldIsNull and "12" passes. A non-numeric code makes Convert.ToDecimal throw
            // FormatException rather than BEException.
            if ((searchParameter == TransactionVO.SearchParameters.None) && Convert.ToDecimal(code) < 0)
            {
                throw new BEException(code, BEException.MessageNumber.FieldIsNull);
            }
        }
           /// <summary>
           /// The DAO result is a list of result sets with fixed positions: 0 vouchers, 1 invoices,
           /// 2 orders, 3 voucher cheques. Each row is an object array read left to right by a
           /// running index, so the column order here must match the query exactly. Any exception
           /// while mapping is passed on to the caller.
           /// </summary>
           public IList<TransactionVO> convertSearchTransaction(IList list,bool isVoucher ,bool isInvoice,bool isOrder)
        {
            IList<TransactionVO> voList = new List<TransactionVO>();
            // A null DAO result gives an empty list, not an error.
            if (list == null)
                return voList;
            try
            {
                // count is the running column index and is reset at the start of every row.
                int count = 0;
                if (isVoucher)
                {
                    // Voucher row has 13 columns: 0 Id, 1 Code, 2 Number, 3 SpecialNumber, 4 date,
                    // 5 Note, 6 voucher kind, 7 IsPost, 8 LocalTotal, 9 and 10 edited-user local
                    // and English names, 11 and 12 property local and English names.
                    foreach (object[] prop in (IList)list[0])
                    {
                         count = 0;
                         TransactionVO vo = new TransactionVO();
                         vo.Id = (Guid)prop[count++];
                         vo.Code = Convert.ToString(prop[count++]);
                         vo.Number = Convert.ToInt32(prop[count++]);
                         vo.SpecialNumber=Convert.ToString(prop[count++]);
                         vo.ItemDate = Convert.ToDateTime(prop[count++]);
                         vo.Note = Convert.ToString(prop[count++]);
                         // The kind column is read twice. First it is read without advancing, for
                         // the display text. Then it is read with count++ and mapped to
                         // MovementTypes by enum name, which throws ArgumentException if
                         // MovementTypes has no member of that name.
                         vo.ItemKind = Data.DAO.Commons.DataHelper.GetDescriptionResource((VoucherVO.VoucherKinds)prop[count]);
                         vo.MovementType = (MovementTypes)Enum.Parse(typeof(MovementTypes),(((VoucherVO.VoucherKinds)prop[count++]).ToString()));
                         vo.ItemType = TransactionVO.ItemTypes.Voucher;
                         vo.IsPost = Convert.ToBoolean(prop[count++]);
                         vo.LocalTotal = Convert.ToDecimal(prop[count++]);
                         // Only the local-name column is tested. When it is null, both user
                         // columns are skipped (count goes from 9 to 11) and no UserVO is created.
                         if (prop[count] != null)
                         {
                             vo.UserEdited = new Data.UserVO();
                             vo.UserEdited.LocalName = Convert.ToString(prop[count++]);
                             vo.UserEdited.EnglishName = Convert.ToString(prop[count++]);
                         }
                         else
                         {
                             count += 2;
                         }
                         vo.PropertyLocalName= Convert.ToString(prop[count++]);
                         vo.PropertyEnglishName= Convert.ToString(prop[count++]);
                        
                         voList.Add(vo);
                        
                                        
                    }
                }
                if (isInvoice)
                {
                    // Invoices are read only when the DAO returned at least two result sets. Their
                    // rows follow the voucher layout plus 13 IsPointOfSale and 14 IsTouchScreen.
                    if (list.Count > 1)
                    {
                        foreach (object[] prop in (IList)list[1])
                        {
                            count = 0;
                            TransactionVO vo = new TransactionVO();
                            vo.Id = (Guid)prop[count++];
                            vo.Code = Convert.ToString(prop[count++]);
                            vo.Number = Convert.ToInt32(prop[count++]);
                            vo.SpecialNumber = Convert.ToString(prop[count++]);
                            vo.ItemDate = Convert.ToDateTime(prop[count++]);
                            vo.Note = Convert.ToString(prop[count++]);
                            vo.ItemKind = Data.DAO.Commons.DataHelper.GetDescriptionResource((InvoiceVO.Kinds)prop[count]);
                            vo.MovementType = (MovementTypes)Enum.Parse(typeof(MovementTypes), ((InvoiceVO.Kinds)prop[count++]).ToString());
                            vo.ItemType = TransactionVO.ItemTypes.Invoice;
                            vo.IsPost = Convert.ToBoolean(prop[count++]);
                            vo.LocalTotal = Convert.ToDecimal(prop[count++]);
                            if (prop[count] != null)
                            {
                                vo.UserEdited = new Data.UserVO();
                                vo.UserEdited.LocalName = Convert.ToString(prop[count++]);
                                vo.UserEdited.EnglishName = Convert.ToString(prop[count++]);
                            }
                            else
                            {
                                count += 2;
                            }
                            vo.PropertyLocalName = Convert.ToString(prop[count++]);
                            vo.PropertyEnglishName = Convert.ToString(prop[count++]);
                            vo.IsPointOfSale = Convert.ToBoolean(prop[count++]);
                            vo.IsTouchScreen = Convert.ToBoolean(prop[count++]);
                            voList.Add(vo);

                        }
                    }
                }
                 if (isOrder)
                {
                    if (list.Count > 2)
                    {
                        // Order row: 0 Id, 1 Code, 2 Number, 3 SpecialNumber, 4 date, 5 order
                        // kind, 6 order type, 7 Note, 8 LocalTotal, 9 and 10 user names, 11 and 12
                        // property names. Here Note comes after the kind columns.
                        foreach (object[] prop in (IList)list[2])
                        {
                            count = 0;
                            TransactionVO vo = new TransactionVO();
                            vo.Id = (Guid)prop[count++];
                            vo.Code = Convert.ToString(prop[count++]);
                            vo.Number = Convert.ToInt32(prop[count++]);
                            vo.SpecialNumber = Convert.ToString(prop[count++]);
                            // Unlike Convert.ToDateTime in the other sets, this direct cast needs
                            // the column to hold a boxed DateTime. Null or any other type throws.
                            vo.ItemDate = (DateTime)prop[count++];
                            vo.ItemKind = Data.DAO.Commons.DataHelper.GetDescriptionResource((OrderVO.Kinds)prop[count]);
                            vo.MovementType = (MovementTypes)Enum.Parse(typeof(MovementTypes), ((OrderVO.Kinds)prop[count++]).ToString());
                            // ItemKind ends up as the kind description and the order-type
                            // description joined by a comma and space.
                            vo.ItemKind += ", "+Data.DAO.Commons.DataHelper.GetDescriptionResource((OrderVO.OrderTypes)prop[count++]);
                            vo.Note = Convert.ToString(prop[count++]);
                            vo.LocalTotal = Convert.ToDecimal(prop[count++]);
                            vo.ItemType = TransactionVO.ItemTypes.Order;
                            if (prop[count] != null)
                            {
                                vo.UserEdited = new Data.UserVO();
                                vo.UserEdited.LocalName = Convert.ToString(prop[count++]);
                                vo.UserEdited.EnglishName = Convert.ToString(prop[count++]);
                            }
                            else
                            {
                                count += 2;
                            }
                            vo.PropertyLocalName = Convert.ToString(prop[count++]);
                            vo.PropertyEnglishName = Convert.ToString(prop[count++]);

                            voList.Add(vo);
                        }
                    }
                }
                // Cheque rows come from the fourth result set and are also gated by isVoucher, so
                // a voucher search returns both vouchers and voucher cheques.
                if (isVoucher)
                {
                    foreach (object[] prop in (IList)list[3])
                    {
                        count = 0;
                        TransactionVO vo = new TransactionVO();
                        vo.Id = (Guid)prop[count++];
                        vo.Code = Convert.ToString(prop[count++]);
                        vo.Number = Convert.ToInt32(prop[count++]);
                        vo.SpecialNumber = Convert.ToString(prop[count++]);
                        vo.ItemDate = Convert.ToDateTime(prop[count++]);
                        vo.Note = Convert.ToString(prop[count++]);
                        vo.ItemKind = Data.DAO.Commons.DataHelper.GetDescriptionResource((VoucherVO.VoucherKinds)prop[count]);
                        vo.MovementType = (MovementTypes)Enum.Parse(typeof(MovementTypes), (((VoucherVO.VoucherKinds)prop[count++]).ToString()));
                        vo.ItemType = TransactionVO.ItemTypes.VoucherCheque;
                        vo.IsPost = Convert.ToBoolean(prop[count++]);
                        vo.LocalTotal = Convert.ToDecimal(prop[count++]);
                        // Cheque rows insert 9 cheque status and 10 VoucherMainId before the user
                        // names. This shifts the user names to 11 and 12 and the property names to
                        // 13 and 14.
                        vo.chequeStatus = (VoucherChequeVO.ChequeStatuses)prop[count++];
                        vo.VoucherMainId = (Guid)prop[count++];
                        if (prop[count] != null)
                        {
                            vo.UserEdited = new Data.UserVO();
                            vo.UserEdited.LocalName = Convert.ToString(prop[count++]);
                            vo.UserEdited.EnglishName = Convert.ToString(prop[count++]);
                        }
                        else
                        {
                            count += 2;
                        }
                        vo.PropertyLocalName = Convert.ToString(prop[count++]);
                        vo.PropertyEnglishName = Convert.ToString(prop[count++]);

                        voList.Add(vo);
                    }
                }
                // Nothing is sorted: vouchers come first, then invoices, orders and cheques, each
                // in DAO row order.
                return voList;
            }
            catch (Exception) { throw; }
        }
    
        /// <summary>
        /// All four result sets are read without any flag or count check, and the columns are in a
        /// different order from the search. Direct casts such as (int), (bool) and (decimal) need
        /// the exact boxed type; a value boxed as another type throws InvalidCastException.
        /// </summary>
        internal async Task<IList<TransactionVO>> GetDeletedItems(DateTime fromDate, DateTime toDate, Guid? currency, int fromCode, int toCode, IList<Guid> userIds, VoucherVO.VoucherKinds? voucherKind, InvoiceVO.Kinds? invoiceKind, BranchVO branch, string note)
        {
            IList list = await _dao.GetDeletedItems(fromDate,toDate,currency,fromCode,toCode,userIds, voucherKind, invoiceKind, branch, note);
            IList<TransactionVO> transactionVOs = new List<TransactionVO>();
            int count = 0;
            // Deleted voucher row: 0 Id, 1 date, 2 Note, 3 voucher kind, 4 Number, 5 IsPost, 6 and
            // 7 user names, 8 LocalTotal, 9 DeletedReason, 10 Code, 11 voucher type, 12
            // PropertyId.
            foreach (object[] prop in (IList)list[0])
            {
                count = 0;
                TransactionVO vo = new TransactionVO();
                vo.Id = (Guid)prop[count++];
                vo.ItemDate = (DateTime)prop[count++];
                vo.Note = (string)prop[count++]; 
                vo.ItemKind = Data.DAO.Commons.DataHelper.GetDescriptionResource((VoucherVO.VoucherKinds)prop[count++]);
                // prop[3] is the kind column just read. A fixed index is used because count has
                // already moved past it.
                vo.MovementType = (MovementTypes)Enum.Parse(typeof(MovementTypes), ((VoucherVO.VoucherKinds)prop[3]).ToString());
                vo.ItemType = TransactionVO.ItemTypes.Voucher;
                vo.Number = (int)prop[count++]; 
                vo.IsPost = (bool)prop[count++];
                if (prop[count] != null)
                {
                    vo.UserEdited = new Data.UserVO();
                    vo.UserEdited.LocalName = (string)prop[count++];
                    vo.UserEdited.EnglishName = (string)prop[count++];
                }
                else
                {
                    count += 2;
                }
                vo.LocalTotal = (decimal)prop[count++];
                vo.DeletedReason = Convert.ToString(prop[count++]);
                vo.Code = Convert.ToString(prop[count++]);
                vo.ItemKindType = Data.DAO.Commons.DataHelper.GetDescriptionResource((VoucherVO.VoucherTypes)prop[count++]);
                vo.PropertyId = (Guid)prop[count++];


                transactionVOs.Add(vo);
            }
            // Deleted invoice rows follow the deleted-voucher layout, using invoice kind and
            // invoice type. Code at index 10 is read only when the row has more than ten columns.
            foreach (object[] prop in (IList)list[1])
            {
                count = 0;
                TransactionVO vo = new TransactionVO();
                vo.Id = (Guid)prop[count++];
                vo.ItemDate = (DateTime)prop[count++];
                vo.Note = (string)prop[count++];
                vo.ItemKind = Data.DAO.Commons.DataHelper.GetDescriptionResource((InvoiceVO.Kinds)prop[count++]);
                vo.MovementType = (MovementTypes)Enum.Parse(typeof(MovementTypes), ((InvoiceVO.Kinds)prop[3]).ToString());
                vo.ItemType = TransactionVO.ItemTypes.Invoice;
                vo.Number = (int)prop[count++]; 
                vo.IsPost = (bool)prop[count++];
                if (prop[count] != null)
                {
                    vo.UserEdited = new Data.UserVO();
                    vo.UserEdited.LocalName = (string)prop[count++];
                    vo.UserEdited.EnglishName = (string)prop[count++];
                }
                else
                {
                    count += 2;
                }
                vo.LocalTotal = (decimal)prop[count++];
                vo.DeletedReason = Convert.ToString(prop[count++]);
                if (prop.Length > 10)
                {
                    vo.Code = Convert.ToString(prop[count++]);
                }
                vo.ItemKindType = Data.DAO.Commons.DataHelper.GetDescriptionResource((InvoiceVO.InvoiceTypes)prop[count++]);
                vo.PropertyId = (Guid)prop[count++];


                transactionVOs.Add(vo);
            }
            // Deleted order row: 0 Id, 1 Number, 2 date, 3 order kind, 4 order type, 5 Note, 6
            // LocalTotal, 7 and 8 user names, 9 DeletedReason, 10 Code, 11 order type again for
            // ItemKindType, 12 PropertyId. MovementType is not set here.
            foreach (object[] prop in (IList)list[2])
            {
                count = 0;
                TransactionVO vo = new TransactionVO();
                vo.Id = (Guid)prop[count++];
                vo.Number =(int)prop[count++];
                vo.ItemDate = (DateTime)prop[count++];
                vo.ItemKind = Data.DAO.Commons.DataHelper.GetDescriptionResource((OrderVO.Kinds)prop[count++]);
                vo.ItemKind += ", " + Data.DAO.Commons.DataHelper.GetDescriptionResource((OrderVO.OrderTypes)prop[count++]);
                vo.Note = (string)prop[count++];
                vo.LocalTotal = Convert.ToDecimal( prop[count++]);
                vo.ItemType = TransactionVO.ItemTypes.Order;
                if (prop[count] != null)
                {
                    vo.UserEdited = new Data.UserVO();
                    vo.UserEdited.LocalName = (string)prop[count++];
                    vo.UserEdited.EnglishName = (string)prop[count++];
                }
                else
                {
                    count += 2;
                }
                vo.DeletedReason = Convert.ToString(prop[count++]);
                vo.Code =  Convert.ToString(prop[count++]);
                vo.ItemKindType = Data.DAO.Commons.DataHelper.GetDescriptionResource((OrderVO.OrderTypes)prop[count++]);
                vo.PropertyId = (Guid)prop[count++];

                transactionVOs.Add(vo);
            }
            // Maintenance job row: 0 Id, 1 Code, 2 Number, 3 date, 4 job status, 5 Note, 6 and 7
            // user names, 8 DeletedReason, 9 PropertyId.
            foreach (object[] prop in (IList)list[3])
            {
                count = 0;
                TransactionVO vo = new TransactionVO();
                vo.Id = (Guid)prop[count++];
                vo.Code = Convert.ToString(prop[count++]);
                vo.Number = Convert.ToInt32(prop[count++]);
                vo.ItemDate = Convert.ToDateTime(prop[count++]);
                vo.ItemKindType = Data.DAO.Commons.DataHelper.GetDescriptionResource((MaintenanceJobVO.Statuses)prop[count++]);
                vo.Note = Convert.ToString(prop[count++]);
                // There is no null test here, so UserEdited is always created, and
                // Convert.ToString turns a null name into an empty string.
                vo.UserEdited = new Data.UserVO();
                vo.UserEdited.LocalName = Convert.ToString(prop[count++]);
                vo.UserEdited.EnglishName = Convert.ToString(prop[count++]);
                vo.DeletedReason = Convert.ToString(prop[count++]);
                vo.ItemType = TransactionVO.ItemTypes.Job;
                // ItemKind is a fixed label: the right-to-left text when AppBaseEntity.RightToLeft
                // is set, otherwise the English one.
                vo.ItemKind = Data.AppBaseEntity.RightToLeft ? "مهام  الصيانة" : "Maintenance Job";
                vo.PropertyId = (Guid)prop[count++];


                transactionVOs.Add(vo);
            }
            // Items are grouped by ItemType in enum order, then by ItemKind text, then by ItemDate
            // ascending. For example, two deleted invoices of the same kind come out oldest first.
            transactionVOs = transactionVOs.OrderBy(x => x.ItemType).ThenBy(x => x.ItemKind).ThenBy(x => x.ItemDate).ToList();

            return transactionVOs;
        }
    }



}
