/*
 * Business rules for cost centre records, sitting between callers and CostCenterDAO. Persist
 * always runs validation before merging. Validation rejects a record that is its own parent, has
 * an empty local name, or has a name the DAO already reports. It also rewrites a clashing code
 * until the DAO no longer finds it, and derives TreeLevel from the parent. New records get their
 * Number and Code from getLastNumber, which looks at the root for a kind or under a given parent.
 * Spreadsheet import reads a DataTable in two passes: the first only builds and validates every
 * row, the second numbers and persists each one.
 */
using Data.DAO;
using Data.DAO.Accounts;
using Data.VO.Accounts;
using DocumentFormat.OpenXml.Spreadsheet;
using KellermanSoftware.CompareNetObjects;
using NHibernate;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Transactions;
using Data.CommonMethods;
using Business.Tools;
using Data;

namespace Business.Accounts
{
    public class CostCenterBE
    {
        /// <summary>
        /// Shared by validation, getLastNumber, Persist and the import. Delete, GetNew,
        /// GetCostCenterNameBy and GetCostCenterListBy create their own CostCenterDAO instead.
        /// </summary>
        private CostCenterDAO _dao = new CostCenterDAO();

        /// <summary>
        /// validation changes the record it is given (Code, Parent, TreeLevel), so it must finish
        /// before MergeAsync sees the object. Any BEException it throws stops the merge.
        /// </summary>
        public async Task<string> Persist(CostCenterVO costCenter)
        {
            await validation(costCenter);
            return await _dao.MergeAsync(costCenter);
        }
        /// <summary>
        /// Public and mutating: besides throwing on bad input it may rewrite Code, replace Parent
        /// with its Unproxy result, and set TreeLevel. Calling it twice on one object, as
        /// ImportFromExcel and Persist together do, runs the DAO checks again on the already
        /// adjusted values.
        /// </summary>
        public async Task validation(CostCenterVO costCenter)
        {
            // A record whose Id equals its parent's Id would be its own ancestor. The error is
            // reported as NoDuplicate, carrying the code.
            if (costCenter.Parent != null && costCenter.Id == costCenter.Parent.Id)
            {
                throw new BEException(costCenter.Code.ToString(), BEException.MessageNumber.NoDuplicate);
            }

            // A code clash is not an error here: the code is passed through StringLib.GetLastDigit
            // repeatedly. The loop ends only once IsExistCode returns false, so the saved code can
            // differ from the one the caller supplied.
            if (await _dao.IsExistCode(costCenter))
            {
                while (await _dao.IsExistCode(costCenter))
                {
                    costCenter.Code = StringLib.GetLastDigit(costCenter.Code);
                }
            }
            // Only LocalName is required. The error names the field "Name", and a record with just
            // an EnglishName is refused.
            if (string.IsNullOrEmpty(costCenter.LocalName))
            {
                throw new BEException("Name", BEException.MessageNumber.FieldIsNull);
            }
            // Although the check is by the DAO's name test, the exception carries costCenter.Name
            // rather than LocalName.
            if (await _dao.IsExistName(costCenter))
            {
                throw new BEException(costCenter.Name, BEException.MessageNumber.NoDuplicate);
            }
            // A null parent leaves TreeLevel as the caller set it. Otherwise the level is one
            // below the parent's, e.g. a parent at level 2 gives 3.
            if (costCenter.Parent != null)
            {
                costCenter.Parent = costCenter.Parent.Unproxy();
                costCenter.TreeLevel = costCenter.Parent.TreeLevel + 1;
            }
        }
        /// <summary>
        /// Refuses the delete with CanNOTDeleteHaveDependencies when CheckChildren reports
        /// dependants. Otherwise the DeleteAsync result is returned as is.
        /// </summary>
        public async Task<string> Delete(CostCenterVO costCenter)
        {
            CostCenterDAO taxCodeDAO = new CostCenterDAO();
            if (await taxCodeDAO.CheckChildren(costCenter))
            {
                throw new BEException(costCenter.Code, BEException.MessageNumber.CanNOTDeleteHaveDependencies);
            }
            return await taxCodeDAO.DeleteAsync(costCenter);
        }
        /// <summary>
        /// Returns an unsaved record only. Parent and ObjectKind are assigned after getLastNumber,
        /// so its IsExistCode checks run on an object whose Parent is still null and whose
        /// ObjectKind is the enum default.
        /// </summary>
        public async Task<CostCenterVO> GetNew(CostCenterVO parent, CostCenterVO.ObjectKinds objectKind)
        {
            CostCenterDAO costCenterDAO = new CostCenterDAO();
            CostCenterVO cost = new CostCenterVO();
            await getLastNumber(cost, parent, objectKind);

            // getLastNumber strips any leading "emp", and its uniqueness check ran on the bare
            // code. The prefix is added back afterwards, e.g. "15" becomes "emp15".
            if (objectKind == CostCenterVO.ObjectKinds.Employee)
            {
                cost.Code = cost.Code.Insert(0, "emp");
            }
            cost.Parent = parent;
            cost.ObjectKind = objectKind;

            return cost;
        }
        /// <summary>
        /// Fills cost.Number and cost.Code in place. The root branch and the parent branch read
        /// different DAO queries. Afterwards the code is defaulted from the number, stripped of
        /// "emp" prefixes, and advanced until IsExistCode is false.
        /// </summary>
        private async Task getLastNumber(CostCenterVO cost, CostCenterVO parent, CostCenterVO.ObjectKinds objectKind)
        {
            if (parent == null)
            {
                if (objectKind == CostCenterVO.ObjectKinds.CostCenter)
                {
                    cost.Number = await _dao.GetLastNumber(CostCenterVO.ObjectKinds.CostCenter);
                    cost.Code = await _dao.GetLastCodeBy(objectKind);
                    cost.Code = StringLib.GetLastDigit(cost.Code);
                }
                else if (objectKind == CostCenterVO.ObjectKinds.Employee)
                {
                    // Root employees get no code here, so the code later falls back to this
                    // number. The DAO value is offset by 1230, e.g. a returned 5 gives Number
                    // 1235. Kinds other than CostCenter and Employee at the root set neither
                    // field, leaving Number at its default.
                    cost.Number = Convert.ToInt32(1230 + await _dao.getNumberParentRoot(objectKind));
                }

            }
            else if (parent != null)
            {
                parent = parent.Unproxy();
                // The first two elements are read as the last number and the last code under this
                // parent.
                object[] kk = await _dao.GetLastCostCenterNumberBy(parent);

                // With no prior child the pair becomes {0, ""}, so the first child gets Number 1.
                // Its code then comes from GetLastDigit("") or, if that is empty, "1".
                if (kk == null || kk.Length == 0)
                {
                    kk = new object[] { 0, "" };
                }

                int p = Convert.ToInt32(kk[0]) + 1;
                // p is 0 only when the stored last number is -1. In that case the child reuses the
                // parent's Number instead of 0.
                if (p == 0)
                {
                    cost.Number = parent.Number;
                }
                else
                {
                    cost.Number = p;
                }
                // Convert.ToString turns a null element into an empty string, which the check
                // below then replaces with the number.
                cost.Code = Convert.ToString(kk[1]);
                cost.Code = StringLib.GetLastDigit(cost.Code);
            }
            if (string.IsNullOrEmpty(cost.Code))
            {
                cost.Code = cost.Number.ToString();
            }
            // Strips every leading "emp", e.g. "empemp12" becomes "12", so employee codes are
            // compared and advanced on their bare digits.
            while (cost.Code.StartsWith("emp"))
            {
                cost.Code = cost.Code.Substring(3);
            }
            while (await _dao.IsExistCode(cost))
            {
                cost.Code = StringLib.GetLastDigit(cost.Code);
            }
        }
        /// <summary>
        /// Pass one builds and validates every row without saving, so a bad row stops the import
        /// before anything is persisted. Pass two rebuilds each row, numbers it and persists it.
        /// costCenterParent must be non-null whenever a row has no Parent value.
        /// </summary>
        public async Task<string> ImportFromExcel(CostCenterVO costCenterParent, DataTable dataTable)
        {
            if (dataTable == null)
            {
                // Thrown as a plain Exception, not a BEException.
                throw new Exception("you didn't choose a file");
            }
            HashSet<string> importedNames = new HashSet<string>();
            foreach (DataRow dr in dataTable.Rows)
            {
                CostCenterVO costCenter = new CostCenterVO();

                // A Parent value is looked up as a CostCenter-kind code and accepted only if that
                // node's Type is Main. An unknown code or a non-Main node leaves Parent null
                // without any error.
                if (dr.Table.Columns.Contains("Parent") && !string.IsNullOrEmpty(dr["Parent"].ToString()))
                {
                    string parentCode = Convert.ToString(dr["Parent"]);
                    CostCenterVO parent = await _dao.GetCostCenterByCode(parentCode, CostCenterVO.ObjectKinds.CostCenter);
                    if (parent != null && parent.Type == CostCenterVO.NodeTypes.Main)
                    {
                        costCenter.Parent = parent;
                    }
                }
                else
                {
                    // Rows without a Parent column take costCenterParent's own Parent, not
                    // costCenterParent itself.
                    costCenter.Parent = costCenterParent.Parent;
                }

                costCenter.ObjectKind = CostCenterVO.ObjectKinds.CostCenter;
                if (dr.Table.Columns.Contains("Code") && !string.IsNullOrEmpty(dr["Code"].ToString()))
                {
                    costCenter.Code = Convert.ToString(dr["Code"]);
                }
                else
                {
                    // In this pass Number is still the value of a new CostCenterVO, because
                    // getLastNumber only runs in the second pass.
                    costCenter.Code = costCenter.Number.ToString();
                }

                // LocalName, EnglishName and Type are read without a Contains check. A missing
                // column throws from the DataRow indexer, and a Type text that is not a NodeTypes
                // name throws from Enum.Parse.
                costCenter.LocalName = Convert.ToString(dr["LocalName"]);
                costCenter.EnglishName = Convert.ToString(dr["EnglishName"]);
                costCenter.Type = (CostCenterVO.NodeTypes)Enum.Parse(typeof(CostCenterVO.NodeTypes), Convert.ToString(dr["Type"]));

                if (dr.Table.Columns.Contains("StartDate") && !string.IsNullOrEmpty(dr["StartDate"].ToString()))
                {
                    costCenter.StartDate = Convert.ToDateTime(dr["StartDate"]);
                }
                if (dr.Table.Columns.Contains("EndDate") && !string.IsNullOrEmpty(dr["EndDate"].ToString()))
                {
                    costCenter.EndDate = Convert.ToDateTime(dr["EndDate"]);
                }
                if (dr.Table.Columns.Contains("manager") && !string.IsNullOrEmpty(dr["manager"].ToString()))
                {
                    costCenter.Manager = Convert.ToString(dr["manager"]);
                }

                if (dr.Table.Columns.Contains("Note") && !string.IsNullOrEmpty(dr["Note"].ToString()))
                {
                    costCenter.Note = Convert.ToString(dr["Note"]);
                }
                if (dr.Table.Columns.Contains("Approximate cost") && !string.IsNullOrEmpty(dr["Approximate cost"].ToString()))
                {
                    costCenter.ApproximateCost = Convert.ToDecimal(dr["Approximate cost"]);
                }

                if (dr.Table.Columns.Contains("site supervisor") && !string.IsNullOrEmpty(dr["site supervisor"].ToString()))
                {
                    costCenter.SiteSupervisor = Convert.ToString(dr["site supervisor"]);
                }
                if (dr.Table.Columns.Contains("City") && !string.IsNullOrEmpty(dr["City"].ToString()))
                {
                    costCenter.City = Convert.ToString(dr["City"]);
                }
                if (dr.Table.Columns.Contains("Zone") && !string.IsNullOrEmpty(dr["Zone"].ToString()))
                {
                    costCenter.Zone = Convert.ToString(dr["Zone"]);
                }
                if (dr.Table.Columns.Contains("Size") && !string.IsNullOrEmpty(dr["Size"].ToString()))
                {
                    costCenter.Size = Convert.ToString(dr["Size"]);
                }
                if (dr.Table.Columns.Contains("Reference") && !string.IsNullOrEmpty(dr["Reference"].ToString()))
                {
                    costCenter.Reference = Convert.ToString(dr["Reference"]);
                }
                if (dr.Table.Columns.Contains("District") && !string.IsNullOrEmpty(dr["District"].ToString()))
                {
                    costCenter.District = Convert.ToString(dr["District"]);
                }
                if (dr.Table.Columns.Contains("plot") && !string.IsNullOrEmpty(dr["plot"].ToString()))
                {
                    costCenter.Plot = Convert.ToString(dr["plot"]);
                }
                if (dr.Table.Columns.Contains("Additional Amount") && !string.IsNullOrEmpty(dr["Additional Amount"].ToString()))
                {
                    costCenter.AdditionalAmount = Convert.ToDecimal(dr["Additional Amount"]);
                }
                if (dr.Table.Columns.Contains("Actual Delivery Date") && !string.IsNullOrEmpty(dr["Actual Delivery Date"].ToString()))
                {
                    costCenter.ActualDeliveryDate = Convert.ToDateTime(dr["Actual Delivery Date"]);
                }

                // Checks against data already stored but not against earlier rows of the same
                // file. The HashSet below covers that, using the default case-sensitive
                // comparison, so "Site A" and "site a" both pass.
                await validation(costCenter);
                if (!importedNames.Add(costCenter.LocalName))
                {
                    throw new BEException(costCenter.Name, BEException.MessageNumber.NoDuplicate);
                }
            }

            foreach (DataRow dr in dataTable.Rows)
            {
                CostCenterVO costCenter = new CostCenterVO();

                if (dr.Table.Columns.Contains("Parent") && !string.IsNullOrEmpty(dr["Parent"].ToString()))
                {
                    string parentCode = Convert.ToString(dr["Parent"]);
                    CostCenterVO parent = await _dao.GetCostCenterByCode(parentCode, CostCenterVO.ObjectKinds.CostCenter);
                    if (parent != null && parent.Type == CostCenterVO.NodeTypes.Main)
                    {
                        costCenter.Parent = parent;
                    }
                }
                else
                {
                    costCenter.Parent = costCenterParent.Parent;
                }

                costCenter.ObjectKind = CostCenterVO.ObjectKinds.CostCenter;
                // Each row is numbered only after the previous row's Persist has finished, so the
                // DAO lookups here run after that save.
                await getLastNumber(costCenter, costCenter.Parent, CostCenterVO.ObjectKinds.CostCenter);
                int number = costCenter.Number;
                // The code generated by getLastNumber is overwritten either by the Code column or
                // by Number.ToString(). Persist's validation then advances it if it clashes.
                if (dr.Table.Columns.Contains("Code") && !string.IsNullOrEmpty(dr["Code"].ToString()))
                {
                    costCenter.Code = Convert.ToString(dr["Code"]);
                }
                else
                {
                    costCenter.Code = costCenter.Number.ToString();
                }
                costCenter.LocalName = Convert.ToString(dr["LocalName"]);
                costCenter.EnglishName = Convert.ToString(dr["EnglishName"]);
                costCenter.Type = (CostCenterVO.NodeTypes)Enum.Parse(typeof(CostCenterVO.NodeTypes), Convert.ToString(dr["Type"]));
                if (dr.Table.Columns.Contains("StartDate") && !string.IsNullOrEmpty(dr["StartDate"].ToString()))
                {
                    costCenter.StartDate = Convert.ToDateTime(dr["StartDate"]);
                }
                if (dr.Table.Columns.Contains("EndDate") && !string.IsNullOrEmpty(dr["EndDate"].ToString()))
                {
                    costCenter.EndDate = Convert.ToDateTime(dr["EndDate"]);
                }
                if (dr.Table.Columns.Contains("manager") && !string.IsNullOrEmpty(dr["manager"].ToString()))
                {
                    costCenter.Manager = Convert.ToString(dr["manager"]);
                }
                if (dr.Table.Columns.Contains("Note") && !string.IsNullOrEmpty(dr["Note"].ToString()))
                {
                    costCenter.Note = Convert.ToString(dr["Note"]);
                }
                if (dr.Table.Columns.Contains("Approximate cost") && !string.IsNullOrEmpty(dr["Approximate cost"].ToString()))
                {
                    costCenter.ApproximateCost = Convert.ToDecimal(dr["Approximate cost"]);
                }
                if (dr.Table.Columns.Contains("site supervisor") && !string.IsNullOrEmpty(dr["site supervisor"].ToString()))
                {
                    costCenter.SiteSupervisor = Convert.ToString(dr["site supervisor"]);
                }
                if (dr.Table.Columns.Contains("City") && !string.IsNullOrEmpty(dr["City"].ToString()))
                {
                    costCenter.City = Convert.ToString(dr["City"]);
                }
                if (dr.Table.Columns.Contains("Zone") && !string.IsNullOrEmpty(dr["Zone"].ToString()))
                {
                    costCenter.Zone = Convert.ToString(dr["Zone"]);
                }
                if (dr.Table.Columns.Contains("Size") && !string.IsNullOrEmpty(dr["Size"].ToString()))
                {
                    costCenter.Size = Convert.ToString(dr["Size"]);
                }
                if (dr.Table.Columns.Contains("Reference") && !string.IsNullOrEmpty(dr["Reference"].ToString()))
                {
                    costCenter.Reference = Convert.ToString(dr["Reference"]);
                }
                if (dr.Table.Columns.Contains("District") && !string.IsNullOrEmpty(dr["District"].ToString()))
                {
                    costCenter.District = Convert.ToString(dr["District"]);
                }
                if (dr.Table.Columns.Contains("plot") && !string.IsNullOrEmpty(dr["plot"].ToString()))
                {
                    costCenter.Plot = Convert.ToString(dr["plot"]);
                }
                if (dr.Table.Columns.Contains("Additional Amount") && !string.IsNullOrEmpty(dr["Additional Amount"].ToString()))
                {
                    costCenter.AdditionalAmount = Convert.ToDecimal(dr["Additional Amount"]);
                }
                if (dr.Table.Columns.Contains("Actual Delivery Date") && !string.IsNullOrEmpty(dr["Actual Delivery Date"].ToString()))
                {
                    costCenter.ActualDeliveryDate = Convert.ToDateTime(dr["Actual Delivery Date"]);
                }
                // Runs validation again on the rebuilt row. A failure here stops the loop after
                // earlier rows have already gone through Persist.
                await Persist(costCenter);
            }
          
            // Counts every row in the table, which equals the number persisted only when the loop
            // completes.
            return $"{dataTable.Rows.Count} have been imported";

        }
        /// <summary>
        /// The projection depends on the DAO's column order: Id, Number, Code, LocalName,
        /// EnglishName. The direct casts throw if a column's type differs, e.g. a null Number.
        /// </summary>
        public async Task<IList<CostCenterVO>> GetCostCenterForOrderHeader(CostCenterVO.ObjectKinds objectKind, IList<Guid> costCenterIdList = null)
        {
            IList list = await _dao.GetCostCenters(objectKind, costCenterIdList);
            IList<CostCenterVO> costCenters = new List<CostCenterVO>();
            foreach (object[] row in list)
            {
                CostCenterVO costCenter = new CostCenterVO();
                costCenter.Id = (Guid)row[0];
                costCenter.Number = (int)row[1];
                costCenter.Code = (string)row[2];
                costCenter.LocalName = (string)row[3];
                costCenter.EnglishName = (string)row[4];
                costCenters.Add(costCenter);
            }
            return costCenters;
        }
        public async Task<string> GetCostCenterNameBy(Guid costCenterId)
        {
            CostCenterDAO costCenterDAO = new CostCenterDAO();
            return await costCenterDAO.GetCostCenterNameBy(costCenterId);

        }
        /// <summary>
        /// A null or empty list returns an empty result without a query. Each row is read by
        /// position as Id then Code.
        /// </summary>
        public async Task<IList<CostCenterVO>> GetCostCenterListBy(IList<string> costCenterCodeList)
        {
            if (costCenterCodeList == null || costCenterCodeList.Count == 0)
            {
                return new List<CostCenterVO>();
            }
            CostCenterDAO costCenterDAO = new CostCenterDAO();
            IList list = await costCenterDAO.GetCostCenterListBy(costCenterCodeList);
            IList<CostCenterVO> costCenters = new List<CostCenterVO>();
            int index = 0;
            foreach (object[] row in list)
            {
                // Reset per row so each row is read from position 0.
                index = 0;
                CostCenterVO costCenter = new CostCenterVO();
                costCenter.Id = (Guid)row[index++];
                costCenter.Code = Convert.ToString(row[index++]);
                costCenters.Add(costCenter);
            }

            return costCenters;
        }

        /// <summary>Cost centres of every kind whose code or name contains the text, less the excluded ids.</summary>
        public async Task<IList<CostCenterVO>> GetCostCenterBy(string searchText, IList<Guid> excludedIds)
            => await Data.IndexedObjects.IndexedObjectServices<CostCenterVO>.GetBy(searchText, excludedIds);
    }
}
