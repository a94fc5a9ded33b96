/*
 * Members are powers of two, so modes combine; for example, combo|list is 6.
 */
using System;

namespace Fenbeto.Econtent.Ecm.Library.PickList.Enumerators
{
    [Flags()]
    public enum ModalTypes
    {
        None = 0,
        combo = 2,
        list = 4,
        grid = 8
    }
}
