/*
 * Empty static class marked obsolete, with no members and no behaviour.
 */
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Domain.Entities;
using Caliburn.Micro;
using System.Linq.Expressions;
using System;

namespace EvbeVo.v2.Client.BusinessLogic.ModelFunctions
{
    [Obsolete]
    public static class Artikelen
    {
    }
}
