/*
 * Holds one row of the e-mail recipient list: a name, address, department and optional phone
 * number, all nullable and settable after construction. The three-argument constructor leaves
 * PhoneNumber null.
 */
using System;

namespace EvbeVo.v2.Client.ViewModels.Misc
{
    public class ContactPersonListItem
    {
        public ContactPersonListItem(string pFullname, string pEmailaddress, String pDepartment)
        {
            Fullname = pFullname;
            Emailaddress = pEmailaddress;
            Department = pDepartment;
        }
        /// <summary>
        /// Same as the three-argument form, but also sets PhoneNumber.
        /// </summary>
        public ContactPersonListItem(string pFullname, string pEmailaddress, String pDepartment, string pPhoneNumber)
        {
            Fullname = pFullname;
            Emailaddress = pEmailaddress;
            Department = pDepartment;
            PhoneNumber = pPhoneNumber;
        }

        public String? Fullname { get; set; }
        public String? Emailaddress { get; set; }
        public String? Department { get; set; }
        public String? PhoneNumber { get; set; }
    }
}
