/*
 * Lists voucher cheques behind a View check on "frmChequesIndex", reads the request's date range
 * and filters, and maps the DAO result to paged DTOs.
 */
using AutoMapper;
using Data.CommonMethods;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DTO.Models;
using DTO.Models.Accounts;
using Data.DAO.Accounts;
using Data.VO.Accounts;
using DTO.Common.Permission;
using static DTO.Common.Permission.PermissionManager;
namespace DTO.Management.Accounts.Cheques;

public class ChequeManager:ManagerBase
{

    #region Cheque List
    [PermissionHandler("frmChequesIndex", ActionType.View)]
    public async Task<PagedResultDTO> GetChequeList(VoucherChequeSearch req)
    {
        var fd = req.FromDate.ValidatePast();
        var td = req.ToDate.ValidateFuture();
        var voucherKind = (VoucherVO.VoucherKinds?)req.VoucherKind;
        // Passes 0 and int.MaxValue, so this call does not cap the rows; req goes to
        // MapPagedResult along with the list.
        var list = await new VoucherChequeDAO().GetCheques(fd, td, voucherKind, null, 0, int.MaxValue, null, "", "", req.ChequeStatus, req.Text, req.DateSearch, null, null, null);
        return AutoMapperExtension.MapPagedResult<VoucherChequeDTO, VoucherChequeVO>(mapper, list, req);
    }


    #endregion

}
