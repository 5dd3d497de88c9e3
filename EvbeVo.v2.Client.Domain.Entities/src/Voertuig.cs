/*
 * Keeps one record's fields behind properties whose setters share one pattern. A value equal to
 * the stored one returns early. Any other value is written to the field, and RaisePropertyChanged,
 * inherited from PdaEntity, is called with the property's name, so notifications follow only real
 * changes.
 */
using System;
using EvbeVo.v2.Shared.Common.Models;

namespace EvbeVo.v2.Client.Domain.Entities
{
public class Voertuig : PdaEntity
{
private System.Guid _VoertuigId;
private string _Merk;
private string _Type;
private string _Kenteken;
private System.Guid? _StandaardChauffeur;
private string _TomTomWebFleetId;
private bool? _History;

public System.Guid VoertuigId
{
get
{
return _VoertuigId;
}
set
{
if ((_VoertuigId == value))
{
return;
}

_VoertuigId = value;
RaisePropertyChanged("VoertuigId");
}
}

public string Merk
{
get
{
return _Merk;
}
set
{
// object.Equals treats two nulls as equal and compares string contents, so reassigning the same
// text, or null over null, raises nothing.
if (object.Equals(_Merk, value))
{
return;
}

_Merk = value;
RaisePropertyChanged("Merk");
}
}

public string Type
{
get
{
return _Type;
}
set
{
if (object.Equals(_Type, value))
{
return;
}

_Type = value;
RaisePropertyChanged("Type");
}
}

public string Kenteken
{
get
{
return _Kenteken;
}
set
{
if (object.Equals(_Kenteken, value))
{
return;
}

_Kenteken = value;
RaisePropertyChanged("Kenteken");
}
}

public System.Guid? StandaardChauffeur
{
get
{
return _StandaardChauffeur;
}
set
{
// Nullable Equals is true when both are null or both hold the same value, so clearing an already
// empty field is silent.
if ((_StandaardChauffeur.Equals(value) == true))
{
return;
}

_StandaardChauffeur = value;
RaisePropertyChanged("StandaardChauffeur");
}
}

public string TomTomWebFleetId
{
get
{
return _TomTomWebFleetId;
}
set
{
if (object.Equals(_TomTomWebFleetId, value))
{
return;
}

_TomTomWebFleetId = value;
RaisePropertyChanged("TomTomWebFleetId");
}
}

public bool? History
{
get
{
return _History;
}
set
{
if ((_History.Equals(value) == true))
{
return;
}

_History = value;
RaisePropertyChanged("History");
}
}
}
}
