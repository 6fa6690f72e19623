/*
 * Business logic for bus records. GetNew builds a BusVO and fills its code and number from BusDAO.
 * addBusFees makes sure the fee list has an entry for each of three subscription kinds. Persist
 * checks that the code, number and name are unique before merging the record. The lookups and
 * Delete hand off straight to the DAO. Every call goes through the one _dao field except the text
 * search, which creates its own BusDAO.
 */
using Data.DAO.Commons;
using Data.DAO.School;
using Data.VO.School;
using Business.Tools;
using Data.VO.Commons;

namespace Business.School
{
    public class BusBE
    {

        BusDAO _dao = new BusDAO();
        public async Task<BusVO> GetNew()
        {
            BusVO bus = new BusVO();
            await getLastCodeNumber(bus);
            return bus;

        }

        /// <summary>
        /// Missing entries for OneWay_Departure, Back and RoundTrip are added with only
        /// BusSubscription set. Existing entries are left alone, so a second call adds nothing.
        /// </summary>
        public void addBusFees(ref BusVO bus)
        {
            if (bus.BusFees == null)
            {
                bus.BusFees = new List<BusFeeVO>();

            }
            if (bus.BusFees.Count(o => o.BusSubscription == Data.VO.School.EnrollmentManagementVO.BusSubscriptions.OneWay_Departure) == 0)//ذهاب فقط
            {
                BusFeeVO busFee = new BusFeeVO();
                busFee.BusSubscription = Data.VO.School.EnrollmentManagementVO.BusSubscriptions.OneWay_Departure;
                bus.BusFees.Add(busFee);
            }
            if (bus.BusFees.Count(o => o.BusSubscription == Data.VO.School.EnrollmentManagementVO.BusSubscriptions.Back) == 0)// عودة فقط 
            {
                BusFeeVO busFee = new BusFeeVO();
                busFee.BusSubscription = Data.VO.School.EnrollmentManagementVO.BusSubscriptions.Back;
                bus.BusFees.Add(busFee);
            }
            if (bus.BusFees.Count(o => o.BusSubscription == Data.VO.School.EnrollmentManagementVO.BusSubscriptions.RoundTrip) == 0)//ذهاب وعودة
            {
                BusFeeVO busFee = new BusFeeVO();
                busFee.BusSubscription = Data.VO.School.EnrollmentManagementVO.BusSubscriptions.RoundTrip;
                bus.BusFees.Add(busFee);
            }
        }

        private async Task getLastCodeNumber(BusVO bus)
        {
            // Code and Number are both fetched by entity type. The code then goes through
            // StringLib.GetLastDigit once before any clash test.
            bus.Code = await  _dao.GetLastCode(bus.GetType(), "", "", "", "Code");
            bus.Number = await _dao.GetLastNumber(bus.GetType());
            bus.Code = StringLib.GetLastDigit(bus.Code);

            // GetLastDigit is applied again until IsCodeExist, given this bus's Id, reports no
            // clash.
            while (await _dao.IsCodeExist(bus.GetType(), bus.Id, bus.Code, "Code"))
            {
                bus.Code = StringLib.GetLastDigit(bus.Code);

            }
        }

       
        public async Task<IList<BusVO>> GetBusBy(string code, DateTime from, DateTime to)
        {
            return await _dao.GetBy(code, from, to);
        }

        public async Task<string> Persist(BusVO bus)
        {
            // validate throws BEException on the first duplicate, so nothing is merged in that
            // case.
            await validate(bus);
            return await _dao.MergeAsync(bus);

        }

        private async Task validate(BusVO bus)
        {

            // Checks run as code, then number, then name, and only the first failure is reported.
            if (await _dao.IsCodeExist(bus.GetType(), bus.Id, bus.Code, "Code"))
            {
                throw new BEException(bus.Code, BEException.MessageNumber.CodeExist);
            }

            // This second call passes bus.Number, with "Number" as the column name.
            if (await _dao.IsCodeExist(bus.GetType(), bus.Id, bus.Number.ToString(), "Number"))
            {
                throw new BEException($"{bus.Number}", BEException.MessageNumber.NumerExist);

            }

            if (await _dao.IsNameExist(bus))
            {
                throw new BEException(bus.NameDisplay??"", BEException.MessageNumber.NameIsExist);
            }

        }

        public async Task<string> Delete(BusVO bus)
        {
            return await _dao.DeleteAsync(bus);

        }

        public async Task<IList<BusVO>> GetBusBy(string text)
        {
            return await new BusDAO().GetBy(text);
        }
    }



}
