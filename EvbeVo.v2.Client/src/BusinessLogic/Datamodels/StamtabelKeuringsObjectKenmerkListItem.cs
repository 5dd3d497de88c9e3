/*
 * A list-row wrapper around a characteristic that picks the description text to show and carries a
 * callback for gestures on the row.
 */
using EvbeVo.v2.Client.Controls;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Domain.Services.Helpers;
using System;

namespace EvbeVo.v2.Client.BusinessLogic.Datamodels
{
    public class StamtabelKeuringsObjectKenmerkListItem
    {
        public StamtabelKeuringsObjectKenmerk Kenmerk { get; set; }
        /// <summary>
        /// Uses ThirdLanguageDescription when Globals.UseThirdLanguage is set, except for the
        /// groups "Merk" and "Type", which keep Omschrijving. It is null when Kenmerk is null.
        /// </summary>
        public string Characteristic => Globals.UseThirdLanguage && Kenmerk?.Groep != "Merk" && Kenmerk?.Groep != "Type" ? Kenmerk?.ThirdLanguageDescription : Kenmerk?.Omschrijving;
        public Action<GestureType, object> GestureRelay { get; set; }
    }
}
