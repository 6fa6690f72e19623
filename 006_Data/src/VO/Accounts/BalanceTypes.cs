/*
 * Debit and credit balance kinds, whose display text comes from LocalResources keys named in the
 * attributes.
 */
using Data.VO.Resources;
using System.ComponentModel.DataAnnotations.Schema;

namespace Data.VO.Accounts
{
    [DescriptionResourceClass(typeof(LocalResources))]
    public enum BalanceTypes
    {
        [DescriptionResourceKey("AccountVO_Styles_Debit")]
        DebitBalance,
        [DescriptionResourceKey("AccountVO_Styles_Credit")]
        CreditBalance,
    }
}
