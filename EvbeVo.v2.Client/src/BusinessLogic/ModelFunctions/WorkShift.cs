/*
 * Declares an empty class, marked obsolete, with no members.
 */
using System;
using Caliburn.Micro;


namespace EvbeVo.v2.Client.BusinessLogic.ModelFunctions
{
    [Obsolete]
	public class WorkShift
    {
	}
}
