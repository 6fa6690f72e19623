/*
 * Runs ContactBE's validation on a contact and returns nothing.
 */
using Business.Commons;
using Data.VO.Commons;

namespace FDM.Commons
    {
    public class ContactFDM : FDMBase
    {
        public void validate(ContactVO contact)
        {

            new ContactBE().validate(contact);
        }
    }
}
