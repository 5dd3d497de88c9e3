/*
 * Carries one flat row of values with no logic of its own: plain settable auto-properties that,
 * unlike the PdaEntity classes beside it, raise no change notifications.
 */
using System;

namespace EvbeVo.v2.Client.Domain.Entities.Views
{
public class AdditionalActionView
{
public Guid KeuringsObjectId { get; set; }
public string ObjectNummer { get; set; }

public Guid ExtraHandelingId { get; set; }
public DateTime? Uitgevoerd { get; set; }
public short KeuringsFrequentie { get; set; }
public short EhFrequentie { get; set; }
public string Omschrijving { get; set; }
public string DerdeTaal { get; set; }
public int Bouwjaar { get; set; }
public short Repeterend { get; set; }
public Guid RelatieId { get; set; }
}
}
