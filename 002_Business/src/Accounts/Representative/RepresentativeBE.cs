/*
 * Builds, loads, validates, saves and deletes representative records through a RepresentativeDAO,
 * and can fill a record from an identity card read. A new record comes from GetNewRepresentative,
 * may be filled by GetDataFromIdReader, and then goes to Persist. Persist runs validate, numbers
 * unsaved records again and links any customer or supplier before merging. GetBy turns raw query
 * rows into value objects. The two delete methods first clear or remove the records linked to a
 * representative, then delete the main one.
 */
using Data.VO;
using Business;
using Data.DAO.Accounts.Representative;
using Data.VO.Accounts;
using Business.Tools;
using Data.DAO.RealEstate;
using Data.VO.RealEstate;
using Data.DAO.Online;
using Data.DAO;
using AE.EmiratesId.IdCard.DataModels;
using Plugins.IDReaderUAE2;
using Data.VO.Accounts.Representative;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Collections;
using Business.Online;
using System;
using Business.Commons;
using Data.VO.Online;
using System.Linq;
using Data.VO.Commons;

namespace Business.Accounts.Representative
{
    public class RepresentativeBE
    {
        /// <summary>
        /// One DAO instance serves every method of this object except GetRepresentativeBy, which
        /// creates its own.
        /// </summary>
        RepresentativeDAO _dao = new RepresentativeDAO();
        public async Task<RepresentativeVO> GetNewRepresentative(RepresentativeVO parent, RepresentativeVO.Kinds kind)
        {
            RepresentativeVO representative = new RepresentativeVO();

            representative.Kind = kind;
            representative.Parent = parent;
            // The number comes from GetLastNumber for the kind. Persist reads it again for unsaved
            // records, so the number shown on a new form can change when the record is saved.
            representative.Number = await _dao.GetLastNumber(kind);

            // The code is built from 1000 + Number - 1 as text, so for Number 5 GetLastDigit
            // receives "1004".
            representative.Code = StringLib.GetLastDigit((1000 + representative.Number - 1).ToString());
            // Only customers get an empty landlord real estate list here; other kinds keep
            // whatever the VO sets.
            if (representative.Kind == RepresentativeVO.Kinds.Customer)
            {
                representative.LandlordRealEstateList = new List<LandlordRealEstateVO>();
            }


            return representative;
        }

        public async Task<IList<RepresentativeVO>> GetBy(Guid parentId, string code, RepresentativeVO.Kinds kind)
        {
            var li = await _dao.GetBy(parentId, code, kind);
            var lii = new List<RepresentativeVO>();
            if (li == null) return lii;
            // Each row is an object array in a fixed column order: 0 id, 1 number, 2 code, 3 local
            // name, 4 English name, 5 note, 6 photo, 7 to 10 cell phone, land phone, fax and
            // email, 11 and 12 branch local and English names. A null result from the DAO gives an
            // empty list.
            foreach (object[] el in li)
            {

                RepresentativeVO c = new RepresentativeVO()
                {
                    Id = (Guid)el[0],
                    Number = Convert.ToInt32(el[1]),
                    Code = Convert.ToString(el[2]),
                    LocalName = (Convert.ToString(el[3])),
                    EnglishName = (Convert.ToString(el[4])),
                    Note = (Convert.ToString(el[5])),
                    Photo = el[6] != null ? (byte[])(el[6]) : null,
                };
                c.Contact.CellPhone = Convert.ToString(el[7]);
                c.Contact.LandPhone = Convert.ToString(el[8]);
                c.Contact.Fax = Convert.ToString(el[9]);
                c.Contact.Email = Convert.ToString(el[10]);
                // A branch is built only when the branch local name column is non-null; otherwise
                // Branch is left unset.
                if (el[11] != null)
                {
                    c.Branch = new BranchVO()
                    {
                        LocalName = Convert.ToString(el[11]),
                        EnglishName = Convert.ToString(el[12])
                    };
                }
                lii.Add(c);
            }
            return lii;
        }
        public async Task<RepresentativeVO> GetDataFromIdReader(RepresentativeVO representative)
        {
            IDCardReaderV2 idreader = new IDCardReaderV2();
            // InitializeToolkit returns the card's public data. FillPublicDataTextFields copies
            // that data onto the passed representative, and the same object is returned.
            CardPublicData data = idreader.InitializeToolkit();
            await FillPublicDataTextFields(data, representative);
            return representative;
        }
        async Task FillPublicDataTextFields(CardPublicData cardPublicDataObj, RepresentativeVO representative)
        {
            // Identity fields are copied only when the non-modifiable block is present; otherwise
            // the existing names, gender and birth date stay as they were.
            if (cardPublicDataObj.NonModifiablePublicData != null)
            {
                representative.IdNumber = cardPublicDataObj.IdNumber;
                representative.LocalName = cardPublicDataObj.NonModifiablePublicData.FullNameArabic.ArabicDecodeUnicode() ?? "";
                representative.LocalName = representative.LocalName.NameFormatForIdcardReader();
                representative.EnglishName = cardPublicDataObj.NonModifiablePublicData.FullNameEnglish ?? "";
                representative.EnglishName = representative.EnglishName.NameFormatForIdcardReader();
                // Any gender value other than "M" becomes Female.
                if (cardPublicDataObj.NonModifiablePublicData.Gender.Equals("M"))
                {
                    representative.Gender = Data.VO.HR.EmployeeVO.Genders.Male;
                }
                else
                {
                    representative.Gender = Data.VO.HR.EmployeeVO.Genders.Female;
                }
                // NationalityBE resolves the nationality from both the Arabic and the English name
                // on the card.
                representative.Nationality =
                    await new NationalityBE().GetNewByName(cardPublicDataObj.NonModifiablePublicData.NationalityArabic,
                                                      cardPublicDataObj.NonModifiablePublicData.NationalityEnglish);


                representative.DateOfBirth = Convert.ToDateTime(cardPublicDataObj.NonModifiablePublicData.DateOfBirth);

            }
            // Contact is created here because every address and phone field below is written
            // through it.
            if (representative.Contact == null) representative.Contact = new ContactVO();
            if (cardPublicDataObj.HomeAddress != null)
            {
                if (!string.IsNullOrEmpty(cardPublicDataObj.HomeAddress.MobilePhoneNumber))
                {
                    representative.Contact.CellPhone = cardPublicDataObj.HomeAddress.MobilePhoneNumber;
                }
                // The home address is built piece by piece: the area sets it, and the street,
                // building and flat each append " / " and their value when present. Area "A",
                // street "S" and flat "7" give "A / S / 7". With no area, the parts are appended
                // to whatever HomeAdrees already held.
                if (!string.IsNullOrEmpty(cardPublicDataObj.HomeAddress.AreaArabic))
                {
                    representative.Contact.HomeAdrees = cardPublicDataObj.HomeAddress.AreaArabic;
                }
                if (!string.IsNullOrEmpty(cardPublicDataObj.HomeAddress.StreetArabic))
                {
                    representative.Contact.HomeAdrees += " / " + cardPublicDataObj.HomeAddress.StreetArabic;
                }
                if (!string.IsNullOrEmpty(cardPublicDataObj.HomeAddress.BuildingNameArabic))
                {
                    representative.Contact.HomeAdrees += " / " + cardPublicDataObj.HomeAddress.BuildingNameArabic;
                }
                if (!string.IsNullOrEmpty(cardPublicDataObj.HomeAddress.FlatNumber))
                {
                    representative.Contact.HomeAdrees += " / " + cardPublicDataObj.HomeAddress.FlatNumber;
                }
            }
            if (cardPublicDataObj.WorkAddress != null)
            {
                if (!string.IsNullOrEmpty(cardPublicDataObj.WorkAddress.Email))
                {
                    representative.Contact.Email = cardPublicDataObj.WorkAddress.Email;
                }
                if (!string.IsNullOrEmpty(cardPublicDataObj.WorkAddress.PoBox))
                {
                    representative.Contact.PostCode = cardPublicDataObj.WorkAddress.PoBox;
                }
                if (!string.IsNullOrEmpty(cardPublicDataObj.WorkAddress.LandPhoneNumber))
                {
                    representative.Contact.LandPhone = cardPublicDataObj.WorkAddress.LandPhoneNumber;
                }
                // The work address is written only when the city is present, joined to the street
                // and building with two spaces.
                if (!string.IsNullOrEmpty(cardPublicDataObj.WorkAddress.CityArabic))
                {
                    representative.Contact.WorkAdrees = cardPublicDataObj.WorkAddress.CityArabic + "  " + cardPublicDataObj.WorkAddress.StreetArabic + "  " + cardPublicDataObj.WorkAddress.BuildingNameArabic;
                }
            }
            // The card photo goes to both Contact.Photo and Photo, and each gets its own array
            // from ToArray.
            representative.Contact.Photo = cardPublicDataObj.CardHolderPhoto.ToArray();
            representative.Contact = representative.Contact;
            representative.Photo = cardPublicDataObj.CardHolderPhoto.ToArray();
        }
        public async Task<string> Persist(RepresentativeVO representative)
        {
            // Validation runs first, so a rejected record is neither renumbered nor linked.
            await validate(representative);
            if (representative.Id == Guid.Empty)
            {
                representative.Number = await _dao.GetLastNumber(representative.Kind);
            }
            // When a customer or supplier is set, a new link object pointing both ways is attached
            // before the merge, on every call.
            if (representative.CustomerSupplier != null)
            {
                var rep = new CustomerSupplierRepresentativeVO();
                rep.CustomerSupplier = representative.CustomerSupplier;
                rep.Representative = representative;
                representative.CustomerSupplierRepresentative = rep;
            }
            return await _dao.MergeAsync(representative);
        }

        public async Task<string> DeleteCustomerSupplierRepresentative(CustomerSupplierRepresentativeVO customerSupplierRepresentative)
        {
            // The link is removed from the representative and saved first, so the stored
            // representative no longer refers to it when the link is deleted.
            customerSupplierRepresentative.Representative.CustomerSupplierRepresentative = null;
            await _dao.MergeAsync(customerSupplierRepresentative.Representative);

            customerSupplierRepresentative.Representative = null;
            customerSupplierRepresentative.CustomerSupplier = null;
            // After its references are cleared, the link is reloaded by Id, and the reloaded
            // instance is the one deleted.
            customerSupplierRepresentative = await _dao.getCustSuppRepresentativeById((customerSupplierRepresentative.Id));
            return await _dao.DeleteAsync(customerSupplierRepresentative);
        }

        private async Task validate(RepresentativeVO representative)
        {
            if (representative.Parent != null)
            {
                // A record whose Id equals its parent's Id is rejected.
                if (representative.Id == representative.Parent.Id)
                {
                    throw new BEException(representative.Code.ToString(), BEException.MessageNumber.ParentCanNotBeTheSameItem);
                }
            }
            // An empty local name counts as an existing name, so it fails with NameIsExist without
            // any DAO call.
            bool isNameExist = string.IsNullOrEmpty(representative.LocalName);
            if (!isNameExist) isNameExist = await _dao.IsExistName(representative);
            if (isNameExist)
            {
                throw new BEException(representative.Name, BEException.MessageNumber.NameIsExist);
            }
            bool isExistCode = await _dao.IsCodeExist(representative);
            if (isExistCode)
            {
                throw new BEException(representative.Code, BEException.MessageNumber.CodeExist);
            }
            // OnlineUserBE validation runs only after the name and code checks pass.
            await new OnlineUserBE().Validation(representative);
        }
        public async Task<string> Delete(Guid id)
        {
            RepresentativeVO representative = await _dao.GetRepresentativeBy(id);
            // A missing record returns a message string instead of throwing.
            if (representative == null)
                return "Object was not found";
            // Landlord real estate rows are deleted one by one before the representative. Each
            // row's landlord and real estate references are set to null before its delete.
            representative.LandlordRealEstateList = await new RealEstateDAO().GetLandlordRealEstateList(representative);
            foreach (var item in representative.LandlordRealEstateList)
            {
                item.Landlord = null;
                item.RealEstate = null;
                RealEstateDAO dao = new RealEstateDAO();
                await dao.DeleteAsync(item);
            }

            return await _dao.DeleteAsync(representative);
        }


        /// <summary>
        /// Sub representatives whose code or name contains the text, less the excluded ids; with
        /// addBlank an empty entry comes first. Representatives have no cleared mark, so both
        /// searchClearedItems values list them all.
        /// </summary>
        public async Task<IList<RepresentativeVO>> GetRepresentativeBy(string searchText, IList<Guid> excludedIds = null, bool addBlank = false, SearchClearedItems searchClearedItems = SearchClearedItems.Show)
        {
            // A null search text becomes empty, and the excluded ids are filtered in memory after
            // GetAll.
            var list = (await new RepresentativeDAO().GetAll(searchText ?? string.Empty)).Where(r => excludedIds == null || !excludedIds.Contains(r.Id)).ToList();
            if (addBlank)
                list.Insert(0, new RepresentativeVO());
            return list;
        }
    }
}
