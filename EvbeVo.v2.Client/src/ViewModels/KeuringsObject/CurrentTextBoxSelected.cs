/*
 * Numbers four text boxes from 1, so the default value 0 matches no member.
 */
namespace EvbeVo.v2.Client.ViewModels.KeuringsObject
{
    public enum CurrentTextBoxSelected
    {
        Objectnumber = 1,
        Serialnumber = 2,
        ParentObjectnumber = 3,
        TypeOmschrijving = 4,
    }
}
