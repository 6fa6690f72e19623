/*
 * Validates and lists contacts: validate throws BEException with FieldIsRequired when Name is null
 * or empty, and GetWaIdContactList returns a new empty list without awaiting anything.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Data.CommonMethods;
using Data.DAO.Commons;
using Data.VO.Accounts;
using Data.VO.Commons;
using Data.VO.Store;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;

namespace Business.Commons
{
    public class ContactBE
    {
        public void validate(ContactVO contact)
        {
            if (string.IsNullOrEmpty(contact.Name)) { throw new BEException(contact.Name, BEException.MessageNumber.FieldIsRequired); }
        }

         internal async Task<IList<ContactVO>> GetWaIdContactList()
         {
          
            return new List<ContactVO>();

         }

    }


}
