/*
 * Selects the kind of index result; IndexSystem is an alias holding the same value 0 as System.
 */
using System;

namespace Fenbeto.Econtent.Ecm.Library.Index.Enumerators
{
    public enum ResultIndexType
    {
        System = 0,
        Data = 1,
        IndexSystem = System

    }
}
