/*
 * Holds one booking type whose ThirdLanguageDescription falls back to Description whenever its own
 * stored text is null, empty or whitespace. Because that fallback reads Description live, the
 * Description setter announces both properties. The other setters follow the shared pattern of
 * returning early on an equal value and notifying otherwise.
 */
using System;
using EvbeVo.v2.Shared.Common.Models;

namespace EvbeVo.v2.Client.Domain.Entities
{
public class WorkshiftBookingType : PdaEntity
{
private int _BookingTypeId;
private string _Description;
private int? _OrderBy;
private bool _History;
private string _DefaultDriverAddress;
private bool? _NoPDA;
private bool? _ExcludeFromBooked;
private string mThirdLanguageDescription;

public int BookingTypeId
{
get
{
return _BookingTypeId;
}
set
{
if ((BookingTypeId == value))
{
return;
}

_BookingTypeId = value;
RaisePropertyChanged("BookingTypeId");
}
}

public string Description
{
get
{
return _Description;
}
set
{
if (object.Equals(_Description, value))
{
return;
}

_Description = value;
// Raised because the ThirdLanguageDescription getter returns Description while its own field is
// blank, so its value may have changed too.
RaisePropertyChanged("ThirdLanguageDescription");
RaisePropertyChanged("Description");
}
}

public int? OrderBy
{
get
{
return _OrderBy;
}
set
{
if ((_OrderBy.Equals(value) == true))
{
return;
}

_OrderBy = value;
RaisePropertyChanged("OrderBy");
}
}

public bool History
{
get
{
return _History;
}
set
{
if ((History == value))
{
return;
}

_History = value;
RaisePropertyChanged("History");
}
}

public string DefaultDriverAddress
{
get
{
return _DefaultDriverAddress;
}
set
{
if (object.Equals(_DefaultDriverAddress, value))
{
return;
}

_DefaultDriverAddress = value;
RaisePropertyChanged("DefaultDriverAddress");
}
}

public bool? NoPDA
{
get
{
return _NoPDA;
}
set
{
if ((_NoPDA.Equals(value) == true))
{
return;
}

_NoPDA = value;
RaisePropertyChanged("NoPDA");
}
}

public bool? ExcludeFromBooked
{
get
{
return _ExcludeFromBooked;
}
set
{
if ((_ExcludeFromBooked.Equals(value) == true))
{
return;
}

_ExcludeFromBooked = value;
RaisePropertyChanged("ExcludeFromBooked");
}
}

public string ThirdLanguageDescription
{
get
{
if (string.IsNullOrWhiteSpace(mThirdLanguageDescription))
{
return Description;
}
return mThirdLanguageDescription;
}
set
{
// Compares with the effective value, fallback included. Assigning the text the getter already
// returns stores nothing, and a null field keeps following Description.
if (object.Equals(ThirdLanguageDescription, value))
{
return;
}

// A blank value copies the current Description into the field. With Description "Reis", setting ""
// stores "Reis", which then stays even if Description later becomes "Rit".
if (string.IsNullOrWhiteSpace(value))
{
mThirdLanguageDescription = Description;
}
else
{
mThirdLanguageDescription = value;
}
RaisePropertyChanged("ThirdLanguageDescription");
}
}
}
}
