/*
 * Lines up form-layout controls and deletes form controls. AlignLeft and AlignVerticalSpace cut
 * the X range into bands from the smallest X upward, with band width scaled from that X. Each band
 * goes to a private helper that edits the shared ControlDetailsVO objects in place. MakeSameWidth
 * gives every control the smallest width. Delete detaches the control from its order, invoice or
 * voucher property record before deleting the control itself.
 */
using Business.Tools;
using Data.DAO.Accounts;
using Data.DAO.Commons;
using Data.DAO.Store;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Reports;
using Data.VO.Store;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Business.Commons
{
    public class ControlBE
    {
        /// <summary>
        /// AlignLeft
        /// </summary>
        /// <param name="controlDetails"></param>
        public void AlignLeft(IList<ControlDetailsVO> controlDetails)
        {
            // Empty input makes Min throw. Example: X values 100 and 300 give rangeX = 65 (100 ×
            // 0.65435 rounded), so bands start at 100, 165, 230 and 295; the last band reaches 360
            // and so covers 300. Max(1, …) keeps the step positive when the smallest X is zero or
            // below, so the loop ends.
            int minX = controlDetails.Select(o => (o.LocationX)).Min();
            int rangeX = Math.Max(1, Convert.ToInt32(minX * 0.65435));
            int maxX = controlDetails.Select(o => (o.LocationX)).Max();
            while (minX < maxX)
            {
                reArrange_AlignLeft(ref controlDetails, minX, rangeX);
                minX = minX + rangeX;
            }
        }

        private void reArrange_AlignLeft(ref IList<ControlDetailsVO> controlDetailsParameter, int minX, int rangeX)
        {
            // Only visible controls inside the band are taken. The filtered list holds the same
            // objects, so setting LocationX changes the caller's items. A lone control stays where
            // it is, and a control moved to the band start lies below later bands, so it is not
            // moved again.
            IList<ControlDetailsVO> controlDetails = controlDetailsParameter.Where(o => o.IsShow == true && o.LocationX >= minX && o.LocationX <= rangeX + minX).ToList();
            if (controlDetails.Count == 1)
            {
                return;
            }
            if (controlDetails.Count > 0)
            {
                controlDetails = controlDetails.OrderBy(o => o.LocationX).ToList();
            }
            foreach (ControlDetailsVO controlDetail in controlDetails)
            {
                controlDetail.LocationX = minX;
            }
        }
        /// <summary>
        /// Delete
        /// </summary>
        /// <param name="controlForm"></param>
        /// <returns>message</returns>
        public async Task<string> Delete(ControlVO controlForm)
        {
            // Guid.Parse throws FormatException for a PropertyId that is not a GUID, before
            // anything is saved. Kinds other than these three skip the property update and go
            // straight to the control delete.
            if (controlForm.PropertyKind == ControlVO.PropertyKinds.OrderProperty)
            {
                OrderPropertiesDAO dao = new OrderPropertiesDAO();
                OrderPropertiesVO orderProperties = await dao.GetById(Guid.Parse(controlForm.PropertyId));
                orderProperties.FormControl = null;
                orderProperties.HeaderWidth = 0;
                await dao.MergeAsync(orderProperties);
            }
            else if (controlForm.PropertyKind == ControlVO.PropertyKinds.InvoiceProperty)
            {
                InvoicePropertiesDAO dao = new InvoicePropertiesDAO();
                InvoicePropertiesVO InvoiceProperty = await new InvoicePropertiesDAO().GetBy(Guid.Parse(controlForm.PropertyId));
                InvoiceProperty.FormControl = null;
                InvoiceProperty.HeaderWidth = 0;
                await dao.MergeAsync(InvoiceProperty);
            }
            else if (controlForm.PropertyKind == ControlVO.PropertyKinds.VoucherProperty)
            {
                VoucherPropertiesDAO voucherPropertyDAO = new VoucherPropertiesDAO();
                VoucherPropertiesVO voucherProperty = await voucherPropertyDAO.GetBy(Guid.Parse(controlForm.PropertyId));
                voucherProperty.FormControl = null;
                voucherProperty.HeaderWidth = 0;
                await voucherPropertyDAO.MergeAsync(voucherProperty); 
            }
            // Runs for every kind, after any property record has been saved; its message is what
            // the caller receives.
            ControlDAO dao1 = new ControlDAO();
            return await dao1.DeleteAsync(controlForm);
        }
        /// <summary>
        /// AlignVerticalSpace
        /// </summary>
        /// <param name="controlDetails"></param>
        public void AlignVerticalSpace(IList<ControlDetailsVO> controlDetails)
        {
            // Same banding as AlignLeft with a wider factor: a smallest X of 100 gives rangeX =
            // 197. Only Y changes here, so a control lying exactly on a band boundary is restacked
            // in both bands.
            int minX = controlDetails.Select(o => (o.LocationX)).Min();
            int rangeX = Math.Max(1, Convert.ToInt32(minX * 1.965435));
            int maxX = controlDetails.Select(o => (o.LocationX)).Max();
            while (minX < maxX)
            {
                reArrange_AlignVerticalSpace(ref controlDetails, minX, rangeX);
                minX = minX + rangeX;
            }
        }


        private void reArrange_AlignVerticalSpace(ref IList<ControlDetailsVO> controlDetailsParameter, int minX, int rangeX)
        {
            // The band bounds are inclusive, as in AlignLeft, so a control exactly at the band
            // start is moved.
            IList<ControlDetailsVO> controlDetails = controlDetailsParameter.Where(o => o.IsShow == true && o.LocationX >= minX && o.LocationX <= rangeX + minX).ToList();
            // Controls are sorted by Y and restacked 22 apart from the band's smallest Y, so Y
            // values 40, 90, 70 become 40, 62, 84. If that smallest Y is zero or negative, no
            // control in the band moves.
            int y = 0;
            if (controlDetails.Count > 0)
            {
                y = controlDetails.Select(o => (o.LocationY)).Min();
                controlDetails = controlDetails.OrderBy(o => o.LocationY).ToList();
            }
            foreach (ControlDetailsVO controlDetail in controlDetails)
            {
                if (y > 0)
                {
                    controlDetail.LocationY = y;
                    y += 22;
                }
            }
        }
        /// <summary>
        /// MakeSameWidth
        /// </summary>
        /// <param name="controlDetails"></param>
        public void MakeSameWidth(IList<ControlDetailsVO> controlDetails)
        {
            // Hidden controls are resized too, and an empty list makes Min throw.
            int width = controlDetails.Select(o => (o.Width)).Min();
            foreach (ControlDetailsVO controlDetail in controlDetails)
            {
                controlDetail.Width = width;
            }
        }
    }
}
