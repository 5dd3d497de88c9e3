/*
 * Carries an article's id, number, description, sale price and quantity, plus optional inspection,
 * extra-handling, follow-up and add-by-default values, with no behavior of its own.
 */
using System;

namespace EvbeVo.v2.Client.BusinessLogic.Datamodels;

public class BomListActionItem
{
    public Guid ArtikelId { get; set; }

    public string Artikelnummer { get; set; }
    public string Artikelomschrijving { get; set; }
    public decimal Verkoopprijs { get; set; }
    public decimal Aantal { get; set; }

    public int? KeuringsStatusId { get; set; }
    public int? TypeKeuringId { get; set; }
    public Guid? ExtraHandelingId { get; set; }
    public Guid? VervolgActieId { get; set; }

    public bool? StandaardToevoegen { get; set; }
}
