/*
 * Creates, loads, lists, validates, saves and deletes school enrollments. New enrollments get the
 * next free code and number from QueryExtension helpers, and listing turns flat query rows into
 * enrollments with partly filled student, guardian and bus objects. Persist validates first, then
 * saves a non-empty invoice as a locked sale billed to the student, links the guardian to the
 * student's representatives, and merges the enrollment. Delete reloads the enrollment by id before
 * deleting it.
 */
using Business.Accounts;
using Business.Store;
using Data;
using Data.DAO.Accounts.Representative;
using Data.DAO.Commons;
using Data.DAO.School;
using Data.VO.Accounts;
using Data.VO.Accounts.Representative;
using Data.VO.Commons;
using Data.VO.School;
using Data.VO.Store;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Business.School
{
    public class EnrollmentManagementBE
    {

        private EnrollmentManagementDAO _dao = new EnrollmentManagementDAO();

        public async Task<EnrollmentManagementVO> GetNew()
        {
            EnrollmentManagementVO enrollment = new EnrollmentManagementVO();
            await getLastCodeNumber(enrollment);
            return enrollment;
        }

        /// <summary>
        /// Code and number are read separately. The code is advanced once with GetLastDigitAsync,
        /// then advanced again for as long as another record already holds it, so the result is a
        /// code not in use at the time of the check.
        /// </summary>
        private async Task getLastCodeNumber(EnrollmentManagementVO enrollment)
        {
            enrollment.Code = await QueryExtension.GetLastCode(_dao, enrollment.GetType(), "", "", "", "Code");
            enrollment.Number = await QueryExtension.GetLastNumber(_dao, enrollment.GetType(), "", "");
            enrollment.Code = await Tools.StringLib.GetLastDigitAsync(enrollment.Code);

            while (await QueryExtension.IsCodeExist(_dao, enrollment.GetType(), enrollment.Id, enrollment.Code, "Code", ""))
                enrollment.Code = await Tools.StringLib.GetLastDigitAsync(enrollment.Code);
        }

        public async Task<EnrollmentManagementVO> getBy(Guid enrollmentId)
        {
            return await _dao.getBy(enrollmentId);
        }

        public async Task<IList<EnrollmentManagementVO>> GetEnrollmentBy(string code, DateTime from, DateTime to)
        {
            // The query runs on a fresh instance with its own DAO, not through this instance's
            // _dao.
            EnrollmentManagementBE enrollmentBE = new EnrollmentManagementBE();
            return await enrollmentBE.GetEnrollmentsBy(code, from, to);
        }

        /// <summary>
        /// Each row is an object array whose columns must come in exactly this order: id, code,
        /// number, student number, bus subscription, then code, local name and English name for
        /// student, guardian and bus. The id and the bus subscription are cast directly, so those
        /// columns must already have those types.
        /// </summary>
        private async Task<IList<EnrollmentManagementVO>> GetEnrollmentsBy(string code, DateTime from, DateTime to)
        {
            IList<EnrollmentManagementVO> enrollments = new List<EnrollmentManagementVO>();
            IList lstClassRoom = await _dao.GetEnrollmentsBy(code, from, to);
            int i = 0;
            foreach (object[] objects in lstClassRoom)
            {
                i = 0;
                EnrollmentManagementVO enrollment = new EnrollmentManagementVO();
                enrollment.Id = (Guid)objects[i++];
                enrollment.Code = Convert.ToString(objects[i++]);
                enrollment.Number = Convert.ToInt32(objects[i++]);
                enrollment.StudentNumber = Convert.ToInt32(objects[i++]);
                enrollment.BusSubscription = (EnrollmentManagementVO.BusSubscriptions)objects[i++];
                enrollment.Student = new CustomerSupplierVO();
                enrollment.Student.Code = Convert.ToString(objects[i++]);
                enrollment.Student.LocalName = Convert.ToString(objects[i++]);
                enrollment.Student.EnglishName = Convert.ToString(objects[i++]);
                enrollment.Guardian = new RepresentativeVO();
                enrollment.Guardian.Code = Convert.ToString(objects[i++]);
                enrollment.Guardian.LocalName = Convert.ToString(objects[i++]);
                enrollment.Guardian.EnglishName = Convert.ToString(objects[i++]);
                enrollment.Bus = new BusVO();
                enrollment.Bus.Code = Convert.ToString(objects[i++]);
                enrollment.Bus.LocalName = Convert.ToString(objects[i++]);
                enrollment.Bus.EnglishName = Convert.ToString(objects[i++]);

                enrollments.Add(enrollment);
            }
            return enrollments;
        }



        public async Task<string> Delete(EnrollmentManagementVO enrollment)
        {
            // A null argument returns a message instead of throwing.
            if (enrollment == null)
            {
                return "No enrollment was found";
            }

            // Reloaded by id so the DAO deletes the stored entity rather than the caller's copy.
            enrollment = await _dao.getBy(enrollment.Id);

            var x = enrollment.Invoice;

            return await _dao.DeleteAsync(enrollment);
        }


        public async Task<string> Persist(Data.VO.School.EnrollmentManagementVO enrollment)
        {
            await validate(enrollment);

            // Only an invoice with at least one line is saved here: it is locked, made a sale,
            // billed to the student with the student's account as debit, given the guardian as
            // representative, and persisted before the enrollment is merged. Because validate has
            // already dropped lines without an item, an invoice holding only empty rows counts as
            // empty.
            if (enrollment.Invoice != null && enrollment.Invoice.InvoiceItems.Count > 0)
            {
                enrollment.Invoice.IsLocked = true;
                enrollment.Invoice.Kind = InvoiceVO.Kinds.Sale;
                enrollment.Invoice.CustomerSupplier = enrollment.Student;
                enrollment.Invoice.AccountDebit = await new CustomerSupplierBE().GetCustomerSupplierAccoun(enrollment.Student);
                enrollment.Invoice.Representative = enrollment.Guardian;
                await new InvoiceBE().Persist(enrollment.Invoice, false);
            }
            else
            {
                // An unsaved invoice with no lines is detached so the merge does not carry an
                // empty invoice; an invoice that already has an id is kept.
                if (enrollment.Invoice != null && enrollment.Invoice.Id == Guid.Empty && enrollment.Invoice.InvoiceItems.Count == 0)
                    enrollment.Invoice = null;
            }

            // Runs after validate, so Student is known to be non-null here.
            await bindRepresentative_With_Customer(enrollment);

            return await _dao.MergeAsync(enrollment);
        }


        /// <summary>
        /// Adds a student–guardian link unless one with the guardian's id already exists; nothing
        /// happens if either side is missing. The link is only appended to the student's list; no
        /// separate save is made here.
        /// </summary>
        private async Task bindRepresentative_With_Customer(EnrollmentManagementVO enrollment)
        {
            if (enrollment.Student != null && enrollment.Guardian != null)
            {
                Guid guardianId = enrollment.Guardian.Id;

                // The list is loaded from storage only when it is null, so links already in memory
                // are kept.
                if (enrollment.Student.Representatives == null)
                    enrollment.Student.Representatives = await new RepresentativeDAO().getCustSuppRepresentative(enrollment.Student);

                // An empty list also makes Any return false; in both cases a new link is appended.
                if (enrollment.Student.Representatives.Count == 0
                    || !enrollment.Student.Representatives.Any(o => o.Representative.Id == guardianId))
                {
                    CustomerSupplierRepresentativeVO rep = new CustomerSupplierRepresentativeVO();
                    rep.Representative = enrollment.Guardian;
                    rep.CustomerSupplier = enrollment.Student;
                    enrollment.Student.Representatives.Add(rep);
                }
            }

        }

        /// <summary>
        /// Throws BEException at the first failing rule, checked in the order student, code,
        /// number, bus. It also changes the enrollment: invoice lines without an item are removed,
        /// and conditions get 1-based sequence numbers and a reference back to the enrollment.
        /// </summary>
        private async Task validate(EnrollmentManagementVO enrollment)
        {
            if (enrollment.Student == null)
                throw new BEException("Please select a Student", BEException.MessageNumber.FieldIsNull);
            // Each uniqueness check passes the value of the field it compares against.
            if (await QueryExtension.IsCodeExist(_dao, enrollment.GetType(), enrollment.Id, enrollment.Code, "Code", ""))
                throw new BEException(enrollment.Code, BEException.MessageNumber.CodeExist);
            if (await QueryExtension.IsCodeExist(_dao, enrollment.GetType(), enrollment.Id, enrollment.Number.ToString(), "Number", ""))
                throw new BEException(enrollment.Number.ToString(), BEException.MessageNumber.NumerExist);
            // Any subscription other than No requires a bus.
            if (enrollment.BusSubscription != EnrollmentManagementVO.BusSubscriptions.No && enrollment.Bus == null)
                throw new BEException("Please select a Bus", BEException.MessageNumber.FieldIsNull);
            if (enrollment.Invoice != null && enrollment.Invoice.InvoiceItems.Count > 0)
                enrollment.Invoice.InvoiceItems = enrollment.Invoice.InvoiceItems.Where(o => o.Item != null).ToList();
            if (enrollment.Conditions != null && enrollment.Conditions.Count > 0)
            {
                // E.g. three conditions get sequences 1, 2 and 3 in list order, replacing any
                // earlier values.
                int i = 1;
                foreach (ConditionVO ItemInquirie in enrollment.Conditions)
                {
                    ItemInquirie.ItemSequence = i++;
                    ItemInquirie.EnrollmentManagement = enrollment;
                }
            }
        }


    }
}
